/*
 * Holds a ParticleSystemSortMode value with an enabled flag, stored by Unity and by Newtonsoft
 * JSON under keys that include the class name. Its text output depends on the flag.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    [System.Serializable]
    internal class ParticleSystemSortModeC
    {
        [JsonProperty("Enabled_ParticleSystemSortModeC")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_ParticleSystemSortModeC")]
        [SerializeField]
        internal ParticleSystemSortMode Value;

        internal ParticleSystemSortModeC(ParticleSystemSortModeC other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        /// <summary>
        /// Both arguments are stored unchanged, and nothing checks that value is a defined
        /// ParticleSystemSortMode member.
        /// </summary>
        [JsonConstructor]
        internal ParticleSystemSortModeC([JsonProperty("Enabled_ParticleSystemSortModeC")] bool enabled, [JsonProperty("Value_ParticleSystemSortModeC")] ParticleSystemSortMode value)
        {
            Enabled = enabled;
            Value = value;
        }

        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// With Value Distance, the three outcomes are "" when it is disabled and hidden,
        /// "(disabled) Distance" when it is disabled and shown, and "Distance" when it is enabled.
        /// </summary>
        internal string ToString(bool printNotEnabled)
        {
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
