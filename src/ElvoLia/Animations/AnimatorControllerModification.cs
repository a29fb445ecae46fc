/*
 * Holds a serializable set of parameter and layer changes for an animator controller and applies
 * them in a fixed order. Apply first runs every parameter change not flagged for deletion, then
 * each layer change. Only after that does it strip the conditions that name each parameter flagged
 * for deletion and then run that parameter's own Apply. Any exception in that sequence is logged
 * and makes the result false. The constructors build an empty object, copy another one element by
 * element, or take JSON input with missing lists replaced by empty ones.
 */
using ElvoLia.Tickets;
using UnityEngine;
using Newtonsoft.Json;
using AnimatorExport;
using UnityEditor.Animations;
using System.Linq;
using Localization;

namespace ElvoLia.Animations
{
    [System.Serializable]
    internal class AnimatorControllerModification
    {
        [JsonProperty("layers_ACM")]
        [SerializeField]
        internal System.Collections.Generic.List<LayerModification> layers;

        [JsonProperty("parameters_ACM")]
        [SerializeField]
        internal System.Collections.Generic.List<ParameterModification> parameters;

        internal AnimatorControllerModification()
        {
            layers = new System.Collections.Generic.List<LayerModification>();
            parameters = new System.Collections.Generic.List<ParameterModification>();
        }

        /// <summary>
        /// Each layer and parameter is rebuilt through its own copy constructor, so the new lists
        /// hold new element objects rather than references to the input's.
        /// </summary>
        internal AnimatorControllerModification(AnimatorControllerModification input)
        {
            layers = new System.Collections.Generic.List<LayerModification>();
            foreach (var layer in input.layers)
            {
                layers.Add(new LayerModification(layer));
            }
            parameters = new System.Collections.Generic.List<ParameterModification>();
            foreach (var param in input.parameters)
            {
                parameters.Add(new ParameterModification(param));
            }
        }

        [JsonConstructor]
        internal AnimatorControllerModification([JsonProperty("layers_ACM")] System.Collections.Generic.List<LayerModification> layers, [JsonProperty("parameters_ACM")] System.Collections.Generic.List<ParameterModification> parameters)
        {
            // Null lists from JSON become empty lists so that Apply can iterate them.
            this.layers = layers ?? new System.Collections.Generic.List<LayerModification>();
            this.parameters = parameters ?? new System.Collections.Generic.List<ParameterModification>();
        }

        internal bool Apply(AnimatorController obj, NimbleRegistry registry)
        {
            try
            {
                // A parameter counts as deleted only when it is non-null, its delete flag exists,
                // and both Enabled and Value are true. All other parameters run Apply immediately,
                // before the layers.
                var deletedParams = new System.Collections.Generic.List<ParameterModification>();
                foreach (var param in this.parameters)
                {
                    if (param != null && param.deleteThisParam != null && 
                        param.deleteThisParam.Enabled && param.deleteThisParam.Value)
                    {
                        deletedParams.Add(param);
                    }
                    else
                    {
                        param?.Apply(obj);
                    }
                }

                // Process layers
                foreach (var layer in this.layers)
                {
                    layer.Apply(obj, registry);
                }

                // Remove deleted parameters after ensuring all references are handled
                foreach (var param in deletedParams)
                {
                    RemoveParameterReferences(obj, param?.name?.Value);
                    param.Apply(obj);
                }
            }
            catch (System.Exception ex)
            {
                // Changes already made to the controller before the exception stay in place;
                // nothing here reverts them.
                TicketProcessing.Logger.LogNote(StringTable.YU() + ex);
                return false;
            }
            return true;
        }

        private static void RemoveParameterReferences(AnimatorController controller, string paramName)
        {
            // A null controller or a blank name is ignored, so a deleted parameter with no name
            // removes no conditions.
            if (controller == null || string.IsNullOrWhiteSpace(paramName))
                return;

            // Covers the any-state transitions and the transitions of the states directly under
            // each layer's top-level state machine.
            foreach (var layer in controller.layers)
            {
                if (layer?.stateMachine == null)
                    continue;

                // Clean any-state transitions
                RemoveReferencesFromTransitions(layer.stateMachine.anyStateTransitions, paramName);

                // Clean per-state transitions
                foreach (var childState in layer.stateMachine.states)
                {
                    if (childState.state == null)
                        continue;
                    RemoveReferencesFromTransitions(childState.state.transitions, paramName);
                }
            }
        }

        private static void RemoveReferencesFromTransitions(AnimatorStateTransition[] transitions, string paramName)
        {
            if (transitions == null)
                return;

            foreach (var transition in transitions)
            {
                if (transition == null) 
                    continue;

                // Matching is ordinal, so case must match exactly. The matches are gathered into
                // an array before any RemoveCondition call changes the transition's conditions.
                var toDelete = transition.conditions
                    .Where(c => string.Equals(c.parameter, paramName, System.StringComparison.Ordinal))
                    .ToArray();

                foreach (var cond in toDelete)
                {
                    transition.RemoveCondition(cond);
                }
            }
        }

        internal bool HasModifications()
        {
            // Reports true as soon as either list has an entry, whatever the entries contain.
            return (this.layers != null && this.layers.Count > 0) || 
                   (this.parameters != null && this.parameters.Count > 0);
        }
        public string ToText(bool colors, int indent = 0)
        {
            return ModificationFormatter.FormatController(this, colors, indent);
        }
    }
}
