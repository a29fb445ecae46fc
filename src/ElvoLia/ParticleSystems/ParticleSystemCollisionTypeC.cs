using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Pairs a ParticleSystemCollisionType value with an on/off flag, saved under type-specific JSON keys.
    /// </summary>
    [System.Serializable]
    internal class ParticleSystemCollisionTypeC
    {
        [JsonProperty("Enabled_ParticleSystemCollisionTypeC")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_ParticleSystemCollisionTypeC")]
        [SerializeField]
        internal ParticleSystemCollisionType Value;

        internal ParticleSystemCollisionTypeC(ParticleSystemCollisionTypeC other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        /// <summary>
        /// Parameter JsonProperty names must equal the field keys or Json.NET passes default
        /// values.
        /// </summary>
        [JsonConstructor]
        internal ParticleSystemCollisionTypeC([JsonProperty("Enabled_ParticleSystemCollisionTypeC")] bool enabled, [JsonProperty("Value_ParticleSystemCollisionTypeC")] ParticleSystemCollisionType value)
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
