/*
 * Defines JSON- and Unity-serializable data for source view queries. It covers class targets to
 * expand, snapshot pointers that list the read symbols of a class, and discard requests that cover
 * whole classes or spans of slices. The types only carry data. The two ToString overrides build
 * display text from StringTable format strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Localization;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace ElvoLia.Indexing
{
    [Serializable]
    internal class ExpandClassTarget
    {
        [JsonProperty(PropertyName = "ScriptName")] [SerializeField]
        internal string ScriptName;

        [JsonProperty(PropertyName = "ClassName")] [SerializeField]
        internal string ClassName;
    }

    [Serializable]
    internal class ClassSnapshotsPointer
    {
        [JsonProperty(PropertyName = "ScriptName")] [SerializeField]
        internal string ScriptName;

        [JsonProperty(PropertyName = "ClassName")] [SerializeField]
        internal string ClassName;

        [JsonProperty(PropertyName = "Symbols")] [SerializeField]
        internal List<ReadSymbol> Symbols = new List<ReadSymbol>();

        /// <summary>
        /// Json.NET builds instances through this constructor. A missing or null Symbols list
        /// becomes an empty one.
        /// </summary>
        [JsonConstructor]
        internal ClassSnapshotsPointer([JsonProperty(PropertyName = "ScriptName")] string scriptName,
            [JsonProperty(PropertyName = "ClassName")] string className,
            [JsonProperty(PropertyName = "Symbols")] List<ReadSymbol> symbols)
        {
            ScriptName = scriptName;
            ClassName = className;
            Symbols = symbols ?? new List<ReadSymbol>();
        }

        /// <summary>
        /// Keeps the empty Symbols list from the field initializer.
        /// </summary>
        internal ClassSnapshotsPointer()
        {}

        /// <summary>
        /// Copies the names and builds a new ReadSymbol for each symbol, copying only Name and
        /// SymType. With a null source every field keeps its default, including the empty Symbols
        /// list.
        /// </summary>
        internal ClassSnapshotsPointer(ClassSnapshotsPointer other)
        {
            if (other == null) return;
            ScriptName = other.ScriptName;
            ClassName = other.ClassName;
            Symbols = new List<ReadSymbol>();
            foreach (ReadSymbol symbol in other.Symbols)
            {
                Symbols.Add(new ReadSymbol 
                {
                    Name = symbol.Name,
                    SymType = symbol.SymType,
                });
            }
        }

        /// <summary>
        /// The format arguments are the script name, the class name and the symbol count.
        /// </summary>
        public override string ToString()
        {
            return
                string.Format(StringTable.LX(), ScriptName, ClassName, Symbols.Count);
        }
    }

    [Serializable]
    internal class DiscardContextQuery
    {
        [JsonProperty(PropertyName = "DiscardSystemMapClassTargets")] [SerializeField]
        internal List<string> DiscardSystemMapClassTargets = new List<string>();

        [JsonProperty(PropertyName = "DiscardSourceViewTargets")] [SerializeField]
        internal List<DiscardSourceViewTarget> DiscardSourceViewTargets = new List<DiscardSourceViewTarget>();
    }


    [Serializable]
    internal class DiscardSourceViewTarget
    {
        [JsonProperty(PropertyName = "ScriptName")]
        internal string ScriptName;

        [JsonProperty(PropertyName = "ClassName")]
        internal string ClassName;

        [JsonProperty(PropertyName = "DiscardAll")]
        internal bool DiscardAll;

        /// <summary>
        /// Read and written under the JSON name SliceSpan, which differs from the field name.
        /// </summary>
        [JsonProperty(PropertyName = "SliceSpan")]
        internal List<Vector2Int> DiscardSlices = new List<Vector2Int>();

        /// <summary>
        /// Checks DiscardAll first, then an empty slice list; both cases use only ScriptName.
        /// Otherwise the text is formatted with the script, class and slice count.
        /// </summary>
        public override string ToString()
        {
            if (DiscardAll) return StringTable.Lv() + ScriptName + StringTable.CH();
            if (DiscardSlices.Count == 0) return StringTable.LW() + ScriptName + StringTable.CH();
            return string.Format(StringTable.Lw(), ScriptName, ClassName, DiscardSlices.Count);
        }
    }
}
