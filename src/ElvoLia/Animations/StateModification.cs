/*
 * Describes edits to one state, found by name in a layer, and applies them. Apply finds or creates
 * the state and removes it when the delete flag is set. Otherwise it renames the state and sets
 * its motion clip and speed, for each field that is enabled. FindState is shared with the layer
 * and transition code for name lookups and can add the state when it is missing.
 */
using UnityEngine;
using Newtonsoft.Json;
using UnityEditor.Animations;
using ElvoLia.Tickets;
using AnimatorExport;
using Common;
using Localization;

namespace ElvoLia.Animations
{
    [System.Serializable]
    internal class StateModification
    {
        [JsonProperty("deleteThisState_StateModification")]
        [SerializeField]
        internal BoolC deleteThisState;
        [JsonProperty("stateIdentifier_StateModification")]
        [SerializeField]
        internal StringC stateIdentifier;
        [JsonProperty("renamedStateName_StateModification")]
        [SerializeField]
        internal StringC renamedStateName;
        [JsonProperty("motionClip_StateModification")]
        [SerializeField]
        internal StringC motionClip;
        [JsonProperty("speed_StateModification")]
        [SerializeField]
        internal FloatC speed;

        internal StateModification(string identifier)
        {
            this.deleteThisState = new BoolC(false, false);
            this.stateIdentifier = new StringC(true, identifier);
            // Rename, motion and speed start with false as their first argument, and speed's value
            // is 1.
            this.renamedStateName = new StringC(false, StringTable.o());
            this.motionClip = new StringC(false, StringTable.o());
            this.speed = new FloatC(false, 1f);
        }

        internal StateModification(StateModification input) // copy constructor
        {
            this.deleteThisState = new BoolC(input.deleteThisState);
            this.stateIdentifier = new StringC(input.stateIdentifier);
            this.renamedStateName = new StringC(input.renamedStateName);
            this.motionClip = new StringC(input.motionClip);
            this.speed = new FloatC(input.speed);
        }

        [JsonConstructor]
        internal StateModification([JsonProperty("deleteThisState_StateModification")] BoolC deleteThisState, [JsonProperty("stateIdentifier_StateModification")] StringC stateIdentifier, [JsonProperty("renamedStateName_StateModification")] StringC renamedStateName, [JsonProperty("motionClip_StateModification")] StringC motionClip, [JsonProperty("speed_StateModification")] FloatC speed)
        {
            this.deleteThisState = deleteThisState;
            this.stateIdentifier = stateIdentifier;
            // Only the rename field gets a fallback here; the other wrappers are kept as given,
            // null included.
            this.renamedStateName = renamedStateName ?? new StringC(false, StringTable.o());
            this.motionClip = motionClip;
            this.speed = speed;
        }

        internal bool Apply(AnimatorControllerLayer layer, NimbleRegistry registry)
        {
            // Because FindState generates by default, a state that does not exist yet is added
            // under the identifier before any flag is checked.
            AnimatorState state = FindState(layer, this.stateIdentifier.Value);
            if (state == null)
            {
                return false;
            }

            if (this.deleteThisState.Enabled && this.deleteThisState.Value)
            {
                layer.stateMachine.RemoveState(state);
                return true;
            }

            // A rename takes precedence; otherwise an enabled identifier is written back as the
            // name.
            if (this.renamedStateName.Enabled)
            {
                state.name = this.renamedStateName.Value;
            }
            else if (this.stateIdentifier.Enabled)
            {
                state.name = this.stateIdentifier.Value;
            }

            if (this.motionClip.Enabled)
            {
                // The clip value is an id into the file registry; when no entry matches, the
                // state's motion is left unchanged.
                var entry = registry.FileRegistry.GetById(this.motionClip.Value);
                if (entry != null)
                {
                    // The provider resolves the entry's full file path and the result is cast to
                    // AnimationClip, so a non-null result of any other type throws here.
                    state.motion = (AnimationClip)((IDescribable)new AnimationClipProvider()).ResolveValue(registry, entry.FullFilePath);
                }
            }

            if (this.speed.Enabled)
            {
                state.speed = this.speed.Value;
            }
            return true;
        }

        internal static AnimatorState FindState(AnimatorControllerLayer layer, string identifier, bool generate = true)
        {
            // Names are compared with ==, so the match is exact and case-sensitive, and the first
            // state with that name wins.
            foreach (var state in layer.stateMachine.states)
            {
                if (state.state.name == identifier)
                {
                    return state.state;
                }
            }

            if (!generate) return null;
            return layer.stateMachine.AddState(identifier);
        }

        public override string ToString()
        {
            return ModificationFormatter.FormatState(this, false, 0);
        }
    }
}
