/*
 * Holds a ParticleSystemAnimationType value with an enabled flag for Unity and Newtonsoft JSON
 * storage. Each JSON key ends in the class name, so these keys differ from those of the other
 * wrapper classes.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    [System.Serializable]
    internal class ParticleSystemAnimationTypeC
    {
        [JsonProperty("Enabled_ParticleSystemAnimationTypeC")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_ParticleSystemAnimationTypeC")]
        [SerializeField]
        internal ParticleSystemAnimationType Value;

        internal ParticleSystemAnimationTypeC(ParticleSystemAnimationTypeC other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        [JsonConstructor]
        internal ParticleSystemAnimationTypeC([JsonProperty("Enabled_ParticleSystemAnimationTypeC")] bool enabled, [JsonProperty("Value_ParticleSystemAnimationTypeC")] ParticleSystemAnimationType value)
        {
            Enabled = enabled;
            Value = value;
        }

        /// <summary>
        /// Calls the hiding form, so string interpolation or logging of a disabled WholeSheet value
        /// gives an empty string, not its name.
        /// </summary>
        public override string ToString()
        {
            return ToString(false);
        }

        internal string ToString(bool printNotEnabled)
        {
            // The order of checks matters: the hidden disabled case is tested first, and any case
            // that reaches the final branch is enabled.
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
