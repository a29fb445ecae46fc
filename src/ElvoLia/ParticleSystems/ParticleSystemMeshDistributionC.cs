/*
 * Holds a ParticleSystemMeshDistribution value with an enabled flag, stored by Unity through
 * SerializeField and by Newtonsoft JSON through the constructor marked JsonConstructor. It can be
 * copied field by field and printed, with disabled values hidden or marked.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    [System.Serializable]
    internal class ParticleSystemMeshDistributionC
    {
        [JsonProperty("Enabled_ParticleSystemMeshDistributionC")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_ParticleSystemMeshDistributionC")]
        [SerializeField]
        internal ParticleSystemMeshDistribution Value;

        /// <summary>
        /// Copying two value-type fields makes the new instance fully independent of other, so a
        /// later change to either one does not affect the other.
        /// </summary>
        internal ParticleSystemMeshDistributionC(ParticleSystemMeshDistributionC other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        [JsonConstructor]
        internal ParticleSystemMeshDistributionC([JsonProperty("Enabled_ParticleSystemMeshDistributionC")] bool enabled, [JsonProperty("Value_ParticleSystemMeshDistributionC")] ParticleSystemMeshDistribution value)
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
                // Keeps the value visible but marked, for example "(disabled) UniformRandom", so
                // that listings which include disabled entries can still show what was set.
                return $"(disabled) {Value}";
            }
            else
            {
                return Value.ToString();
            }
        }
    }
}
