/*
 * Keeps optional overrides for the rotation-over-lifetime module: its on/off switch, a rotation
 * curve and multiplier for each of the x, y and z axes, and whether the axes are controlled
 * separately. Apply reads the module once, then assigns each field's Value in declaration order,
 * skipping any field whose Enabled is false. Construction only fills fields. Copying duplicates
 * them through each wrapper type's copy constructor, and deserialization stores whatever Json.NET
 * passes in.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    [System.Serializable]
    internal class RotationOverLifetimeModification
    {
        [JsonProperty("enabled_ROLM")]
        [SerializeField] internal BoolC            enabled;
        [JsonProperty("x_ROLM")]
        [SerializeField] internal MinMaxCurveC     x;
        [JsonProperty("xMultiplier_ROLM")]
        [SerializeField] internal FloatC           xMultiplier;
        [JsonProperty("y_ROLM")]
        [SerializeField] internal MinMaxCurveC     y;
        [JsonProperty("yMultiplier_ROLM")]
        [SerializeField] internal FloatC           yMultiplier;
        [JsonProperty("z_ROLM")]
        [SerializeField] internal MinMaxCurveC     z;
        [JsonProperty("zMultiplier_ROLM")]
        [SerializeField] internal FloatC           zMultiplier;
        [JsonProperty("separateAxes_ROLM")]
        [SerializeField] internal BoolC            separateAxes;

        /// <summary>
        /// Defaults are zero rotation curves on all three axes, multipliers of 1 and separate axes
        /// off. The order of assignments here has no effect; only the order in Apply matters.
        /// </summary>
        internal RotationOverLifetimeModification()
        {
            enabled = new BoolC(false, false);
            x = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            xMultiplier = new FloatC(false, 1f);
            y = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            yMultiplier = new FloatC(false, 1f);
            z = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            zMultiplier = new FloatC(false, 1f);
            separateAxes = new BoolC(false, false);
        }

        /// <summary>
        /// Copies field by field through each wrapper's copy constructor. Every line dereferences
        /// other, so it must not be null.
        /// </summary>
        internal RotationOverLifetimeModification(RotationOverLifetimeModification other)
        {
            enabled = new BoolC(other.enabled);
            x = new MinMaxCurveC(other.x);
            xMultiplier = new FloatC(other.xMultiplier);
            y = new MinMaxCurveC(other.y);
            yMultiplier = new FloatC(other.yMultiplier);
            z = new MinMaxCurveC(other.z);
            zMultiplier = new FloatC(other.zMultiplier);
            separateAxes = new BoolC(other.separateAxes);
        }

        [JsonConstructor]
        internal RotationOverLifetimeModification(
            [JsonProperty("enabled_ROLM")] BoolC enabled,
            [JsonProperty("x_ROLM")] MinMaxCurveC x,
            [JsonProperty("xMultiplier_ROLM")] FloatC xMultiplier,
            [JsonProperty("y_ROLM")] MinMaxCurveC y,
            [JsonProperty("yMultiplier_ROLM")] FloatC yMultiplier,
            [JsonProperty("z_ROLM")] MinMaxCurveC z,
            [JsonProperty("zMultiplier_ROLM")] FloatC zMultiplier,
            [JsonProperty("separateAxes_ROLM")] BoolC separateAxes)
        {
            this.enabled = enabled;
            this.x = x;
            this.xMultiplier = xMultiplier;
            this.y = y;
            this.yMultiplier = yMultiplier;
            this.z = z;
            this.zMultiplier = zMultiplier;
            this.separateAxes = separateAxes;
        }

        internal bool Apply(ParticleSystem particleSystem)
        {
            try
            {
                var module = particleSystem.rotationOverLifetime;

                if (enabled.Enabled)
                {
                    module.enabled = enabled.Value;
                }

                if (x.Enabled)
                {
                    module.x = x.Value;
                }

                // Each axis has its curve written and then its multiplier before Apply moves to
                // the next axis. With both enabled, the multiplier is the later write on that
                // axis.
                if (xMultiplier.Enabled)
                {
                    module.xMultiplier = xMultiplier.Value;
                }
                    
                if (y.Enabled)
                {
                    module.y = y.Value;
                }

                if (yMultiplier.Enabled)
                {
                    module.yMultiplier = yMultiplier.Value;
                }
                
                if (z.Enabled)
                {
                    module.z = z.Value;
                }

                if (zMultiplier.Enabled)
                {
                    module.zMultiplier = zMultiplier.Value;
                }

                // Written last, after all axis values. The per-axis curves above are stored on the
                // module whether or not this flag ends up true.
                if (separateAxes.Enabled)
                {
                    module.separateAxes = separateAxes.Value;
                }

                return true;
            }
            catch (System.Exception ex)
            {
                // The exception is logged as text and swallowed, so the caller sees only false,
                // and any axes written before the throw keep their new values.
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
