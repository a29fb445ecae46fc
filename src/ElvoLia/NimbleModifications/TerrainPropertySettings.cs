/*
 * Keeps terrain properties as two string lists, one of names and one of values. The constructors
 * copy incoming lists into new ones rather than keeping the caller's or the source's list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.NimbleModifications
{
    [Serializable]
    internal class TerrainPropertySettings
    {
        [JsonProperty("PropertyNames_TA")] [SerializeField]
        internal List<string> PropertyNames;

        [JsonProperty("PropertyValues_TA")] [SerializeField]
        internal List<string> PropertyValues;

        internal TerrainPropertySettings()
        {
            PropertyNames = new List<string>();
            PropertyValues = new List<string>();
        }

        [JsonConstructor]
        internal TerrainPropertySettings(
            [JsonProperty("PropertyNames_TA")] List<string> propertyNames,
            [JsonProperty("PropertyValues_TA")] List<string> propertyValues)
        {
            // Null lists from JSON become empty lists, so a deserialized instance has both lists
            // non-null.
            PropertyNames = propertyNames != null ? new List<string>(propertyNames) : new List<string>();
            PropertyValues = propertyValues != null ? new List<string>(propertyValues) : new List<string>();
        }

        internal TerrainPropertySettings(TerrainPropertySettings source)
        {
            if (source == null)
            {
                // A null source returns early, leaving both lists null, which the other two
                // constructors never do.
                return;
            }

            PropertyNames = source.PropertyNames != null ? new List<string>(source.PropertyNames) : new List<string>();
            PropertyValues = source.PropertyValues != null ? new List<string>(source.PropertyValues) : new List<string>();
        }
    }
}
