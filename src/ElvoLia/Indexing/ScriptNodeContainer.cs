/*
 * Stores a list of ScriptNode entries under the "nodes" key for both Unity and Json.NET
 * serialization, and each constructor leaves that list non-null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Indexing
{
    [Serializable]
    internal class ScriptNodeContainer
    {
        [JsonProperty("nodes")] [SerializeField]
        internal List<ScriptNode> nodes = new List<ScriptNode>();

        internal ScriptNodeContainer()
        {
        }

        internal ScriptNodeContainer(ScriptNodeContainer other) : this()
        {
            if (other == null)
            {
                nodes = new List<ScriptNode>();
            }
            else
            {
                // Builds a new list of ScriptNode copies, so editing the copy leaves the source
                // untouched; null entries stay null.
                nodes = other.nodes != null
                    ? other.nodes.Select(n => n == null ? null : new ScriptNode(n)).ToList()
                    : new List<ScriptNode>();
            }
        }

        [JsonConstructor]
        internal ScriptNodeContainer([JsonProperty("nodes")] List<ScriptNode> nodes)
        {
            // A null list passed in by the deserializer becomes an empty list.
            this.nodes = nodes ?? new List<ScriptNode>();
        }
    }
}
