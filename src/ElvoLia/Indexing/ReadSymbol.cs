/*
 * Models a serializable symbol reference made of a name plus an integer symbol type, with JSON and
 * copy constructors, value comparison and a text form.
 */
using System;
using TicketProcessing;
using Common;
using App.AssetPaths;
using Localization;
using UnityEditor;
using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.Indexing
{
    /// <summary>
    /// Represents a symbol with its name and type.
    /// </summary>
    [Serializable]
    internal class ReadSymbol
    {
        [JsonProperty("Name"), SerializeField] internal string Name;
        /// <summary>
        /// Stored under the JSON key SymbolType; -1 is the default when no type is given.
        /// </summary>
        [JsonProperty("SymbolType"), SerializeField] internal int SymType = -1;

        internal ReadSymbol()
        {
            Name = string.Empty;
            SymType = -1;
        }

        [JsonConstructor]
        internal ReadSymbol([JsonProperty("Name")] string name, [JsonProperty("SymbolType")] int symbolType)
        {
            Name = name;
            SymType = symbolType;
        }

        /// <summary>
        /// A null source leaves Name null, since that field has no initializer, and leaves SymType
        /// at -1.
        /// </summary>
        internal ReadSymbol(ReadSymbol other)
        {
            if (other == null)
                return;

            Name = other.Name;
            SymType = other.SymType;
        }

        internal bool IsSameAs(ReadSymbol other)
        {
            if (other == null)
                return false;

            return Name == other.Name && SymType == other.SymType;
        }

        public override string ToString()
        {
            // Type 1 appends the StringTable.Lx() suffix, and any other type appends
            // StringTable.o().
            string symbolTypeStr = SymType == 1 ? StringTable.Lx() : StringTable.o();
            return $"{StringTable.LY()}{Name}{symbolTypeStr}";
        }
    }
}
