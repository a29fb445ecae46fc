/*
 * Holds a ParticleSystemRenderSpace value with an enabled flag. Unity's serializer and Newtonsoft
 * JSON both store it, and JSON reading goes through the constructor marked JsonConstructor.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    [System.Serializable]
    internal class ParticleSystemRenderSpaceC
    {
        [JsonProperty("Enabled_ParticleSystemRenderSpaceC")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Value_ParticleSystemRenderSpaceC")]
        [SerializeField]
        internal ParticleSystemRenderSpace Value;

        /// <summary>
        /// A null other throws as soon as its Enabled is read, because there is no null check here.
        /// </summary>
        internal ParticleSystemRenderSpaceC(ParticleSystemRenderSpaceC other)
        {
            Enabled = other.Enabled;
            Value = other.Value;
        }

        [JsonConstructor]
        internal ParticleSystemRenderSpaceC([JsonProperty("Enabled_ParticleSystemRenderSpaceC")] bool enabled, [JsonProperty("Value_ParticleSystemRenderSpaceC")] ParticleSystemRenderSpace value)
        {
            Enabled = enabled;
            Value = value;
        }

        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// An enabled View value prints as "View". A disabled one prints as "" by default, or as
        /// "(disabled) View" when printNotEnabled is true.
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
