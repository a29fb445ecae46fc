/*
 * Holds a ParticleSystemAnimationRowMode value with an on/off flag, so it can be stored by Unity
 * serialization and Newtonsoft JSON, copied, and turned into text. When the flag is off, the text
 * form is empty unless the caller asks for disabled entries to be shown.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    [System.Serializable]
    internal class ParticleSystemAnimationRowModeC
    {
        [JsonProperty("Enabled_ParticleSystemAnimationRowModeC")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_ParticleSystemAnimationRowModeC")]
        [SerializeField]
        internal ParticleSystemAnimationRowMode Value;

        internal ParticleSystemAnimationRowModeC(ParticleSystemAnimationRowModeC other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        /// <summary>
        /// Newtonsoft fills these parameters by matching the JSON keys named in their attributes. A
        /// key renamed on a field must also be renamed on its parameter, or that value stays at its
        /// default when read.
        /// </summary>
        [JsonConstructor]
        internal ParticleSystemAnimationRowModeC([JsonProperty("Enabled_ParticleSystemAnimationRowModeC")] bool enabled, [JsonProperty("Value_ParticleSystemAnimationRowModeC")] ParticleSystemAnimationRowMode value)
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
                return $"(disabled) {Value}";
            }
            else
            {
                return Value.ToString();
            }
        }
    }
}
