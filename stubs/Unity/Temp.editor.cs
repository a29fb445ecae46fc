// A plain stand-in for the Unity host: minimal types of other parts until their owners' land on main (to be deleted then).
namespace UnityEngine
{
    public class AnimationCurve { }
}

namespace UnityEngine.UIElements
{
    public class VisualElement { }
}
