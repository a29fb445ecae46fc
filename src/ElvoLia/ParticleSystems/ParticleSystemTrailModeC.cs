/*
 * Holds a ParticleSystemTrailMode value with an enabled flag for Unity and Newtonsoft JSON
 * storage. It has copy and JSON constructors and a text form that leaves out disabled values by
 * default.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    [System.Serializable]
    internal class ParticleSystemTrailModeC
    {
        [JsonProperty("Enabled_ParticleSystemTrailModeC")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_ParticleSystemTrailModeC")]
        [SerializeField]
        internal ParticleSystemTrailMode Value;

        /// <summary>
        /// The copy shares nothing with other, since the flag and the enum are both value types.
        /// </summary>
        internal ParticleSystemTrailModeC(ParticleSystemTrailModeC other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        [JsonConstructor]
        internal ParticleSystemTrailModeC([JsonProperty("Enabled_ParticleSystemTrailModeC")] bool enabled, [JsonProperty("Value_ParticleSystemTrailModeC")] ParticleSystemTrailMode value)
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
            if (!Enabled && !printNotEnabled)
            {
                return string.Empty;
            }
            else if (!Enabled)
            {
                // The "(disabled) " prefix is added only on this path, so text from an enabled
                // PerParticle value is the bare name "PerParticle".
                return $"(disabled) {Value}";
            }
            else
            {
                return Value.ToString();
            }
        }
    }
}
