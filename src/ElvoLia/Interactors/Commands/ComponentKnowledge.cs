using System;
using App.Config;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Interactors.Commands
{
    /// <summary>
    /// One component of an object record: its type name, its index among components of that
    /// type on the object (0 for the first), and the member values that were captured.
    /// </summary>
    [Serializable]
    internal class ComponentKnowledge
    {
        [JsonProperty("Name_CK")]
        [SerializeField] internal string Name;

        [JsonProperty("Index_CK")]
        [SerializeField] internal int Index;

        [JsonProperty("Values_CK")]
        [SerializeField] internal SerializableDictionary<string, object> Values;

        [JsonConstructor]
        internal ComponentKnowledge(
            [JsonProperty("Name_CK")] string name,
            [JsonProperty("Index_CK")] int index,
            [JsonProperty("Values_CK")] SerializableDictionary<string, object> values)
        {
            Name = name;
            Index = index;
            Values = values;
            NormalizeInbound();
        }

        /// <summary>Copy with its own dictionary, so editing the copy's values leaves the source alone.</summary>
        internal ComponentKnowledge(ComponentKnowledge other)
        {
            Name = other.Name;
            Index = other.Index;
            Values = other.Values == null
                ? new SerializableDictionary<string, object>()
                : new SerializableDictionary<string, object>(other.Values);
            NormalizeInbound();
        }

        internal void NormalizeInbound()
        {
            if (Name == null)
            {
                Name = string.Empty;
            }
            if (Values == null)
            {
                Values = new SerializableDictionary<string, object>();
            }
        }

        internal string PrintDataReadable(ContextGroupRenderingSettings settings = null)
        {
            return ComponentKnowledgePrinter.PrintDataReadable(this, settings);
        }

        /// <summary>
        /// Adds the incoming values this record lacks; a value both have but differently is only
        /// reported, under "&lt;objectPath&gt; Name[Index].Values". A null incoming record changes nothing.
        /// </summary>
        internal ChangeReport Merge(ComponentKnowledge other, string objectPath, ChangeReport report = null)
        {
            NormalizeInbound();
            if (report == null)
            {
                report = new ChangeReport();
            }
            report.EnsureMessages();

            if (other == null)
            {
                return report;
            }
            other.NormalizeInbound();

            string componentPath = objectPath + " " + Name + "[" + Index + "]";
            ChangeComparer.CompareDictionary(Values, other.Values, componentPath + ".Values", report);

            return report;
        }
    }
}
