// A plain stand-in for the Unity host: minimal versions of other helpers' types until their own land on main (terrain's temporary file).
namespace UnityEngine
{
    public class Collider : Component { }
    public class Material : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class ComputeShader : Object { }
}
