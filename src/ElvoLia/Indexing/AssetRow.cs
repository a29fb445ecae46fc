/*
 * Defines the serialisable form of an asset row: a header plus a list of typed tokens, each with a
 * kind, name, value and string properties. Both classes are marked for Newtonsoft.Json and Unity
 * serialisation under the same names. Null arguments to the constructors and factories become
 * empty strings or empty collections. Copy constructors build new tokens and new property
 * dictionaries and do not share the source's. ToText hands the row to AssetRowSerializer for its
 * text form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Indexing
{
    [Serializable]
    internal class AssetRowData
    {
        [JsonProperty("header")]
        [SerializeField]
        internal string Header;

        [JsonProperty("tokens")]
        [SerializeField]
        internal List<AssetRowTokenData> Tokens;

        [JsonConstructor]
        internal AssetRowData()
        {
            Header = string.Empty;
            Tokens = new List<AssetRowTokenData>();
        }

        /// <summary>
        /// Copies the header and builds a new AssetRowTokenData for each non-null token, so null
        /// tokens are dropped and the copy's list can change without affecting other; a null other
        /// gives an empty row.
        /// </summary>
        internal AssetRowData(AssetRowData other)
        {
            if (other == null)
            {
                Header = string.Empty;
                Tokens = new List<AssetRowTokenData>();
                return;
            }

            Header = other.Header;
            Tokens = other.Tokens != null
                ? other.Tokens.Where(t => t != null).Select(t => new AssetRowTokenData(t)).ToList()
                : new List<AssetRowTokenData>();
        }

        internal string ToText() => Common.AssetRowSerializer.SerializeAssetRow(this);
    }

    [Serializable]
    internal class AssetRowTokenData
    {
        [JsonProperty("kind")]
        [SerializeField]
        internal AssetRowTokenKind Kind;

        [JsonProperty("name")]
        [SerializeField]
        internal string Name;

        [JsonProperty("value")]
        [SerializeField]
        internal string Value;

        [JsonProperty("properties")]
        [SerializeField]
        internal SerializableDictionary<string, string> Properties;

        /// <summary>
        /// Base for the Create factories: any field a factory does not set keeps these defaults,
        /// e.g. CreateTag leaves Name and Properties empty.
        /// </summary>
        internal AssetRowTokenData()
        {
            Kind = AssetRowTokenKind.Raw;
            Name = string.Empty;
            Value = string.Empty;
            Properties = new SerializableDictionary<string, string>();
        }

        internal AssetRowTokenData(AssetRowTokenData other)
        {
            if (other == null)
            {
                Kind = AssetRowTokenKind.Raw;
                Name = string.Empty;
                Value = string.Empty;
                Properties = new SerializableDictionary<string, string>();
                return;
            }

            Kind = other.Kind;
            Name = other.Name;
            Value = other.Value;
            Properties = other.Properties != null
                ? new SerializableDictionary<string, string>(other.Properties)
                : new SerializableDictionary<string, string>();
        }

        /// <summary>
        /// Used by Newtonsoft.Json when deserialising; a missing name or value becomes an empty
        /// string, and properties are copied into a new dictionary.
        /// </summary>
        [JsonConstructor]
        internal AssetRowTokenData(
            [JsonProperty("kind")] AssetRowTokenKind kind,
            [JsonProperty("name")] string name,
            [JsonProperty("value")] string value,
            [JsonProperty("properties")] SerializableDictionary<string, string> properties)
        {
            Kind = kind;
            Name = name ?? string.Empty;
            Value = value ?? string.Empty;
            Properties = properties != null
                ? new SerializableDictionary<string, string>(properties)
                : new SerializableDictionary<string, string>();
        }

        internal static AssetRowTokenData CreateTag(string value) => new AssetRowTokenData
        {
            Kind = AssetRowTokenKind.Tag,
            Value = value ?? string.Empty
        };

        internal static AssetRowTokenData CreateLayer(string value) => new AssetRowTokenData
        {
            Kind = AssetRowTokenKind.Layer,
            Value = value ?? string.Empty
        };

        internal static AssetRowTokenData CreateRaw(string value) => new AssetRowTokenData
        {
            Kind = AssetRowTokenKind.Raw,
            Value = value ?? string.Empty
        };

        internal static AssetRowTokenData CreateComponent(string name, IDictionary<string, string> properties) => new AssetRowTokenData
        {
            Kind = AssetRowTokenKind.Component,
            Name = name ?? string.Empty,
            Properties = properties != null
                ? new SerializableDictionary<string, string>(properties)
                : new SerializableDictionary<string, string>()
        };

        /// <summary>
        /// Returns a new case-insensitive Dictionary, so edits to it leave Properties untouched; a
        /// null Properties gives an empty one.
        /// </summary>
        internal Dictionary<string, string> GetPropertiesDictionary()
        {
            if (Properties == null)
            {
                return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }

            return Properties.ToDictionary(
                kvp => kvp.Key,
                kvp => kvp.Value,
                StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Replaces Properties with a new dictionary built from properties; null leaves an empty
        /// dictionary.
        /// </summary>
        internal void SetProperties(IDictionary<string, string> properties)
        {
            Properties = properties != null
                ? new SerializableDictionary<string, string>(properties)
                : new SerializableDictionary<string, string>();
        }
    }
}
