using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia
{
    /// <summary>
    /// Pairs a ParameterType value with an on/off flag, saved under type-specific JSON keys.
    /// </summary>
    [System.Serializable]
    internal class ParameterTypeC
    {
        [JsonProperty("Enabled_ParameterTypeC")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_ParameterTypeC")]
        [SerializeField]
        internal ParameterType Value;

        internal ParameterTypeC(ParameterTypeC other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        /// <summary>
        /// Parameter JsonProperty names must equal the field keys or Json.NET passes default
        /// values.
        /// </summary>
        [JsonConstructor]
        internal ParameterTypeC([JsonProperty("Enabled_ParameterTypeC")] bool enabled, [JsonProperty("Value_ParameterTypeC")] ParameterType value)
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
