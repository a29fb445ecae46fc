using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia
{
    /// <summary>
    /// Pairs a LayerMask value with an on/off flag, saved under type-specific JSON keys.
    /// </summary>
    [System.Serializable]
    internal class LayerMaskC
    {
        [JsonProperty("Enabled_LayerMaskC")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_LayerMaskC")]
        [SerializeField]
        internal LayerMask Value;

        internal LayerMaskC(LayerMaskC other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        /// <summary>
        /// Parameter JsonProperty names must equal the field keys or Json.NET passes default
        /// values.
        /// </summary>
        [JsonConstructor]
        internal LayerMaskC([JsonProperty("Enabled_LayerMaskC")] bool enabled, [JsonProperty("Value_LayerMaskC")] LayerMask value)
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
