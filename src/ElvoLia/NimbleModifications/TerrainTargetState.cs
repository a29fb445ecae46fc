/*
 * Tracks a terrain target by object id, with two flags and an optional TerrainSnapshot stored
 * under the key TerrainSnapshot_TA rather than its field name. The JSON and copying constructors
 * both wrap a given snapshot in a new TerrainSnapshot, so the state never keeps the passed-in
 * instance. A null snapshot stays null.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.NimbleModifications
{
    [Serializable]
    internal sealed class TerrainTargetState
    {
        [JsonProperty("TerrainObjectId_TA")] [SerializeField]
        internal string TerrainObjectId;

        [JsonProperty("NewComponentAdded_TA")] [SerializeField]
        internal bool NewComponentAdded;

        [JsonProperty("TerrainSnapshot_TA")] [SerializeField]
        internal TerrainSnapshot OriginalState;

        [JsonProperty("NewObjectCreated_TA")] [SerializeField]
        internal bool NewObjectCreated;

        internal TerrainTargetState()
        {
            TerrainObjectId = string.Empty;
            NewComponentAdded = false;
            OriginalState = null;
            NewObjectCreated = false;
        }

        [JsonConstructor]
        internal TerrainTargetState(
            [JsonProperty("TerrainObjectId_TA")] string terrainObjectId,
            [JsonProperty("NewComponentAdded_TA")] bool newComponentAdded,
            [JsonProperty("TerrainSnapshot_TA")] TerrainSnapshot originalState,
            [JsonProperty("NewObjectCreated_TA")] bool newObjectCreated)
        {
            // A null id becomes empty, so TerrainObjectId is non-null after deserialization.
            // Missing flags load as false.
            TerrainObjectId = terrainObjectId ?? string.Empty;
            NewComponentAdded = newComponentAdded;
            OriginalState = originalState != null ? new TerrainSnapshot(originalState) : null;
            NewObjectCreated = newObjectCreated;
        }

        internal TerrainTargetState(TerrainTargetState source)
        {
            if (source == null)
            {
                // A null source returns early, leaving the id and snapshot null and both flags
                // false.
                return;
            }

            TerrainObjectId = source.TerrainObjectId;
            NewComponentAdded = source.NewComponentAdded;
            NewObjectCreated = source.NewObjectCreated;
            OriginalState = source.OriginalState != null ? new TerrainSnapshot(source.OriginalState) : null;
        }
    }
}
