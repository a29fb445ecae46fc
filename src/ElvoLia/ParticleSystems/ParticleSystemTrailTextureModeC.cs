/*
 * Holds a ParticleSystemTrailTextureMode value with an enabled flag. Unity stores it through
 * SerializeField, and Newtonsoft JSON reads it through the attributed constructor using keys
 * suffixed with the class name.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    [System.Serializable]
    internal class ParticleSystemTrailTextureModeC
    {
        [JsonProperty("Enabled_ParticleSystemTrailTextureModeC")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_ParticleSystemTrailTextureModeC")]
        [SerializeField]
        internal ParticleSystemTrailTextureMode Value;

        internal ParticleSystemTrailTextureModeC(ParticleSystemTrailTextureModeC other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        [JsonConstructor]
        internal ParticleSystemTrailTextureModeC([JsonProperty("Enabled_ParticleSystemTrailTextureModeC")] bool enabled, [JsonProperty("Value_ParticleSystemTrailTextureModeC")] ParticleSystemTrailTextureMode value)
        {
            Enabled = enabled;
            Value = value;
        }

        /// <summary>
        /// The parameterless override hides disabled values, so a disabled Stretch value prints as
        /// an empty string.
        /// </summary>
        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// Use printNotEnabled true to list everything: a disabled Stretch value then gives
        /// "(disabled) Stretch", and an enabled one gives "Stretch" either way.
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
