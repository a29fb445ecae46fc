using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia
{
    /// <summary>
    /// Pairs a Vector3 value with an on/off flag, saved under type-specific JSON keys.
    /// </summary>
    [System.Serializable]
    internal class Vector3C
    {
        [JsonProperty("Enabled_Vector3C")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_Vector3C")]
        [SerializeField]
        internal Vector3 Value;

        internal Vector3C(Vector3C other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        /// <summary>
        /// Parameter JsonProperty names must equal the field keys or Json.NET passes default
        /// values.
        /// </summary>
        [JsonConstructor]
        internal Vector3C([JsonProperty("Enabled_Vector3C")] bool enabled, [JsonProperty("Value_Vector3C")] Vector3 value)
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
