/*
 * Describes one transition, identified by a string id, and applies it to a layer. Apply gets the
 * transition from a shared id-to-transition dictionary, from an any-state lookup, or by adding a
 * new transition between two named states. It then either deletes the transition or writes each
 * enabled setting and runs its condition changes. The dictionary is passed by ref from the layer,
 * so a transition added or removed here stays visible to the next entry. Failures of single
 * conditions are logged and the loop moves on.
 */
using UnityEngine;
using Newtonsoft.Json;
using UnityEditor.Animations;
using System.Collections.Generic;
using System.Linq;
using AnimatorExport;
using Localization;

namespace ElvoLia.Animations
{
    [System.Serializable]
    internal class TransitionModification
    {
        [JsonProperty("deleteThisTransition_TM")]
        [SerializeField]
        internal BoolC deleteThisTransition;
        [JsonProperty("id_TM")]
        [SerializeField]
        internal string id;

        [JsonProperty("displayName_TM")]
        [SerializeField]
        internal StringC displayName;
        [JsonProperty("hasExitTime_TM")]
        [SerializeField]
        internal BoolC hasExitTime;
        [JsonProperty("exitTime_TM")]
        [SerializeField]
        internal FloatC exitTime;
        [JsonProperty("hasFixedDuration_TM")]
        [SerializeField]
        internal BoolC hasFixedDuration;
        [JsonProperty("duration_TM")]
        [SerializeField]
        internal FloatC duration;
        [JsonProperty("offset_TM")]
        [SerializeField]
        internal FloatC offset;
        [JsonProperty("canTransitionToSelf_TM")]
        [SerializeField]
        internal BoolC canTransitionToSelf;
        [JsonProperty("conditions_TM")]
        [SerializeField]
        internal List<ConditionModification> conditions;
        [JsonProperty("fromStateName_TM")]
        [SerializeField]
        internal StringC fromStateName;
        [JsonProperty("toStateName_TM")]
        [SerializeField]
        internal StringC toStateName;

        /// <summary>
        /// Exit time and duration start at 0.2 and offset at 0; fixed duration and self-transition
        /// start at true. All of them are created with false as their first argument.
        /// </summary>
        internal TransitionModification(string id)
        {
            this.deleteThisTransition = new BoolC(false, false);
            this.id = id;
            this.displayName = new StringC(false, StringTable.o());
            this.hasExitTime = new BoolC(false, false);
            this.exitTime = new FloatC(false, 0.2f);
            this.hasFixedDuration = new BoolC(false, true);
            this.duration = new FloatC(false, 0.2f);
            this.offset = new FloatC(false, 0f);
            this.canTransitionToSelf = new BoolC(false, true);
            this.conditions = new List<ConditionModification>();
            this.fromStateName = new StringC(false, StringTable.o());
            this.toStateName = new StringC(false, StringTable.o());
        }

        internal TransitionModification(TransitionModification input) // copy constructor
        {
            this.deleteThisTransition = new BoolC(input.deleteThisTransition);
            this.id = input.id;
            this.displayName = new StringC(input.displayName);
            this.hasExitTime = new BoolC(input.hasExitTime);
            this.exitTime = new FloatC(input.exitTime);
            this.hasFixedDuration = new BoolC(input.hasFixedDuration);
            this.duration = new FloatC(input.duration);
            this.offset = new FloatC(input.offset);
            this.canTransitionToSelf = new BoolC(input.canTransitionToSelf);
            this.conditions = new List<ConditionModification>();
            // Conditions are rebuilt through their own copy constructor, so the copy has its own
            // condition objects.
            foreach (var condition in input.conditions)
            {
                this.conditions.Add(new ConditionModification(condition));
            }
            this.fromStateName = new StringC(input.fromStateName);
            this.toStateName = new StringC(input.toStateName);
        }

        [JsonConstructor]
        internal TransitionModification([JsonProperty("deleteThisTransition_TM")] BoolC deleteThisTransition, [JsonProperty("id_TM")] string id, [JsonProperty("displayName_TM")] StringC displayName, [JsonProperty("hasExitTime_TM")] BoolC hasExitTime, [JsonProperty("exitTime_TM")] FloatC exitTime, [JsonProperty("hasFixedDuration_TM")] BoolC hasFixedDuration, [JsonProperty("duration_TM")] FloatC duration, [JsonProperty("offset_TM")] FloatC offset, [JsonProperty("canTransitionToSelf_TM")] BoolC canTransitionToSelf, [JsonProperty("conditions_TM")] List<ConditionModification> conditions, [JsonProperty("fromStateName_TM")] StringC fromStateName, [JsonProperty("toStateName_TM")] StringC toStateName)
        {
            this.deleteThisTransition = deleteThisTransition;
            this.id = id;
            this.displayName = displayName;
            this.hasExitTime = hasExitTime;
            this.exitTime = exitTime;
            this.hasFixedDuration = hasFixedDuration;
            this.duration = duration;
            this.offset = offset;
            this.canTransitionToSelf = canTransitionToSelf;
            // Only the condition list gets a fallback; all other fields keep the JSON values, null
            // included.
            this.conditions = conditions ?? new List<ConditionModification>();
            this.fromStateName = fromStateName;
            this.toStateName = toStateName;
        }

        internal bool Apply(AnimatorController obj, AnimatorControllerLayer layer, ref Dictionary<string, AnimatorStateTransition> animations)
        {
            AnimatorStateTransition animation = GetOrCreateTransition(layer, ref animations);
            if (deleteThisTransition.Enabled && deleteThisTransition.Value)
            {
                // The id is dropped from the shared dictionary before removal so that later
                // entries in the same layer cannot pick up the removed transition. The method
                // returns RemoveTransition's result.
                animations.Remove(id);
                return AnimatorConversions.RemoveTransition(layer.stateMachine, animation);
            }

            if (displayName.Enabled)
            {
                animation.name = displayName.Value;
            }
            if (this.hasExitTime.Enabled)
            {
                animation.hasExitTime = this.hasExitTime.Value;
            }
            if (this.exitTime.Enabled)
            {
                animation.exitTime = this.exitTime.Value;
            }
            if (this.hasFixedDuration.Enabled)
            {
                animation.hasFixedDuration = this.hasFixedDuration.Value;
            }
            if (this.duration.Enabled)
            {
                animation.duration = this.duration.Value;
            }
            if (this.offset.Enabled)
            {
                animation.offset = this.offset.Value;
            }
            if (this.canTransitionToSelf.Enabled)
            {
                animation.canTransitionToSelf = this.canTransitionToSelf.Value;
            }

            // The condition index is rebuilt from the layer for each transition and passed by ref
            // to every condition of this one.
            var conditionList = ConditionIndexer.IndexConditions(layer);
            foreach (var condition in this.conditions)
            {
                try
                {
                    condition.Apply(obj, animation, ref conditionList);
                }
                catch (System.Exception ex)
                {
                    TicketProcessing.Logger.LogNote(string.Format(StringTable.Yv(), ex));
                }
            }
            return true;
        }

        private AnimatorStateTransition GetOrCreateTransition(AnimatorControllerLayer layer, ref Dictionary<string, AnimatorStateTransition> animations)
        {
            // A known id wins over any name-based lookup, so the state names are read only for ids
            // not yet in the dictionary.
            if (animations.ContainsKey(id) && animations.TryGetValue(id, out var transition))
            {
                return transition;
            }
            // The from-state name is passed as the method's id parameter and the to-state name as
            // its identifier parameter.
            if (this.TryGetAnyStateTransition(layer, ref animations, this.fromStateName.Value, this.toStateName.Value, out var animation))
            {
                return animation;
            }
            // Neither state is generated here. If either name is missing, the problem is logged
            // with the id and the layer name, and null is returned.
            var fromState = StateModification.FindState(layer, this.fromStateName.Value, false);
            var toState = StateModification.FindState(layer, this.toStateName.Value, false);
            if (fromState == null || toState == null)
            {
                TicketProcessing.Logger.LogNote($"{StringTable.YW()}{this.id}{StringTable.Yw()}{layer.name}");
                return null;
            }
            var newAnimation = fromState.AddTransition(toState);
            // Registering the new transition lets a later entry with the same id reuse it instead
            // of adding a second one.
            animations.Add(id, newAnimation);
            return newAnimation;
        }

        private bool TryGetAnyStateTransition(AnimatorControllerLayer layer, ref Dictionary<string, AnimatorStateTransition> animations, string id, string identifier, out AnimatorStateTransition animation)
        {
            // All whitespace is removed from the from-state name and the rest is compared,
            // ignoring case, with a StringTable entry; no other name takes the any-state path.
            if (string.Equals(string.Concat(id.Where(c => !char.IsWhiteSpace(c))), StringTable.YX(), System.StringComparison.OrdinalIgnoreCase))
            {
                // This lookup generates, so a missing target state is added before the search.
                var toState = StateModification.FindState(layer, identifier);

                foreach (var anyStateTransition in layer.stateMachine.anyStateTransitions)
                {
                    // Compares each any-state transition's destination with the target state.
                    if (anyStateTransition.destinationState == toState)
                    {
                        // A matching existing any-state transition is returned without being
                        // stored under this.id in the dictionary.
                        animation = anyStateTransition;
                        return true;
                    }
                }
                // The new any-state transition is stored under this.id with the indexer, which
                // overwrites an existing key rather than throwing.
                var state = StateModification.FindState(layer, identifier, false);
                var anyStateAnimation = layer.stateMachine.AddAnyStateTransition(state);
                animations[this.id] = anyStateAnimation;
                animation = anyStateAnimation;
                return true;
            }
            else
            {
                animation = null;
                return false;
            }
        }


        public override string ToString()
        {
            // Renders without colors at indent 0.
            return ModificationFormatter.FormatTransition(this, false, 0);
        }
    }
}
