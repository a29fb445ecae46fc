using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Pairs a ParticleSystemOverlapAction value with an on/off flag, saved under type-specific JSON keys.
    /// </summary>
    [System.Serializable]
    internal class ParticleSystemOverlapActionC
    {
        [JsonProperty("Enabled_ParticleSystemOverlapActionC")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_ParticleSystemOverlapActionC")]
        [SerializeField]
        internal ParticleSystemOverlapAction Value;

        internal ParticleSystemOverlapActionC(ParticleSystemOverlapActionC other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        /// <summary>
        /// Parameter JsonProperty names must equal the field keys or Json.NET passes default
        /// values.
        /// </summary>
        [JsonConstructor]
        internal ParticleSystemOverlapActionC([JsonProperty("Enabled_ParticleSystemOverlapActionC")] bool enabled, [JsonProperty("Value_ParticleSystemOverlapActionC")] ParticleSystemOverlapAction value)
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
