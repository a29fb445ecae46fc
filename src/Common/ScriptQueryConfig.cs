/*
 * Defines a JSON-serializable pair of query lists: class targets to expand and pointers to class
 * snapshots. The JSON property names differ from the field names.
 */
using System;
using System.Collections.Generic;
using ElvoLia.Indexing;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Common
{
    internal class ScriptQueryConfig
    {
        /// <summary>
        /// Read and written under the JSON name AddToSystemMapQueries. The list starts empty rather
        /// than null.
        /// </summary>
        [JsonProperty(PropertyName = "AddToSystemMapQueries")] [SerializeField]
        internal List<ExpandClassTarget> ExpandTargets = new List<ExpandClassTarget>();

        /// <summary>
        /// Read and written under the JSON name ReadClassSnapshotsPointers. The list also starts
        /// empty.
        /// </summary>
        [JsonProperty(PropertyName = "ReadClassSnapshotsPointers")] [SerializeField]
        internal List<ClassSnapshotsPointer> SnapshotPointers = new List<ClassSnapshotsPointer>();
    }
}
