/*
 * Holds per-object settings read either from JSON, through the constructor marked for Json.NET, or
 * from a plain key: value text block through ParseSettings, and keeps them in fields Unity can
 * also serialize. Every construction path replaces missing nested objects and most null strings
 * with fresh defaults, so callers can read Source, Rotation and Placement without null checks
 * after construction. Source carries the source ID together with a WithoutChildren flag, while the
 * flat SourceID string is kept in step by SetSource and used as a fallback by EffectiveSourceID.
 */
using Newtonsoft.Json;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
namespace ElvoLia
{
    [Serializable]
    internal class ObjectSettings
    {
        /// <summary>
        /// Matches one setting per line, since Multiline makes ^ and $ anchor at line boundaries: a
        /// key of word characters or hyphens, a colon, then the value with surrounding spaces
        /// dropped; for example '  Tag : Player  ' yields key 'Tag' and value 'Player'.
        /// </summary>
        private static readonly Regex _lineRx = new Regex(
            @"^\s*(?<key>[\w\-]+)\s*:[ \t]*(?<value>.*?)\s*$",
            RegexOptions.Multiline | RegexOptions.CultureInvariant);

        /// <summary>
        /// The _PBOS JSON names are the stored format; renaming them leaves previously saved values
        /// unread by these fields.
        /// </summary>
        [JsonProperty("IsPrefab_PBOS"), SerializeField]
        internal BooleanSetState IsPrefab;

        [JsonProperty("Name_PBOS"), SerializeField]
        internal string Name;

        [JsonProperty("Tag_PBOS"), SerializeField]
        internal string Tag;
        [JsonProperty("Layer_PBOS"), SerializeField]
        internal string Layer;
        [JsonProperty("ParentID_PBOS"), SerializeField]
        internal string ParentID;
        [JsonProperty("SourceID_PBOS"), SerializeField]
        internal string SourceID;

        [JsonProperty("Source_PBOS"), SerializeField]
        internal ObjectSourceSettings Source;

        [JsonProperty("Active_PBOS"), SerializeField]
        internal BooleanSetState Active;
        [JsonProperty("Focus_PBOS"), SerializeField]
        internal bool Focus;
        [JsonProperty("Rotation_PBOS"), SerializeField]
        internal ObjectRotationSettings Rotation;

        [JsonProperty("Placement_PBOS"), SerializeField]
        internal ObjectPlacementSettings Placement;

        /// <summary>
        /// Leaves every string empty, both tri-state flags Undefined, Focus false and the nested
        /// objects freshly built, which is the starting point ParseSettings fills in.
        /// </summary>
        internal ObjectSettings()
        {
            Name = "";

            IsPrefab = BooleanSetState.Undefined;
            Tag = string.Empty;

            Layer = "";

            ParentID = "";

            SourceID = "";
            Source = new ObjectSourceSettings();

            Active = BooleanSetState.Undefined;
            Focus = false;

            Rotation = new ObjectRotationSettings();
            Placement = new ObjectPlacementSettings();
        }
        /// <summary>
        /// Each parameter is bound by its JSON name, so a property missing from the data arrives as
        /// null or default. Nested objects are copied rather than stored, and a missing Source is
        /// rebuilt from the flat sourceID with WithoutChildren false.
        /// </summary>
        [JsonConstructor]
        internal ObjectSettings([JsonProperty("Name_PBOS")] string name, [JsonProperty("IsPrefab_PBOS")] BooleanSetState isPrefab, [JsonProperty("Tag_PBOS")] string tag, [JsonProperty("Layer_PBOS")] string layer, [JsonProperty("ParentID_PBOS")] string parentID, [JsonProperty("Active_PBOS")] BooleanSetState? active, [JsonProperty("Focus_PBOS")] bool focus, [JsonProperty("Placement_PBOS")] ObjectPlacementSettings placement, [JsonProperty("SourceID_PBOS")] string sourceID, [JsonProperty("Source_PBOS")] ObjectSourceSettings source, [JsonProperty("Rotation_PBOS")] ObjectRotationSettings rotation)
        {
            Name = name;
            IsPrefab = isPrefab;
            Tag = tag ?? string.Empty;

            Layer = layer ?? string.Empty;

            ParentID = parentID ?? string.Empty;

            SourceID = sourceID ?? string.Empty;
            Source = source != null ? new ObjectSourceSettings(source) : new ObjectSourceSettings(sourceID, false);

            // Active is nullable here so an absent property maps to Undefined rather than to the
            // enum's default value.
            Active = active ?? BooleanSetState.Undefined;
            Focus = focus;

            Rotation = rotation != null ? new ObjectRotationSettings(rotation) : new ObjectRotationSettings();
            Placement = placement != null ? new ObjectPlacementSettings(placement) : new ObjectPlacementSettings();
        }
        /// <summary>
        /// Chains to the default constructor first, so a null argument yields a default instance
        /// instead of throwing.
        /// </summary>
        internal ObjectSettings(ObjectSettings other) : this()
        {
            if (other == null) { return; }

            Name = other.Name;

            IsPrefab = other.IsPrefab;
            Tag = other.Tag;

            Layer = other.Layer;

            ParentID = other.ParentID;

            SourceID = other.SourceID ?? string.Empty;
            // Source is copied when present; otherwise it is rebuilt from SourceID, the same way
            // the JSON constructor does it.
            Source = other.Source != null
                ? new ObjectSourceSettings(other.Source)
                : new ObjectSourceSettings(other.SourceID, false);

            Active = other.Active;
            Focus = other.Focus;
            Rotation = new ObjectRotationSettings(other.Rotation);

            Placement = new ObjectPlacementSettings(other.Placement);


        }
        /// <summary>
        /// Prefers a non-blank Source.ID and falls back to SourceID, trimming either; with
        /// Source.ID '  ' and SourceID ' crate ' the result is 'crate', and with both null or blank
        /// it is empty.
        /// </summary>
        [JsonIgnore]
        internal string EffectiveSourceID
        {
            get
            {
                if (Source != null && !string.IsNullOrWhiteSpace(Source.ID))
                {
                    return Source.ID.Trim();
                }

                return SourceID?.Trim() ?? string.Empty;
            }
        }

        [JsonIgnore]
        internal bool SourceWithoutChildren
        {
            get { return Source != null && Source.WithoutChildren; }
        }


        /// <summary>
        /// Keeps SourceID and Source.ID equal by rebuilding Source from the normalized ID; a null
        /// ID becomes empty.
        /// </summary>
        internal void SetSource(string sourceId, bool withoutChildren = false)
        {
            SourceID = sourceId ?? string.Empty;
            Source = new ObjectSourceSettings(SourceID, withoutChildren);
        }

        /// <summary>
        /// Starts from defaults and applies each matched line in order, so unknown keys are ignored
        /// and a repeated key lets the last value win. Keys are compared lower-case, making
        /// IsPrefab and isprefab equivalent, and values lose surrounding spaces and quote
        /// characters, so a quoted Main Camera becomes Main Camera. Boolean values that
        /// TryParseBool rejects leave the field unchanged.
        /// </summary>
        internal static ObjectSettings ParseSettings(string code)
        {
            ObjectSettings d = new ObjectSettings();

            if (string.IsNullOrWhiteSpace(code))
            {
                return d;
            }

            var matches = _lineRx.Matches(code);
            foreach (Match m in matches)
            {
                string key = (m.Groups["key"].Value ?? string.Empty).Trim().ToLowerInvariant();
                string valueRaw = (m.Groups["value"].Value ?? string.Empty).Trim().Trim('"', '\'');

                switch (key)
                {
                    case "name":
                        d.Name = valueRaw;
                        break;

                    case "prefab":
                    case "isprefab":
                    case "ispfb":
                        bool isPrefabValue;
                        if (TryParseBool(valueRaw, out isPrefabValue))
                        {
                            d.IsPrefab = isPrefabValue ? BooleanSetState.True : BooleanSetState.False;
                        }
                        break;

                    case "tag":
                        d.Tag = valueRaw;
                        break;

                    case "layer":
                        d.Layer = valueRaw;
                        break;

                    case "parentid":
                        d.ParentID = valueRaw;
                        break;

                    case "sourceid":
                    case "sid":
                    case "prefabid":
                        // Passes the current WithoutChildren flag so that setting the ID does not
                        // reset it.
                        d.SetSource(valueRaw, d.SourceWithoutChildren);
                        break;

                    case "active":
                        // An empty value explicitly clears Active back to Undefined, while an
                        // unrecognized word leaves the earlier value in place.
                        if (string.IsNullOrWhiteSpace(valueRaw))
                        {
                            d.Active = BooleanSetState.Undefined;
                            break;
                        }

                        bool activeValue;
                        if (TryParseBool(valueRaw, out activeValue))
                        {
                            d.Active = activeValue ? BooleanSetState.True : BooleanSetState.False;
                        }
                        break;

                    case "focus":
                        bool focusValue;
                        if (TryParseBool(valueRaw, out focusValue))
                        {
                            d.Focus = focusValue;
                        }
                        break;

                    // Parsing is delegated to ObjectPlacementSettings; on failure the default
                    // placement remains.
                    case "placement":
                        ObjectPlacementSettings placement;
                        if (ObjectPlacementSettings.TryParse(valueRaw, out placement))
                        {
                            d.Placement = placement;
                        }
                        break;
                }
            }

            return d;
        }

        /// <summary>
        /// Accepts true, 1, yes and false, 0, no in any letter case after trimming; the return
        /// value says whether the text was recognized, and result is false whenever it was not.
        /// </summary>
        internal static bool TryParseBool(string value, out bool result)
        {
            value = value.Trim().ToLowerInvariant();

            if (value == "true" || value == "1" || value == "yes")
            {
                result = true;
                return true;
            }

            if (value == "false" || value == "0" || value == "no")
            {
                result = false;
                return true;
            }

            result = false;
            return false;
        }

    }
    /// <summary>
    /// Pairs a source ID with a flag for taking the source without its children; the default and
    /// JSON constructors turn a missing ID into an empty string, and copying from null yields the
    /// defaults.
    /// </summary>
    [Serializable]
    internal class ObjectSourceSettings
    {
        [JsonProperty("ID_PBOS"), SerializeField]
        internal string ID;

        [JsonProperty("WithoutChildren_PBOS"), SerializeField]
        internal bool WithoutChildren;

        internal ObjectSourceSettings()
        {
            ID = string.Empty;
            WithoutChildren = false;
        }

        internal ObjectSourceSettings(ObjectSourceSettings other)
        {
            if (other == null)
            {
                ID = string.Empty;
                WithoutChildren = false;
                return;
            }

            ID = other.ID;
            WithoutChildren = other.WithoutChildren;
        }
        [JsonConstructor]
        internal ObjectSourceSettings([JsonProperty("ID_PBOS")] string id, [JsonProperty("WithoutChildren_PBOS")] bool withoutChildren)
        {
            ID = id ?? string.Empty;
            WithoutChildren = withoutChildren;
        }
    }
}
