/*
 * Describes one layer's edits and applies them to an animator controller in a fixed order. Apply
 * finds or creates the target layer by index and honours the delete flag. It then runs each state
 * change, builds a transition index from the layer, runs each transition change against that
 * index, and finally sets the default state. State and transition failures are logged one at a
 * time, so the rest of the list still runs.
 */
using UnityEngine;
using Newtonsoft.Json;
using UnityEditor.Animations;
using ElvoLia.Tickets;
using AnimatorExport;
using Localization;

namespace ElvoLia.Animations
{
    [System.Serializable]
    internal class LayerModification
    {
        [JsonProperty("layerName_LayerModification")]
        [SerializeField]
        internal StringC layerName;
        [JsonProperty("index_LayerModification")]
        [SerializeField]
        internal int index;
        [JsonProperty("deleteThisLayer_LayerModification")]
        [SerializeField]
        internal BoolC deleteThisLayer;
        [JsonProperty("states_LayerModification")]
        [SerializeField]
        internal System.Collections.Generic.List<StateModification> states;
        [JsonProperty("transitions_LayerModification")]
        [SerializeField]
        internal System.Collections.Generic.List<TransitionModification> transitions;
        [JsonProperty("defaultStateName_LayerModification")]
        [SerializeField]
        internal StringC defaultStateName;

        /// <summary>
        /// Only the layer name is created with true as its first argument; the other wrappers start
        /// with false.
        /// </summary>
        internal LayerModification(int index, string layerName)
        {
            this.layerName = new StringC(true, layerName);
            this.index = index;
            this.deleteThisLayer = new BoolC(false, false);
            this.states = new System.Collections.Generic.List<StateModification>();
            this.transitions = new System.Collections.Generic.List<TransitionModification>();
            this.defaultStateName = new StringC(false, StringTable.o());
        }

        internal LayerModification(LayerModification input)
        {
            this.layerName = new StringC(input.layerName);
            this.index = input.index;
            this.deleteThisLayer = new BoolC(input.deleteThisLayer);
            this.states = new System.Collections.Generic.List<StateModification>();
            foreach (var state in input.states)
            {
                this.states.Add(new StateModification(state));
            }
            this.transitions = new System.Collections.Generic.List<TransitionModification>();
            foreach (var transition in input.transitions)
            {
                this.transitions.Add(new TransitionModification(transition));
            }
            this.defaultStateName = new StringC(input.defaultStateName);
        }

        [JsonConstructor]
        internal LayerModification([JsonProperty("layerName_LayerModification")] StringC layerName, [JsonProperty("index_LayerModification")] int index, [JsonProperty("deleteThisLayer_LayerModification")] BoolC deleteThisLayer, [JsonProperty("states_LayerModification")] System.Collections.Generic.List<StateModification> states, [JsonProperty("transitions_LayerModification")] System.Collections.Generic.List<TransitionModification> transitions, [JsonProperty("defaultStateName_LayerModification")] StringC defaultStateName)
        {
            this.layerName = layerName;
            this.index = index;
            this.deleteThisLayer = deleteThisLayer;
            this.states = states ?? new System.Collections.Generic.List<StateModification>();
            this.transitions = transitions ?? new System.Collections.Generic.List<TransitionModification>();
            // Unlike the lists, the wrapper fields are stored as given, so a missing JSON value
            // leaves them null.
            this.defaultStateName = defaultStateName;
        }

        internal bool Apply(AnimatorController obj, NimbleRegistry registry)
        {
            // The layer is resolved before the delete check, so an out-of-range index is first
            // turned into a newly added layer.
            AnimatorControllerLayer layer = GetOrCreateLayer(obj);
            if (this.deleteThisLayer.Enabled && this.deleteThisLayer.Value)
            {
                // Removal uses this.index, which GetOrCreateLayer may have just rewritten.
                obj.RemoveLayer(this.index);
                return true;
            }

            foreach (var state in this.states)
            {
                try
                {
                    state.Apply(layer, registry);
                }
                catch (System.Exception ex)
                {
                    TicketProcessing.Logger.LogNote(string.Format(StringTable.Yu(), ex));
                }
            }

            // Built after the state pass so it reflects the states renamed, added or removed
            // above. The same dictionary is passed by ref to every transition, so entries added
            // for one transition are seen by the next.
            var transitionList = TransitionIndexer.IndexTransitions(layer);
            foreach (var transition in this.transitions)
            {
                try
                {
                    transition.Apply(obj, layer, ref transitionList);
                }
                catch (System.Exception ex)
                {
                    TicketProcessing.Logger.LogNote(string.Format(StringTable.YV(), ex));
                }
            }

            // Runs last so it can find states created or renamed earlier. FindState, with its
            // default generate flag, adds a state with that name when none exists.
            if (this.defaultStateName.Enabled)
            {
                layer.stateMachine.defaultState = StateModification.FindState(layer, this.defaultStateName.Value);
            }
            
            return true;
        }

        private AnimatorControllerLayer GetOrCreateLayer(AnimatorController obj)
        {
            // Example: with 2 existing layers and index 5, a layer named from layerName is added
            // and index becomes 2, the new last position. This updated index is kept on the object
            // for later calls.
            if (this.index >= obj.layers.Length)
            {
                obj.AddLayer(this.layerName.Value);
                this.index = obj.layers.Length-1;
            }
            return obj.layers[this.index];
        }

        public override string ToString()
        {
            return ModificationFormatter.FormatLayer(this, false, 0);
        }
    }
}
