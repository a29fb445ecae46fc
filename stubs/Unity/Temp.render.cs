// Stand-in for the Unity host: temporary minimal scene type for the render helper until editor lands on main.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public bool IsValid() => true;
        public bool isLoaded => true;
    }
}
