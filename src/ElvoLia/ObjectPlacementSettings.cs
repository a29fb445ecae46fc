/*
 * Holds how an object is placed and rotated, in a form serialized both by Unity through
 * SerializeField and by Newtonsoft.Json under names with a _PBOP or _PBOR suffix. Each class has a
 * parameterless constructor, a JSON constructor and a copy constructor, and each of them replaces
 * null strings and null wrappers with default values. TryParse turns one text value into placement
 * settings. It splits the text with a pattern into a mode token, an optional target id and an
 * optional tail, passes the mode token to TryParseMode, and reads the tail as either a vector hit
 * offset or a vertical offset.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using App.AssetPaths;
using Localization;

namespace ElvoLia
{
    [System.Serializable]
    internal class ObjectPlacementSettings
    {
        /// <summary>
        /// The same JSON names are repeated on the JSON constructor parameters, and Newtonsoft
        /// matches the two, so a name must be changed in both places together.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Mode_PBOP")]
        [SerializeField]
        internal ObjectPlacementMode Mode;
        [Newtonsoft.Json.JsonProperty("VerticalOffset_PBOP")]
        [SerializeField]
        internal float VerticalOffset;
        [Newtonsoft.Json.JsonProperty("TargetObjectId_PBOP")]
        [SerializeField]
        internal string TargetObjectId;
        [Newtonsoft.Json.JsonProperty("HitOffset_PBOP")]
        [SerializeField]
        internal Vector3 HitOffset;
        [Newtonsoft.Json.JsonProperty("ScreenshotId_PBOP")]
        [SerializeField]
        internal string ScreenshotId;
        [Newtonsoft.Json.JsonProperty("ScreenU_PBOP")]
        [SerializeField]
        internal float ScreenU;
        [Newtonsoft.Json.JsonProperty("ScreenV_PBOP")]
        [SerializeField]
        internal float ScreenV;
        [Newtonsoft.Json.JsonProperty("UvOrigin_PBOP")]
        [SerializeField]
        internal string UvOrigin;
        [Newtonsoft.Json.JsonProperty("PlacementWorldPosOverride_PBOP")]
        [SerializeField]
        internal Vector3C PlacementWorldPosOverride;

        /// <summary>
        /// TryParse's object initializer runs this constructor first, so every field that TryParse
        /// does not set keeps the defaults assigned here.
        /// </summary>
        internal ObjectPlacementSettings()
        {
            Mode = ObjectPlacementMode.Absolute;
            VerticalOffset = 0f;
            TargetObjectId = string.Empty;
            HitOffset = Vector3.zero;
            ScreenshotId = string.Empty;
            ScreenU = 0f;
            ScreenV = 0f;
            UvOrigin = StringTable.Bj();
            PlacementWorldPosOverride = new Vector3C(false, Vector3.zero);
        }

        /// <summary>
        /// Newtonsoft calls this constructor when loading. Null ids become empty, a blank or
        /// whitespace UvOrigin falls back to the string-table value, and a null override becomes a
        /// wrapper built with false and a zero vector. An override that is present is passed to
        /// Vector3C's own constructor instead of being stored as read.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        internal ObjectPlacementSettings(
            [Newtonsoft.Json.JsonProperty("Mode_PBOP")] ObjectPlacementMode mode,
            [Newtonsoft.Json.JsonProperty("VerticalOffset_PBOP")] float verticalOffset,
            [Newtonsoft.Json.JsonProperty("TargetObjectId_PBOP")] string targetObjectId,
            [Newtonsoft.Json.JsonProperty("HitOffset_PBOP")] Vector3 hitOffset,
            [Newtonsoft.Json.JsonProperty("ScreenshotId_PBOP")] string screenshotId,
            [Newtonsoft.Json.JsonProperty("ScreenU_PBOP")] float screenU,
            [Newtonsoft.Json.JsonProperty("ScreenV_PBOP")] float screenV,
            [Newtonsoft.Json.JsonProperty("UvOrigin_PBOP")] string uvOrigin,
            [Newtonsoft.Json.JsonProperty("PlacementWorldPosOverride_PBOP")] Vector3C placementWorldPosOverride)
        {
            Mode = mode;
            VerticalOffset = verticalOffset;
            TargetObjectId = targetObjectId ?? string.Empty;
            HitOffset = hitOffset;
            ScreenshotId = screenshotId ?? string.Empty;
            ScreenU = screenU;
            ScreenV = screenV;
            UvOrigin = string.IsNullOrWhiteSpace(uvOrigin) ? StringTable.Bj() : uvOrigin;
            PlacementWorldPosOverride = placementWorldPosOverride == null ? new Vector3C(false, Vector3.zero) : new Vector3C(placementWorldPosOverride);
        }

        /// <summary>
        /// A null other is accepted, and each field then takes the value the parameterless
        /// constructor would give it.
        /// </summary>
        internal ObjectPlacementSettings(ObjectPlacementSettings other)
        {
            Mode = other != null ? other.Mode : ObjectPlacementMode.Absolute;
            VerticalOffset = other != null ? other.VerticalOffset : 0f;
            TargetObjectId = other != null ? other.TargetObjectId ?? string.Empty : string.Empty;
            HitOffset = other != null ? other.HitOffset : Vector3.zero;
            ScreenshotId = other != null ? other.ScreenshotId ?? string.Empty : string.Empty;
            ScreenU = other != null ? other.ScreenU : 0f;
            ScreenV = other != null ? other.ScreenV : 0f;
            // When other is null, the inner conditional yields null, IsNullOrWhiteSpace returns
            // true and the fallback is chosen, so other.UvOrigin is only read when other is not
            // null.
            UvOrigin = string.IsNullOrWhiteSpace(other != null ? other.UvOrigin : null) ? StringTable.Bj() : other.UvOrigin;
            PlacementWorldPosOverride = other == null ? new Vector3C(false, Vector3.zero) : new Vector3C(other.PlacementWorldPosOverride);
        }

        /// <summary>
        /// Returns false with default settings in the out parameter for blank input or an
        /// unrecognized mode. Otherwise it returns true, and only Mode, VerticalOffset,
        /// TargetObjectId and HitOffset come from the text.
        /// </summary>
        internal static bool TryParse(string rawValue, out ObjectPlacementSettings settings)
        {
            if (string.IsNullOrWhiteSpace(rawValue))
            {
                settings = new ObjectPlacementSettings();
                return false;
            }

            // If the pattern does not match, the whole trimmed input is used as the mode token,
            // with no target id and no tail.
            var match = Regex.Match(rawValue.Trim(), StringTable.BK(), RegexOptions.CultureInvariant);
            var modeToken = match.Success ? match.Groups[StringTable.Bk()].Value : rawValue.Trim();
            var targetId = match.Success && match.Groups[StringTable.BL()].Success ? match.Groups[StringTable.BL()].Value.Trim() : string.Empty;
            var tail = match.Success && match.Groups[StringTable.Bl()].Success ? match.Groups[StringTable.Bl()].Value.Trim() : null;

            if (!TryParseMode(modeToken, out var mode))
            {
                settings = new ObjectPlacementSettings();
                return false;
            }

            var verticalOffset = 0f;
            var hitOffset = Vector3.zero;

            // The tail is tried as a vector first. Only if that fails is it read as a float after
            // the string-table token is removed, so a tail that parses as a vector never sets
            // VerticalOffset.
            if (!string.IsNullOrWhiteSpace(tail))
            {
                if (ValueConverter.TryParseVector3(tail, out var parsedVector))
                {
                    hitOffset = parsedVector;
                }
                else
                {
                    // The bool returned by TryParseFloat is ignored, so a tail that is neither a
                    // vector nor a float still lets TryParse return true.
                    ValueConverter.TryParseFloat(tail.Replace(StringTable.BM(), string.Empty), out verticalOffset);
                }
            }

            settings = new ObjectPlacementSettings
            {
                Mode = mode,
                VerticalOffset = verticalOffset,
                TargetObjectId = targetId,
                HitOffset = hitOffset
            };

            return true;
        }

        /// <summary>
        /// Matches of the pattern are removed, then the text is trimmed and lowercased invariantly.
        /// The result is compared with the string-table aliases in order, and the first group that
        /// matches decides the mode.
        /// </summary>
        internal static bool TryParseMode(string rawValue, out ObjectPlacementMode mode)
        {
            if (string.IsNullOrWhiteSpace(rawValue))
            {
                mode = ObjectPlacementMode.Absolute;
                return false;
            }

            var normalized = Regex.Replace(rawValue, StringTable.Bm(), string.Empty).Trim().ToLowerInvariant();

            if (normalized == StringTable.BN() || normalized == StringTable.Bn())
            {
                mode = ObjectPlacementMode.RaycastDown;
                return true;
            }

            if (normalized == StringTable.BO() || normalized == StringTable.Bo())
            {
                mode = ObjectPlacementMode.RaycastDownFromSky;
                return true;
            }

            if (normalized == StringTable.BP())
            {
                mode = ObjectPlacementMode.RaycastDownFromY0;
                return true;
            }

            if (normalized == StringTable.Bp() || normalized == StringTable.BQ() || normalized == StringTable.Bq() || normalized == StringTable.BR())
            {
                mode = ObjectPlacementMode.ScreenshotUvRaycast;
                return true;
            }

            // These aliases map to Absolute and return true, while unrecognized text also gives
            // Absolute but returns false. Callers must therefore use the return value, not the
            // mode, to tell the two apart.
            if (normalized == StringTable.Br() || normalized == StringTable.BS() || normalized == StringTable.Bs())
            {
                mode = ObjectPlacementMode.Absolute;
                return true;
            }

            mode = ObjectPlacementMode.Absolute;
            return false;
        }
    }

    /// <summary>
    /// Holds an optional XZ look-at target and an optional world rotation override. Each is kept in
    /// a wrapper that by default is built with false and an empty string or a zero vector.
    /// </summary>
    [System.Serializable]
    internal class ObjectRotationSettings
    {
        [Newtonsoft.Json.JsonProperty("LookAtTargetXZ_PBOR")]
        [SerializeField]
        internal StringC LookAtTargetXZ;
        [Newtonsoft.Json.JsonProperty("WorldRotationOverride_PBOR")]
        [SerializeField]
        internal Vector3C WorldRotationOverride;

        internal ObjectRotationSettings()
        {
            LookAtTargetXZ = new StringC(false, string.Empty);
            WorldRotationOverride = new Vector3C(false, Vector3.zero);
        }

        /// <summary>
        /// A null other, or a null wrapper given to the JSON constructor, gets the same defaults as
        /// the parameterless constructor. A wrapper that is present is passed to the wrapper type's
        /// own constructor.
        /// </summary>
        internal ObjectRotationSettings(ObjectRotationSettings other)
        {
            LookAtTargetXZ = other == null ? new StringC(false, string.Empty) : new StringC(other.LookAtTargetXZ);
            WorldRotationOverride = other == null ? new Vector3C(false, Vector3.zero) : new Vector3C(other.WorldRotationOverride);
        }

        [Newtonsoft.Json.JsonConstructor]
        internal ObjectRotationSettings(
            [Newtonsoft.Json.JsonProperty("LookAtTargetXZ_PBOR")] StringC lookAtTargetXZ,
            [Newtonsoft.Json.JsonProperty("WorldRotationOverride_PBOR")] Vector3C worldRotationOverride)
        {
            LookAtTargetXZ = lookAtTargetXZ == null ? new StringC(false, string.Empty) : new StringC(lookAtTargetXZ);
            WorldRotationOverride = worldRotationOverride == null ? new Vector3C(false, Vector3.zero) : new Vector3C(worldRotationOverride);
        }
    }
}
