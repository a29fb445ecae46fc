using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Pairs a ParticleSystemStopAction value with an on/off flag, saved under type-specific JSON keys.
    /// </summary>
    [System.Serializable]
    internal class ParticleSystemStopActionC
    {
        [JsonProperty("Enabled_ParticleSystemStopActionC")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_ParticleSystemStopActionC")]
        [SerializeField]
        internal ParticleSystemStopAction Value;

        internal ParticleSystemStopActionC(ParticleSystemStopActionC other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        /// <summary>
        /// Parameter JsonProperty names must equal the field keys or Json.NET passes default
        /// values.
        /// </summary>
        [JsonConstructor]
        internal ParticleSystemStopActionC([JsonProperty("Enabled_ParticleSystemStopActionC")] bool enabled, [JsonProperty("Value_ParticleSystemStopActionC")] ParticleSystemStopAction value)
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
