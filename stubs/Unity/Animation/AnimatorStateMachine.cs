// A plain stand-in for the Unity host: the editor's state machines and states of an animator controller layer.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEditor.Animations
{
    public struct ChildAnimatorState
    {
        public AnimatorState state { get; set; }
    }

    public struct ChildAnimatorStateMachine
    {
        public AnimatorStateMachine stateMachine { get; set; }
    }

    public class AnimatorStateMachine : Object
    {
        private readonly List<AnimatorState> _states = new List<AnimatorState>();
        private readonly List<AnimatorStateMachine> _stateMachines = new List<AnimatorStateMachine>();
        private readonly List<AnimatorStateTransition> _anyStateTransitions = new List<AnimatorStateTransition>();

        public ChildAnimatorState[] states
        {
            get { return _states.ConvertAll(s => new ChildAnimatorState { state = s }).ToArray(); }
        }

        public ChildAnimatorStateMachine[] stateMachines
        {
            get { return _stateMachines.ConvertAll(m => new ChildAnimatorStateMachine { stateMachine = m }).ToArray(); }
        }

        public AnimatorStateTransition[] anyStateTransitions
        {
            get { return _anyStateTransitions.ToArray(); }
            set
            {
                _anyStateTransitions.Clear();
                if (value != null)
                    _anyStateTransitions.AddRange(value);
            }
        }

        public AnimatorState defaultState { get; set; }

        /// <summary>
        /// The first state added becomes the default state.
        /// </summary>
        public AnimatorState AddState(string name)
        {
            var state = new AnimatorState { name = name };
            _states.Add(state);
            if (defaultState == null)
                defaultState = state;
            return state;
        }

        /// <summary>
        /// Transitions into the removed state go with it, and it stops being the default state.
        /// </summary>
        public void RemoveState(AnimatorState state)
        {
            if (!_states.Remove(state))
                return;
            foreach (var other in _states)
                other.transitions = System.Array.FindAll(other.transitions, t => t.destinationState != state);
            _anyStateTransitions.RemoveAll(t => t.destinationState == state);
            if (defaultState == state)
                defaultState = null;
        }

        public AnimatorStateTransition AddAnyStateTransition(AnimatorState destinationState)
        {
            var transition = new AnimatorStateTransition { destinationState = destinationState };
            _anyStateTransitions.Add(transition);
            return transition;
        }
    }

    public class AnimatorState : Object
    {
        private readonly List<AnimatorStateTransition> _transitions = new List<AnimatorStateTransition>();

        public Motion motion { get; set; }

        public float speed { get; set; } = 1f;

        public bool speedParameterActive { get; set; }

        public string speedParameter { get; set; } = string.Empty;

        public bool mirror { get; set; }

        public bool mirrorParameterActive { get; set; }

        public string mirrorParameter { get; set; } = string.Empty;

        public float cycleOffset { get; set; }

        public bool cycleOffsetParameterActive { get; set; }

        public string cycleOffsetParameter { get; set; } = string.Empty;

        public bool iKOnFeet { get; set; }

        public bool writeDefaultValues { get; set; } = true;

        public string tag { get; set; } = string.Empty;

        public AnimatorStateTransition[] transitions
        {
            get { return _transitions.ToArray(); }
            set
            {
                _transitions.Clear();
                if (value != null)
                    _transitions.AddRange(value);
            }
        }

        public AnimatorStateTransition AddTransition(AnimatorState destinationState)
        {
            var transition = new AnimatorStateTransition { destinationState = destinationState };
            _transitions.Add(transition);
            return transition;
        }
    }
}
