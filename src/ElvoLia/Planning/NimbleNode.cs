/*
 * Holds the plan graph: NimbleNode is one node with its dependencies, scripts, state and
 * confidence, and NodeMap keys nodes by display name. Nodes persist two ways: Unity serialization
 * through [SerializeField], and Newtonsoft JSON through the "_NN" property names and the
 * [JsonConstructor]. They can also be written to and read from a line-based text form through
 * ToString and Parse. The copy constructors produce independent lists, so DependencyResolver can
 * edit a map and compare it against a snapshot. NodeMap forwards graph validation and dependency
 * resolution to NodeGraphResolver and DependencyResolver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common;
using Localization;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Planning
{
    /// <summary>
    /// Unity serializes the [SerializeField] fields of this [Serializable] class; fields without
    /// that attribute, such as the three space values, exist only in memory.
    /// </summary>
    [Serializable]
    internal class NimbleNode
    {
        /// <summary>
        /// Unity stores fields by field name and JSON by these JsonProperty strings, so renaming
        /// either one breaks that format's existing data.
        /// </summary>
        [JsonProperty("DisplayName_NN")]
        [SerializeField]
        internal string DisplayName;

        /// <summary>
        /// Set to a new GUID by the main constructor, and by Parse when no id line is present; the
        /// JSON constructor takes the stored value.
        /// </summary>
        [JsonProperty("ID_NN")]
        [SerializeField]
        internal string ID;

        [JsonProperty("MajorDependencyNodeNames_NN")]
        [SerializeField]
        internal List<string> MajorDependencyNodeNames;

        /// <summary>
        /// Names and IDs are kept in parallel lists, and Parse fills both from the same dependency
        /// values.
        /// </summary>
        [JsonProperty("MajorDependencyNodeIDs_NN")]
        [SerializeField]
        internal List<string> MajorDependencyNodeIDs;

        /// <summary>
        /// DependencyResolver.DependenciesChanged clears and refills both minor lists.
        /// </summary>
        [JsonProperty("MinorDependencyNodeNames_NN")]
        [SerializeField]
        internal List<string> MinorDependencyNodeNames;

        [JsonProperty("MinorDependencyNodeIDs_NN")]
        [SerializeField]
        internal List<string> MinorDependencyNodeIDs;

        [JsonProperty("Children_NN")]
        [SerializeField]
        internal List<string> Children;

        /// <summary>
        /// Saved by Unity but not written to JSON, and not copied by the copy constructor.
        /// </summary>
        [JsonIgnore]
        [SerializeField]
        internal int Depth;

        [JsonProperty("Implemented_NN")]
        [SerializeField]
        internal bool Implemented;

        [JsonProperty("Description_NN")]
        [SerializeField]
        internal string Description;

        [JsonProperty("FunDescription_NN")]
        [SerializeField]
        [HideInInspector]
        internal string FunDescription;

        [JsonProperty("State_NN")]
        [SerializeField]
        internal NimbleNodeState State;

        [JsonProperty("Scripts_NN")]
        [SerializeField]
        internal List<string> Scripts;

        [JsonProperty("ScriptGUIDs_NN")]
        [SerializeField]
        internal List<string> ScriptGUIDs;

        [JsonProperty("MissingScriptGUIDs_NN")]
        [SerializeField]
        internal List<string> MissingScriptGUIDs;

        /// <summary>
        /// JSON reads and writes this private field directly under "Confidence_NN", because the
        /// Confidence property is ignored by JSON.
        /// </summary>
        [JsonProperty("Confidence_NN")]
        [SerializeField]
        private float _confidence;

        /// <summary>
        /// Neither JSON nor Unity serializes this field or the two below it, and the copy
        /// constructor does not copy them, so they start at 0 in every new or copied node.
        /// </summary>
        [JsonIgnore]
        internal float SpaceWeight;

        [JsonIgnore]
        internal float ChildrenTotalSpaceWeight;

        [JsonIgnore]
        internal float SpacePercentage;

        [JsonIgnore]
        internal float Confidence
        {
            get { return _confidence; }
            // Clamps to [0, 1]: 1.4 is stored as 1, and -0.2 as 0. The JSON constructor also
            // assigns through this property, so loaded values are clamped too.
            set { _confidence = Math.Clamp(value, 0f, 1f); }
        }

        internal NimbleNode(string displayName, string description)
        {
            DisplayName = displayName;
            // Each call gets a fresh GUID, so two nodes built with the same name still have
            // different IDs.
            ID = Guid.NewGuid().ToString();
            MajorDependencyNodeNames = new List<string>();
            MajorDependencyNodeIDs = new List<string>();
            MinorDependencyNodeNames = new List<string>();
            MinorDependencyNodeIDs = new List<string>();
            Children = new List<string>();
            Implemented = false;
            Description = description;
            FunDescription = StringTable.o();
            State = NimbleNodeState.NotImplemented;
            Scripts = new List<string>();
            ScriptGUIDs = new List<string>();
            MissingScriptGUIDs = new List<string>();
            // Every list is created empty and non-null, so later Add calls need no null checks;
            // Confidence starts at the top of its range.
            Confidence = 1f;
        }

        internal NimbleNode(NimbleNode other)
        {
            // Requires every list of other to be non-null, since new List<string>(null) throws
            // ArgumentNullException. Lists are copied so edits on one node leave the other
            // unchanged, while strings are shared because they are immutable.
            DisplayName = other.DisplayName;
            ID = other.ID;
            MajorDependencyNodeNames = new List<string>(other.MajorDependencyNodeNames);
            MajorDependencyNodeIDs = new List<string>(other.MajorDependencyNodeIDs);
            MinorDependencyNodeNames = new List<string>(other.MinorDependencyNodeNames);
            MinorDependencyNodeIDs = new List<string>(other.MinorDependencyNodeIDs);
            Children = new List<string>(other.Children);
            Implemented = other.Implemented;
            Description = other.Description;
            FunDescription = other.FunDescription;
            State = other.State;
            Scripts = new List<string>(other.Scripts);
            ScriptGUIDs = new List<string>(other.ScriptGUIDs);
            MissingScriptGUIDs = new List<string>(other.MissingScriptGUIDs);
            Confidence = other.Confidence;
        }

        /// <summary>
        /// Newtonsoft matches parameters to JSON keys by their JsonProperty names; lists are
        /// assigned as given, without copying or null replacement.
        /// </summary>
        [JsonConstructor]
        internal NimbleNode(
            [JsonProperty("Implemented_NN")] bool implemented,
            [JsonProperty("Description_NN")] string description,
            [JsonProperty("DisplayName_NN")] string name,
            [JsonProperty("ID_NN")] string id,
            [JsonProperty("MajorDependencyNodeNames_NN")] List<string> majorDependencyNodeNames,
            [JsonProperty("MajorDependencyNodeIDs_NN")] List<string> majorDependencyNodeIDs,
            [JsonProperty("MinorDependencyNodeNames_NN")] List<string> minorDependencyNodeNames,
            [JsonProperty("MinorDependencyNodeIDs_NN")] List<string> minorDependencyNodeIDs,
            [JsonProperty("Children_NN")] List<string> children,
            [JsonProperty("FunDescription_NN")] string funDescription,
            [JsonProperty("State_NN")] NimbleNodeState state,
            [JsonProperty("Scripts_NN")] List<string> scripts,
            [JsonProperty("ScriptGUIDs_NN")] List<string> scriptGUIDs,
            [JsonProperty("MissingScriptGUIDs_NN")] List<string> missingScriptGUIDs,
            [JsonProperty("Confidence_NN")] float confidence)
        {
            DisplayName = name;
            ID = id;
            MajorDependencyNodeNames = majorDependencyNodeNames;
            MajorDependencyNodeIDs = majorDependencyNodeIDs;
            MinorDependencyNodeNames = minorDependencyNodeNames;
            MinorDependencyNodeIDs = minorDependencyNodeIDs;
            Children = children;
            Description = description;
            FunDescription = funDescription;
            State = state;
            Scripts = scripts;
            ScriptGUIDs = scriptGUIDs;
            MissingScriptGUIDs = missingScriptGUIDs;
            Confidence = confidence;
            Implemented = implemented;
        }

        internal void AddScriptFile(ScriptFile file)
        {
            // Adds one entry to each list, keeping Scripts and ScriptGUIDs index-aligned.
            Scripts.Add(file.ScriptPath);
            ScriptGUIDs.Add(file.GetGuid());
        }

        public override string ToString()
        {
            // Writes labelled fields between StringTable markers. Only the first major dependency
            // ID is written, or the mC() value when there is none, and scripts are joined by
            // JoinScripts.
            return StringTable.MX() + DisplayName
                 + StringTable.Mx() + ID
                 + StringTable.MY() + JoinScripts()
                 + StringTable.My() + Description
                 + StringTable.MZ() + GetFirstDependencyId()
                 + StringTable.bZ();
        }

        internal static NimbleNode Parse(string text)
        {
            // Blank text throws ArgumentException rather than returning a default node.
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new ArgumentException(StringTable.Mz(), StringTable.mA());
            }

            // Lines are trimmed and empty ones dropped, so "\r\n" endings and blank lines make no
            // difference.
            List<string> lines = text.Split('\n')
                .Select(line => line.Trim())
                .Where(line => !string.IsNullOrEmpty(line))
                .ToList();

            string displayName = StringTable.o();
            string id = StringTable.o();
            string description = StringTable.o();
            var scripts = new List<string>();
            var dependencies = new List<string>();

            foreach (string line in lines)
            {
                // Each line is matched by prefix in this order, and the first matching prefix
                // wins; the offsets 1, 3 and 2 skip that many leading characters. A later name, id
                // or description line overwrites an earlier one, while script and dependency lines
                // accumulate.
                if (line.StartsWith(StringTable.MX()))
                {
                    displayName = line.Substring(1).Trim();
                }
                else if (line.StartsWith(StringTable.ma(), StringComparison.OrdinalIgnoreCase))
                {
                    id = line.Substring(3).Trim();
                }
                else if (line.StartsWith(StringTable.Ko()))
                {
                    scripts.Add(line.Substring(2).Trim());
                }
                else if (line.StartsWith(StringTable.mB(), StringComparison.OrdinalIgnoreCase))
                {
                    description = line.Substring(StringTable.mB().Length).Trim();
                }
                else if (line.StartsWith(StringTable.mb(), StringComparison.OrdinalIgnoreCase))
                {
                    string dependency = line.Substring(StringTable.mb().Length).Trim();
                    // A dependency equal to mC(), the value ToString writes when there are no
                    // dependencies, is dropped, so such a node reads back with an empty list.
                    if (!string.Equals(dependency, StringTable.mC(), StringComparison.OrdinalIgnoreCase))
                    {
                        dependencies.Add(dependency);
                    }
                }
            }

            // Built through the main constructor, so every other list starts empty; the parsed
            // dependencies fill the ID list, and a separate copy fills the name list.
            return new NimbleNode(displayName, description)
            {
                ID = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString() : id,
                Scripts = scripts,
                MajorDependencyNodeIDs = dependencies,
                MajorDependencyNodeNames = new List<string>(dependencies)
            };
        }

        private string GetFirstDependencyId()
        {
            // With no major dependency IDs, the mC() value is returned.
            if (MajorDependencyNodeIDs.Count <= 0)
            {
                return StringTable.mC();
            }
            return MajorDependencyNodeIDs.First();
        }

        private string JoinScripts()
        {
            // Each script is preceded by mc(), so the result starts with the separator; with no
            // scripts it is the o() value alone.
            string result = StringTable.o();
            foreach (string script in Scripts)
            {
                result = result + StringTable.mc() + script;
            }
            return result;
        }
    }

    [Serializable]
    internal class NodeMap
    {
        /// <summary>
        /// Keyed by DisplayName when filled through AddNode or AddNodes; the copy constructor keeps
        /// the source keys.
        /// </summary>
        [SerializeField]
        internal SerializableDictionary<string, NimbleNode> Nodes;

        internal NodeMap()
        {
            Nodes = new SerializableDictionary<string, NimbleNode>();
        }

        /// <summary>
        /// Deep copy: each node goes through the NimbleNode copy constructor, so changing one map's
        /// node lists leaves the other map's lists unchanged.
        /// </summary>
        internal NodeMap(NodeMap other)
        {
            Nodes = new SerializableDictionary<string, NimbleNode>();
            foreach (KeyValuePair<string, NimbleNode> pair in other.Nodes)
            {
                Nodes[pair.Key] = new NimbleNode(pair.Value);
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, NimbleNode> pair in Nodes)
            {
                // One block per node: the key and ID, then the major and minor dependency names
                // joined with CI(), then a blank line.
                sb.AppendLine(StringTable.mD() + pair.Key + StringTable.md() + pair.Value.ID + StringTable.EE());
                sb.AppendLine(StringTable.mE() + string.Join(StringTable.CI(), pair.Value.MajorDependencyNodeNames));
                sb.AppendLine(StringTable.me() + string.Join(StringTable.CI(), pair.Value.MinorDependencyNodeNames));
                sb.AppendLine();
            }
            return sb.ToString();
        }

        internal void AddNodes(List<NimbleNode> nodes)
        {
            foreach (NimbleNode node in nodes)
            {
                // A node with an existing display name replaces the earlier one, so the later node
                // in the list wins.
                Nodes[node.DisplayName] = node;
            }
        }

        internal void AddNode(NimbleNode node)
        {
            Nodes[node.DisplayName] = node;
        }

        internal bool TryGetNode(string name, out NimbleNode node)
        {
            return Nodes.TryGetValue(name, out node);
        }

        /// <summary>
        /// Removes only the entry under that name; other nodes' dependency lists may still name it.
        /// </summary>
        internal void RemoveNode(string name)
        {
            Nodes.Remove(name);
        }

        internal List<string> FindNodeNames(string scriptsRoot = "")
        {
            // A null or empty root falls back to GlobalState.Text55.
            if (string.IsNullOrEmpty(scriptsRoot))
            {
                scriptsRoot = TicketProcessing.GlobalState.Text55;
            }
            return NodeGraphResolver.ValidateGraph(this, scriptsRoot);
        }

        internal void ResolveDependencies(string scriptsRoot)
        {
            // The returned changed flag is discarded; the nodes are updated in place, and the log
            // entry is written afterwards either way.
            DependencyResolver.DependenciesChanged(this, scriptsRoot);
            TicketProcessing.Logger.LogFlagged(StringTable.mF(), false);
        }
    }
}
