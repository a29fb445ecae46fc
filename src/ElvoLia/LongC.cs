using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia
{
    /// <summary>
    /// Pairs a long value with an on/off flag, saved under type-specific JSON keys.
    /// </summary>
    [System.Serializable]
    internal class LongC
    {
        [JsonProperty("Enabled_LongC")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_LongC")]
        [SerializeField]
        internal long Value;

        internal LongC(LongC other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        /// <summary>
        /// Parameter JsonProperty names must equal the field keys or Json.NET passes default
        /// values.
        /// </summary>
        [JsonConstructor]
        internal LongC([JsonProperty("Enabled_LongC")] bool enabled, [JsonProperty("Value_LongC")] long value)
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
