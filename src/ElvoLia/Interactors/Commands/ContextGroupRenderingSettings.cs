using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ElvoLia.Interactors.Commands
{
    /// <summary>
    /// How a context group prints its numbers: FloatDecimals digits after the point (2 unless a
    /// search asked for another count).
    /// </summary>
    [Serializable]
    internal class ContextGroupRenderingSettings
    {
        internal const int DefaultFloatDecimals = 2;

        // A float carries about seven significant digits, so more decimals print only noise.
        internal const int MaxFloatDecimals = 7;

        [JsonProperty("FloatDecimals_RS")]
        [SerializeField] internal int FloatDecimals;

        internal ContextGroupRenderingSettings()
        {
            FloatDecimals = DefaultFloatDecimals;
        }

        internal ContextGroupRenderingSettings(ContextGroupRenderingSettings other)
        {
            FloatDecimals = other == null ? DefaultFloatDecimals : NormalizeFloatDecimals(other.FloatDecimals);
        }

        /// <summary>Clamps a requested count of decimals into [0, MaxFloatDecimals].</summary>
        internal static int NormalizeFloatDecimals(int floatDecimals)
        {
            return Math.Clamp(floatDecimals, 0, MaxFloatDecimals);
        }

        /// <summary>Fixed-point text with the given decimals and '.' as separator, e.g. 1.5f with 2 gives "1.50".</summary>
        internal static string FormatFloat(float value, int floatDecimals)
        {
            return value.ToString("F" + NormalizeFloatDecimals(floatDecimals), CultureInfo.InvariantCulture);
        }

        internal JObject BuildDataJSON()
        {
            return new JObject
            {
                ["floatDecimals"] = FloatDecimals
            };
        }
    }
}
