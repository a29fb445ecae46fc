/*
 * Holds a ParticleSystemAnimationTimeMode value with an enabled flag, and both fields are saved by
 * Unity and by Newtonsoft JSON. It also has a copy constructor and text output that can hide the
 * value when it is disabled.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    [System.Serializable]
    internal class ParticleSystemAnimationTimeModeC
    {
        [JsonProperty("Enabled_ParticleSystemAnimationTimeModeC")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_ParticleSystemAnimationTimeModeC")]
        [SerializeField]
        internal ParticleSystemAnimationTimeMode Value;

        /// <summary>
        /// Both fields are read from other at once, so passing null throws NullReferenceException.
        /// </summary>
        internal ParticleSystemAnimationTimeModeC(ParticleSystemAnimationTimeModeC other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        [JsonConstructor]
        internal ParticleSystemAnimationTimeModeC([JsonProperty("Enabled_ParticleSystemAnimationTimeModeC")] bool enabled, [JsonProperty("Value_ParticleSystemAnimationTimeModeC")] ParticleSystemAnimationTimeMode value)
        {
            Enabled = enabled;
            Value = value;
        }

        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// With Value Lifetime: disabled and printNotEnabled false gives "", disabled and true
        /// gives "(disabled) Lifetime", and enabled gives "Lifetime".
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
