// A plain stand-in for the Unity host: the Animator component and the engine's animation assets (controllers, clips, avatars, parameters).
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Kept beside the component, not in its fields, as the host keeps them natively (the
        // plug-in lists component fields by reflection).
        private sealed class State
        {
            internal RuntimeAnimatorController Controller;
            internal Avatar Avatar;
        }

        private static readonly ConditionalWeakTable<Animator, State> s_State = new ConditionalWeakTable<Animator, State>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => s_State.GetOrCreateValue(this).Controller;
            set => s_State.GetOrCreateValue(this).Controller = value;
        }

        public Avatar avatar
        {
            get => s_State.GetOrCreateValue(this).Avatar;
            set => s_State.GetOrCreateValue(this).Avatar = value;
        }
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
