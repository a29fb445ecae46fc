// A plain stand-in for the Unity host: the Animator component and the engine's animation assets (controllers, clips, avatars, parameters).
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public Avatar avatar { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Motion : Object
    {
    }

    public class AnimationClip : Motion
    {
    }

    public class Avatar : Object
    {
    }

    public enum AnimatorControllerParameterType
    {
        Float,
        Int,
        Bool,
        Trigger
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }

        public AnimatorControllerParameterType type { get; set; }

        public float defaultFloat { get; set; }

        public int defaultInt { get; set; }

        public bool defaultBool { get; set; }

        internal AnimatorControllerParameter Copy()
        {
            return (AnimatorControllerParameter)MemberwiseClone();
        }
    }
}
