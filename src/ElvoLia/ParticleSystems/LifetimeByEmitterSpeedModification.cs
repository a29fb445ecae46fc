/*
 * Holds optional overrides for the lifetime-by-emitter-speed module: the on/off switch, the
 * lifetime curve, its multiplier and the speed range the curve is mapped over. Apply walks the
 * fields in that order and writes each Value only where the field's Enabled is true, leaving the
 * other settings on the particle system as they are. Exceptions from any write are caught, logged
 * and reported as false. Writes done before the failure stay in effect.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    [System.Serializable]
    internal class LifetimeByEmitterSpeedModification
    {
        [JsonProperty("enabled_LBESM")]
        [SerializeField] internal BoolC           enabled;
        [JsonProperty("curve_LBESM")]
        [SerializeField] internal MinMaxCurveC    curve;
        [JsonProperty("curveMultiplier_LBESM")]
        [SerializeField] internal FloatC          curveMultiplier;
        [JsonProperty("range_LBESM")]
        [SerializeField] internal Vector2C        range;

        /// <summary>
        /// Defaults are a constant curve of 1, a multiplier of 1 and a range of (0, 1). They reach
        /// the system only through fields whose Enabled is true.
        /// </summary>
        internal LifetimeByEmitterSpeedModification()
        {
            enabled = new BoolC(false, false);
            curve = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(1f));
            curveMultiplier = new FloatC(false, 1f);
            range = new Vector2C(false, new Vector2(0f, 1f));
        }

        internal LifetimeByEmitterSpeedModification(LifetimeByEmitterSpeedModification other)
        {
            enabled = new BoolC(other.enabled);
            curve = new MinMaxCurveC(other.curve);
            curveMultiplier = new FloatC(other.curveMultiplier);
            range = new Vector2C(other.range);
        }

        [JsonConstructor]
        internal LifetimeByEmitterSpeedModification(
            [JsonProperty("enabled_LBESM")] BoolC enabled,
            [JsonProperty("curve_LBESM")] MinMaxCurveC curve,
            [JsonProperty("curveMultiplier_LBESM")] FloatC curveMultiplier,
            [JsonProperty("range_LBESM")] Vector2C range)
        {
            this.enabled = enabled;
            this.curve = curve;
            this.curveMultiplier = curveMultiplier;
            this.range = range;
        }

        internal bool Apply(ParticleSystem particleSystem)
        {
            try
            {
                var module = particleSystem.lifetimeByEmitterSpeed;

                if (enabled.Enabled)
                {
                    module.enabled = enabled.Value;
                }

                if (curve.Enabled)
                {
                    module.curve = curve.Value;
                }

                if (curveMultiplier.Enabled)
                {
                    module.curveMultiplier = curveMultiplier.Value;
                }

                if (range.Enabled)
                {
                    // Example: a Value of (0, 10) maps the start of the curve to an emitter speed
                    // of 0 and its end to 10. The default (0, 1) spans only speeds from 0 to 1.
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
