/*
 * Records one operation on a terrain target: its identifiers, whether it copies another operation,
 * a TerrainTargetState and a runtime-only GameObject reference. The JSON constructor turns null
 * strings into empty ones and gives the operation its own state object. The copying constructor
 * duplicates the state but shares the GameObject reference.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.NimbleModifications
{
    [Serializable]
    internal sealed class TerrainTargetOperation
    {
        [JsonProperty("Identifier_TO")] [SerializeField]
        internal string Identifier;

        [JsonProperty("DisplayName_TO")] [SerializeField]
        internal string DisplayName;

        [JsonProperty("IsCopy_TO")] [SerializeField]
        internal bool IsCopy;

        [JsonProperty("CopySourceIdentifier_TO")] [SerializeField]
        internal string CopySourceIdentifier;

        [JsonProperty("State_TO")] [SerializeField]
        internal TerrainTargetState State;

        /// <summary>
        /// Excluded from both Unity and JSON serialization, so a loaded operation has this null
        /// until code assigns it.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        internal GameObject targetObject;

        internal TerrainTargetOperation()
        {
            Identifier = string.Empty;
            DisplayName = string.Empty;
            IsCopy = false;
            CopySourceIdentifier = string.Empty;
            State = new TerrainTargetState();
        }

        [JsonConstructor]
        internal TerrainTargetOperation(
            [JsonProperty("Identifier_TO")] string identifier,
            [JsonProperty("DisplayName_TO")] string displayName,
            [JsonProperty("IsCopy_TO")] bool isCopy,
            [JsonProperty("CopySourceIdentifier_TO")] string copySourceIdentifier,
            [JsonProperty("State_TO")] TerrainTargetState state)
        {
            Identifier = identifier ?? string.Empty;
            DisplayName = displayName ?? string.Empty;
            IsCopy = isCopy;
            CopySourceIdentifier = copySourceIdentifier ?? string.Empty;
            // A missing or null state becomes a fresh empty TerrainTargetState, so State is
            // non-null after deserialization.
            State = state != null ? new TerrainTargetState(state) : new TerrainTargetState();
        }

        internal TerrainTargetOperation(TerrainTargetOperation source)
        {
            if (source == null)
            {
                // A null source leaves every field at its default, including a null State.
                return;
            }

            // Strings are taken as they are, so nulls in the source stay null here, unlike in the
            // JSON constructor.
            Identifier = source.Identifier;
            DisplayName = source.DisplayName;
            IsCopy = source.IsCopy;
            CopySourceIdentifier = source.CopySourceIdentifier;
            State = source.State != null ? new TerrainTargetState(source.State) : new TerrainTargetState();
            // Both operations now refer to the same GameObject, while State above is a separate
            // instance.
            targetObject = source.targetObject;
        }
    }
}
