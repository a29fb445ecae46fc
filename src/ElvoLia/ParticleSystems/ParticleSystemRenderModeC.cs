/*
 * Holds a ParticleSystemRenderMode value with an enabled flag and can be stored in both Unity
 * assets and Newtonsoft JSON. The text form shows the mode name when enabled, and when disabled it
 * is either empty or marked.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    [System.Serializable]
    internal class ParticleSystemRenderModeC
    {
        [JsonProperty("Enabled_ParticleSystemRenderModeC")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_ParticleSystemRenderModeC")]
        [SerializeField]
        internal ParticleSystemRenderMode Value;

        internal ParticleSystemRenderModeC(ParticleSystemRenderModeC other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        /// <summary>
        /// This is the only constructor besides the copy constructor, so code and JSON reading must
        /// supply both the flag and the mode.
        /// </summary>
        [JsonConstructor]
        internal ParticleSystemRenderModeC([JsonProperty("Enabled_ParticleSystemRenderModeC")] bool enabled, [JsonProperty("Value_ParticleSystemRenderModeC")] ParticleSystemRenderMode value)
        {
            Enabled = enabled;
            Value = value;
        }

        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// For an enabled Billboard value this returns "Billboard". For a disabled one it returns
        /// "" or "(disabled) Billboard", depending on printNotEnabled.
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
