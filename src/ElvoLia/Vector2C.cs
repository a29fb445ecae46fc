using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia
{
    /// <summary>
    /// Pairs a Vector2 value with an on/off flag, saved under type-specific JSON keys.
    /// </summary>
    [System.Serializable]
    internal class Vector2C
    {
        [JsonProperty("Enabled_Vector2C")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_Vector2C")]
        [SerializeField]
        internal Vector2 Value;

        internal Vector2C(Vector2C other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        /// <summary>
        /// Parameter JsonProperty names must equal the field keys or Json.NET passes default
        /// values.
        /// </summary>
        [JsonConstructor]
        internal Vector2C([JsonProperty("Enabled_Vector2C")] bool enabled, [JsonProperty("Value_Vector2C")] Vector2 value)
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
