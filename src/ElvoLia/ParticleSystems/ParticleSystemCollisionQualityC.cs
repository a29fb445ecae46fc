using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Pairs a ParticleSystemCollisionQuality value with an on/off flag, saved under type-specific JSON keys.
    /// </summary>
    [System.Serializable]
    internal class ParticleSystemCollisionQualityC
    {
        [JsonProperty("Enabled_ParticleSystemCollisionQualityC")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_ParticleSystemCollisionQualityC")]
        [SerializeField]
        internal ParticleSystemCollisionQuality Value;

        internal ParticleSystemCollisionQualityC(ParticleSystemCollisionQualityC other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        /// <summary>
        /// Parameter JsonProperty names must equal the field keys or Json.NET passes default
        /// values.
        /// </summary>
        [JsonConstructor]
        internal ParticleSystemCollisionQualityC([JsonProperty("Enabled_ParticleSystemCollisionQualityC")] bool enabled, [JsonProperty("Value_ParticleSystemCollisionQualityC")] ParticleSystemCollisionQuality value)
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
