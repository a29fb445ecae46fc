/*
 * Holds an optional override for each setting of a particle system's colour-by-speed module and
 * writes the selected ones onto a given ParticleSystem. Every field is a wrapper read through
 * Enabled and Value. Apply writes Value only when Enabled is true, so fields left off keep the
 * system's current value. Instances are built with defaults, copied from another instance, or read
 * by Json.NET, and Apply reports failure as false instead of throwing.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    [System.Serializable]
    internal class ColorBySpeedModification
    {
        [JsonProperty("enabled_CBSM")]
        [SerializeField] internal BoolC         enabled;
        [JsonProperty("color_CBSM")]
        [SerializeField] internal MinMaxGradientC color;
        [JsonProperty("range_CBSM")]
        [SerializeField] internal Vector2C        range;

        internal ColorBySpeedModification()
        {
            enabled = new BoolC(false, false);
            color = new MinMaxGradientC(false, new ParticleSystem.MinMaxGradient(Color.white));
            range = new Vector2C(false, new Vector2(0f, 1f));
        }

        /// <summary>
        /// Passes each field through its wrapper's copy constructor rather than sharing it. A null
        /// other throws NullReferenceException on the first line.
        /// </summary>
        internal ColorBySpeedModification(ColorBySpeedModification other)
        {
            enabled = new BoolC(other.enabled);
            color = new MinMaxGradientC(other.color);
            range = new Vector2C(other.range);
        }

        [JsonConstructor]
        internal ColorBySpeedModification(
            [JsonProperty("enabled_CBSM")] BoolC enabled,
            [JsonProperty("color_CBSM")] MinMaxGradientC color,
            [JsonProperty("range_CBSM")] Vector2C range)
        {
            this.enabled = enabled;
            this.color = color;
            this.range = range;
        }

        internal bool Apply(ParticleSystem particleSystem)
        {
            try
            {
                // The module is a struct handle, but its setters write straight to the live
                // particle system, so nothing needs to be assigned back to particleSystem.
                var module = particleSystem.colorBySpeed;

                if (enabled.Enabled)
                {
                    module.enabled = enabled.Value;
                }

                if (color.Enabled)
                {
                    module.color = color.Value;
                }

                if (range.Enabled)
                {   
                    module.range = range.Value;
                }

                return true;
            }
            catch (System.Exception ex)
            {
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
