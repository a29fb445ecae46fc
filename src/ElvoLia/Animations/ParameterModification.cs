/*
 * Describes one edit to an animator controller parameter, identified by the name it stores, and
 * applies it to a Unity AnimatorController. Apply first finds the parameter by that name or adds
 * it with the stored type. It then either removes the parameter, or overwrites its enabled name
 * and type and writes the parameter array back.
 */
using System;
using AnimatorExport;
using Newtonsoft.Json;
using UnityEditor.Animations;
using UnityEngine;

namespace ElvoLia.Animations
{
    [Serializable]
    internal class ParameterModification
    {
        [JsonProperty("deleteThisParam_PM")][SerializeField] internal BoolC deleteThisParam;
        [JsonProperty("name_PM")][SerializeField] internal StringC name;
        [JsonProperty("type_PM")][SerializeField] internal ParameterTypeC type;

        internal ParameterModification(string name, ParameterType type)
        {
            deleteThisParam = new BoolC(false, false);
            this.name = new StringC(false, name);
            this.type = new ParameterTypeC(false, type);
        }

        internal ParameterModification(ParameterModification other)
        {
            deleteThisParam = new BoolC(other.deleteThisParam);
            name = new StringC(other.name);
            type = new ParameterTypeC(other.type);
        }

        /// <summary>
        /// Json.NET passes the components through unchanged, with no defaults filled in for absent
        /// ones.
        /// </summary>
        [JsonConstructor]
        internal ParameterModification([JsonProperty("deleteThisParam_PM")] BoolC deleteThisParam, [JsonProperty("name_PM")] StringC name, [JsonProperty("type_PM")] ParameterTypeC type)
        {
            this.deleteThisParam = deleteThisParam;
            this.name = name;
            this.type = type;
        }

        /// <summary>
        /// Always returns true. The parameter is fetched or added before the delete check, so
        /// deleting a name the controller lacks adds it and then removes it.
        /// </summary>
        internal bool Apply(AnimatorController animatorController)
        {
            AnimatorControllerParameter parameter = GetOrAddParameter(animatorController);
            if (deleteThisParam.Enabled && deleteThisParam.Value)
            {
                animatorController.RemoveParameter(parameter);
                return true;
            }

            AnimatorControllerParameter[] parameters = animatorController.parameters;
            // The position is found before the rename, while the parameter still has its old name.
            // When renaming a to b, the entry found under a is the one replaced.
            int index = Array.FindIndex(parameters, p => p.name == parameter.name);

            if (name.Enabled)
            {
                parameter.name = name.Value;
            }

            if (type.Enabled)
            {
                parameter.type = AnimatorConversions.ToAnimatorParameterType(type.Value);
            }

            if (index >= 0)
            {
                parameters[index] = parameter;
                animatorController.parameters = parameters;
            }

            return true;
        }

        /// <summary>
        /// Returns the first parameter whose name equals the stored name exactly. Otherwise
        /// AddParameter appends one, and the last array element is returned as the new parameter.
        /// </summary>
        internal AnimatorControllerParameter GetOrAddParameter(AnimatorController animatorController)
        {
            foreach (var variable in animatorController.parameters)
            {
                if (variable.name != name.Value) continue;
                return variable;
            }

            animatorController.AddParameter(name.Value, AnimatorConversions.ToAnimatorParameterType(type.Value));
            return animatorController.parameters[animatorController.parameters.Length - 1];
        }

        public override string ToString() => ModificationFormatter.FormatParameter(this, false, 0);
    }
}
