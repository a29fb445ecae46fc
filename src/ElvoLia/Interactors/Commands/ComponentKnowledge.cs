using System;
using App.Config;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Interactors.Commands
{
    /// <summary>
    /// Record of one component of an object: its type name, its position among components of
    /// that type, and the member values that a search asked for.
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

        internal ComponentKnowledge(ComponentKnowledge other)
        {
            Name = other?.Name;
            Index = other?.Index ?? 0;
            Values = new SerializableDictionary<string, object>();
            if (other?.Values != null)
            {
                foreach (var entry in other.Values)
                {
                    Values[entry.Key] = entry.Value;
                }
            }
            NormalizeInbound();
        }

        internal void NormalizeInbound()
        {
            Name = ArgumentNormalizer.OrEmpty(Name);
            if (Index < 0)
            {
                Index = 0;
            }
            Values ??= new SerializableDictionary<string, object>();
        }

        internal string PrintDataReadable(ContextGroupRenderingSettings settings = null)
        {
            return ComponentKnowledgePrinter.PrintDataReadable(this);
        }

        internal ChangeReport Merge(ComponentKnowledge other, string objectPath, ChangeReport report = null)
        {
            NormalizeInbound();
            report ??= new ChangeReport();
            report.EnsureMessages();
            if (other == null)
            {
                return report;
            }
            other.NormalizeInbound();
            ChangeComparer.CompareDictionary(Values, other.Values, objectPath + "." + Name + "[" + Index + "]", report);
            return report;
        }
    }
}
