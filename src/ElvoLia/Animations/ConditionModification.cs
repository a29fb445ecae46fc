/*
 * Describes one edit to a condition on an animator state transition and applies it to a Unity
 * AnimatorController. Each of the parameter, mode and threshold parts has an Enabled flag, and
 * Apply overwrites only the enabled parts. Apply either deletes the condition, or looks it up by
 * id in a caller-owned dictionary and adds a new condition to the transition when the id is
 * absent. It then writes the edited condition back into both the transition and the dictionary.
 * The dictionary must be kept across calls for the same transition so that later edits find
 * conditions added earlier.
 */
using System;
using System.Collections.Generic;
using AnimatorExport;
using Localization;
using Newtonsoft.Json;
using UnityEditor.Animations;
using UnityEngine;

namespace ElvoLia.Animations
{
    [Serializable]
    internal class ConditionModification
    {
        [JsonProperty("deleteThisCondition_CM")][SerializeField] internal BoolC deleteThisCondition;
        [JsonProperty("id_CM")][SerializeField] internal string id;
        [JsonProperty("parameter_CM")][SerializeField] internal StringC parameter;
        [JsonProperty("threshold_CM")][SerializeField] internal FloatC threshold;
        [JsonProperty("mode_CM")][SerializeField] internal ConditionModeC mode = new ConditionModeC(false, ConditionMode.Equals);

        internal ConditionModification(string id)
        {
            deleteThisCondition = new BoolC(false, false);
            this.id = id;
            parameter = new StringC(false, StringTable.DefaultParameterName());
            mode = new ConditionModeC(false, ConditionMode.Equals);
            threshold = new FloatC(false, 0f);
        }

        internal ConditionModification(ConditionModification other)
        {
            deleteThisCondition = (other.deleteThisCondition != null) ? new BoolC(other.deleteThisCondition) : new BoolC(false, false);
            id = other.id;
            parameter = (other.parameter != null) ? new StringC(other.parameter) : new StringC(false, StringTable.DefaultParameterName());
            mode = other.mode != null ? new ConditionModeC(other.mode) : new ConditionModeC(false, ConditionMode.Equals);
            threshold = other.threshold != null ? new FloatC(other.threshold) : new FloatC(false, 0f);
        }

        /// <summary>
        /// Json.NET uses this constructor. Components missing from the JSON arrive as null and are
        /// replaced with defaults, so Apply can read Enabled without null checks.
        /// </summary>
        [JsonConstructor]
        internal ConditionModification([JsonProperty("deleteThisCondition_CM")] BoolC deleteThisCondition, [JsonProperty("id_CM")] string id, [JsonProperty("parameter_CM")] StringC parameter, [JsonProperty("mode_CM")] ConditionModeC mode, [JsonProperty("threshold_CM")] FloatC threshold)
        {
            this.deleteThisCondition = deleteThisCondition ?? new BoolC(false, false);
            this.id = id;
            this.parameter = parameter ?? new StringC(false, StringTable.DefaultParameterName());
            this.mode = mode ?? new ConditionModeC(false, ConditionMode.Equals);
            this.threshold = threshold ?? new FloatC(false, 0f);
        }

        /// <summary>
        /// Returns false when the condition cannot be found or created. Otherwise it returns true,
        /// including when a requested delete finds nothing to remove.
        /// </summary>
        internal bool Apply(AnimatorController animatorController, AnimatorStateTransition animatorStateTransition, ref Dictionary<string, AnimatorCondition> animatorConditions)
        {
            AnimatorCondition condition;
            // Deletion wins over every other enabled part. The dictionary entry is dropped too, so
            // a later Apply with this id adds a fresh condition.
            if (deleteThisCondition.Enabled && deleteThisCondition.Value)
            {
                if (TryGetCondition(ref animatorConditions, out var stateTransition))
                {
                    animatorStateTransition.RemoveCondition(stateTransition);
                    animatorConditions.Remove(id);
                }

                return true;
            }

            // This check runs before Get, so switching to an unknown parameter is rejected without
            // adding a condition to the transition.
            if (parameter.Enabled && !ParameterExists(animatorController, parameter.Value))
            {
                TicketProcessing.Logger.LogDetail(StringTable.ConditionParameterMissing() + id + StringTable.ParameterSeparator() + parameter.Value + StringTable.MessageEnd());
                return false;
            }

            if (!Get(animatorController, animatorStateTransition, ref animatorConditions, out condition))
            {
                return false;
            }

            // AnimatorCondition is a struct, so original keeps the unedited values that identify
            // the entry in the transition's array below.
            AnimatorCondition original = condition;

            if (parameter.Enabled)
            {
                condition.parameter = parameter.Value;
            }

            if (mode.Enabled)
            {
                condition.mode = AnimatorConversions.ToAnimatorConditionMode(mode.Value);
            }

            if (threshold.Enabled)
            {
                condition.threshold = threshold.Value;
            }

            // IndexOf compares by value, so the first entry equal to the unedited condition is
            // replaced. With two identical conditions, only the first changes. The array is
            // assigned back so the transition receives the edit.
            AnimatorCondition[] transitionConditions = animatorStateTransition.conditions;
            int index = Array.IndexOf(transitionConditions, original);
            if (index >= 0)
            {
                transitionConditions[index] = condition;
                animatorStateTransition.conditions = transitionConditions;
            }

            animatorConditions[id] = condition;

            return true;
        }

        /// <summary>
        /// A new condition is built from the current parameter, mode and threshold values whether
        /// or not they are enabled. The last entry of the transition's conditions is taken as the
        /// one just added and is recorded under id.
        /// </summary>
        private bool Get(AnimatorController animatorController, AnimatorStateTransition animatorStateTransition, ref Dictionary<string, AnimatorCondition> animatorConditions, out AnimatorCondition condition)
        {
            if (TryGetCondition(ref animatorConditions, out condition))
            {
                return true;
            }

            var param = parameter?.Value;

            // A blank or unknown parameter name logs a message and returns a default condition,
            // leaving the transition unchanged.
            if (string.IsNullOrWhiteSpace(param) || !ParameterExists(animatorController, param))
            {
                TicketProcessing.Logger.LogDetail(StringTable.ConditionParameterMissing() + id + StringTable.ParameterSeparator() + param + StringTable.MessageEnd());
                condition = new AnimatorCondition();
                return false;
            }
            animatorStateTransition.AddCondition(AnimatorConversions.ToAnimatorConditionMode(mode.Value), threshold.Value, param);

            var conditions = animatorStateTransition.conditions[animatorStateTransition.conditions.Length - 1];

            animatorConditions.Add(id, conditions);

            condition = conditions;

            return true;
        }

        /// <summary>
        /// A null or empty dictionary counts as not found, and the out value is then a default
        /// condition.
        /// </summary>
        private bool TryGetCondition(ref Dictionary<string, AnimatorCondition> animatorConditions, out AnimatorCondition condition)
        {
            if (animatorConditions != null && animatorConditions.Count > 0 && animatorConditions.ContainsKey(id))
            {
                if (animatorConditions.TryGetValue(id, out var cond))
                {
                    condition = cond;
                    return true;
                }
            }

            condition = new AnimatorCondition();
            return false;
        }

        /// <summary>
        /// Names match by ordinal comparison, so a difference in case counts as missing. A null
        /// controller or a blank name also returns false.
        /// </summary>
        private static bool ParameterExists(AnimatorController animatorController, string parameter)
        {
            if (animatorController == null || string.IsNullOrWhiteSpace(parameter))
            {
                return false;
            }

            foreach (var animatorControllerParameter in animatorController.parameters)
            {
                if (string.Equals(animatorControllerParameter.name, parameter,
                    StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return false;
        }

        public override string ToString() => ModificationFormatter.FormatCondition(this, false, 0);
    }
}
