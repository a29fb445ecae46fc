using UnityEngine.Rendering;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Pairs a ShadowCastingMode value with an on/off flag, saved under type-specific JSON keys.
    /// </summary>
    [System.Serializable]
    internal class ShadowCastingModeC
    {
        [JsonProperty("Enabled_ShadowCastingModeC")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_ShadowCastingModeC")]
        [SerializeField]
        internal ShadowCastingMode Value;

        internal ShadowCastingModeC(ShadowCastingModeC other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        /// <summary>
        /// Parameter JsonProperty names must equal the field keys or Json.NET passes default
        /// values.
        /// </summary>
        [JsonConstructor]
        internal ShadowCastingModeC([JsonProperty("Enabled_ShadowCastingModeC")] bool enabled, [JsonProperty("Value_ShadowCastingModeC")] ShadowCastingMode value)
        {
            Enabled = enabled;
            Value = value;
        }

        public override string ToString()
        {
            return ToString(false);
        }

        internal string ToString(bool printNotEnabled)
        {
            // Without printNotEnabled a disabled value prints as an empty string; with it, as
            // "(disabled) " plus the value.
            if (!Enabled && !printNotEnabled)
            {
                return string.Empty;
            }
            else if (!Enabled)
            {
                return $"(disabled) {Value}";
            }
            else
            {
                return Value.ToString();
            }
        }
    }
}
