using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia
{
    /// <summary>
    /// Pairs a int value with an on/off flag, saved under type-specific JSON keys.
    /// </summary>
    [System.Serializable]
    internal class IntValue
    {
        [JsonProperty("Enabled_IntValue")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_IntValue")]
        [SerializeField]
        internal int Value;

        internal IntValue(IntValue other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        /// <summary>
        /// Parameter JsonProperty names must equal the field keys or Json.NET passes default
        /// values.
        /// </summary>
        [JsonConstructor]
        internal IntValue([JsonProperty("Enabled_IntValue")] bool enabled, [JsonProperty("Value_IntValue")] int value)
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
