// A plain stand-in for the Unity host: the editor's animator transitions and their conditions.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEditor.Animations
{
    public enum AnimatorConditionMode
    {
        If,
        IfNot,
        Greater,
        Less,
        Equals,
        NotEqual
    }

    public enum TransitionInterruptionSource
    {
        None
    }

    public struct AnimatorCondition
    {
        public AnimatorConditionMode mode { get; set; }

        public string parameter { get; set; }

        public float threshold { get; set; }
    }

    public class AnimatorTransitionBase : Object
    {
        private readonly List<AnimatorCondition> _conditions = new List<AnimatorCondition>();

        /// <summary>
        /// Conditions are values: the array handed out is a copy, and edits reach the transition
        /// when it is written back.
        /// </summary>
        public AnimatorCondition[] conditions
        {
            get { return _conditions.ToArray(); }
            set
            {
                _conditions.Clear();
                if (value != null)
                    _conditions.AddRange(value);
            }
        }

        public AnimatorState destinationState { get; set; }

        public AnimatorStateMachine destinationStateMachine { get; set; }

        public bool isExit { get; set; }

        public bool mute { get; set; }

        public bool solo { get; set; }

        public void AddCondition(AnimatorConditionMode mode, float threshold, string parameter)
        {
            _conditions.Add(new AnimatorCondition { mode = mode, threshold = threshold, parameter = parameter });
        }

        /// <summary>
        /// Removes the first condition equal in mode, parameter and threshold.
        /// </summary>
        public void RemoveCondition(AnimatorCondition condition)
        {
            _conditions.Remove(condition);
        }
    }

    public class AnimatorStateTransition : AnimatorTransitionBase
    {
        public bool hasExitTime { get; set; } = true;

        public float exitTime { get; set; } = 0.75f;

        public bool hasFixedDuration { get; set; } = true;

        public float duration { get; set; } = 0.25f;

        public float offset { get; set; }

        public TransitionInterruptionSource interruptionSource { get; set; }

        public bool orderedInterruption { get; set; } = true;

        public bool canTransitionToSelf { get; set; } = true;
    }
}
