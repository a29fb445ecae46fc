/*
 * Carries per-setting overrides for a particle system's colour-over-lifetime module and pushes the
 * enabled ones onto a ParticleSystem. Apply checks each wrapper's Enabled flag and writes its
 * Value to the module when it is true, skipping it when it is false, then returns true. Any
 * exception is logged and turned into false.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    [System.Serializable]
    internal class ColorOverLifetimeModification
    {
        [JsonProperty("enabled_COLM")]
        [SerializeField] internal BoolC         enabled;
        [JsonProperty("color_COLM")]
        [SerializeField] internal MinMaxGradientC color;

        internal ColorOverLifetimeModification()
        {
            enabled = new BoolC(false, false);
            color = new MinMaxGradientC(false, new ParticleSystem.MinMaxGradient(Color.white));
        }

        /// <summary>
        /// Unlike the JSON constructor, which keeps the passed instances as given, this one builds
        /// fresh wrappers from other's fields.
        /// </summary>
        internal ColorOverLifetimeModification(ColorOverLifetimeModification other)
        {
            enabled = new BoolC(other.enabled);
            color = new MinMaxGradientC(other.color);
        }

        [JsonConstructor]
        internal ColorOverLifetimeModification(
            [JsonProperty("enabled_COLM")] BoolC enabled,
            [JsonProperty("color_COLM")] MinMaxGradientC color)
        {
            this.enabled = enabled;
            this.color = color;
        }

        internal bool Apply(ParticleSystem particleSystem)
        {
            try
            {
                var module = particleSystem.colorOverLifetime;

                if (enabled.Enabled)
                {
                    module.enabled = enabled.Value;
                }

                if (color.Enabled)
                {
                    module.color = color.Value;
                }

                return true;
            }
            catch (System.Exception ex)
            {
                // Module setters take effect at once, so if a later write throws, an earlier
                // enabled write stays applied. False only signals that not every override landed.
                TicketProcessing.Logger.LogNote(ex.ToString());
                return false;
            }
        }

        public override string ToString()
        {
            return ParticleSystemModificationDebugLogger.ToString(this, false, 0);
        }
    }
}
