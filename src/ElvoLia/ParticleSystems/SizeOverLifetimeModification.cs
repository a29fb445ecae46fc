/*
 * Collects optional overrides for the size-over-lifetime module of a particle system. These are
 * the on/off switch, a uniform size curve and multiplier, per-axis x, y and z curves with
 * multipliers, and the separate-axes flag. Apply fetches the module once and writes, in
 * declaration order, the Value of each field whose Enabled is true, leaving every other setting on
 * the system alone. Failures are caught, logged and returned as false rather than thrown.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Holds ten fields, one fewer than the size-by-speed variant: there is no speed range here,
    /// since this module follows particle age. Unity's serializer and Json.NET both persist the
    /// fields, Json.NET under the suffixed keys.
    /// </summary>
    [System.Serializable]
    internal class SizeOverLifetimeModification
    {
        [JsonProperty("enabled_SOLM")]
        [SerializeField] internal BoolC            enabled;
        [JsonProperty("size_SOLM")]
        [SerializeField] internal MinMaxCurveC     size;
        [JsonProperty("sizeMultiplier_SOLM")]
        [SerializeField] internal FloatC           sizeMultiplier;
        [JsonProperty("x_SOLM")]
        [SerializeField] internal MinMaxCurveC     x;
        [JsonProperty("xMultiplier_SOLM")]
        [SerializeField] internal FloatC           xMultiplier;
        [JsonProperty("y_SOLM")]
        [SerializeField] internal MinMaxCurveC     y;
        [JsonProperty("yMultiplier_SOLM")]
        [SerializeField] internal FloatC           yMultiplier;
        [JsonProperty("z_SOLM")]
        [SerializeField] internal MinMaxCurveC     z;
        [JsonProperty("zMultiplier_SOLM")]
        [SerializeField] internal FloatC           zMultiplier;
        [JsonProperty("separateAxes_SOLM")]
        [SerializeField] internal BoolC            separateAxes;

        /// <summary>
        /// Defaults are constant curves of 1, multipliers of 1 and separate axes off. These values
        /// reach the particle system only for fields whose Enabled is true.
        /// </summary>
        internal SizeOverLifetimeModification()
        {
            enabled = new BoolC(false, false);
            size = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(1f));
            sizeMultiplier = new FloatC(false, 1f);
            x = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(1f));
            xMultiplier = new FloatC(false, 1f);
            y = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(1f));
            yMultiplier = new FloatC(false, 1f);
            z = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(1f));
            zMultiplier = new FloatC(false, 1f);
            separateAxes = new BoolC(false, false);
        }

        /// <summary>
        /// Builds new wrappers from other's fields through their copy constructors instead of
        /// assigning them. Other must not be null.
        /// </summary>
        internal SizeOverLifetimeModification(SizeOverLifetimeModification other)
        {
            enabled = new BoolC(other.enabled);
            size = new MinMaxCurveC(other.size);
            sizeMultiplier = new FloatC(other.sizeMultiplier);
            x = new MinMaxCurveC(other.x);
            xMultiplier = new FloatC(other.xMultiplier);
            y = new MinMaxCurveC(other.y);
            yMultiplier = new FloatC(other.yMultiplier);
            z = new MinMaxCurveC(other.z);
            zMultiplier = new FloatC(other.zMultiplier);
            separateAxes = new BoolC(other.separateAxes);
        }

        /// <summary>
        /// Json.NET binds each parameter by the key in its own JsonProperty, so these keys must
        /// stay identical to the field keys. The wrappers it passes are stored without copying.
        /// </summary>
        [JsonConstructor]
        internal SizeOverLifetimeModification(
            [JsonProperty("enabled_SOLM")] BoolC enabled,
            [JsonProperty("size_SOLM")] MinMaxCurveC size,
            [JsonProperty("sizeMultiplier_SOLM")] FloatC sizeMultiplier,
            [JsonProperty("x_SOLM")] MinMaxCurveC x,
            [JsonProperty("xMultiplier_SOLM")] FloatC xMultiplier,
            [JsonProperty("y_SOLM")] MinMaxCurveC y,
            [JsonProperty("yMultiplier_SOLM")] FloatC yMultiplier,
            [JsonProperty("z_SOLM")] MinMaxCurveC z,
            [JsonProperty("zMultiplier_SOLM")] FloatC zMultiplier,
            [JsonProperty("separateAxes_SOLM")] BoolC separateAxes)
        {
            this.enabled = enabled;
            this.size = size;
            this.sizeMultiplier = sizeMultiplier;
            this.x = x;
            this.xMultiplier = xMultiplier;
            this.y = y;
            this.yMultiplier = yMultiplier;
            this.z = z;
            this.zMultiplier = zMultiplier;
            this.separateAxes = separateAxes;
        }

        /// <summary>
        /// Returns true once every enabled override has been written. The Value of a field whose
        /// Enabled is false is never read.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem)
        {
            try
            {
                var module = particleSystem.sizeOverLifetime;

                if (enabled.Enabled)
                {
                    module.enabled = enabled.Value;
                }

                if (size.Enabled)
                {
                    module.size = size.Value;
                }

                if (sizeMultiplier.Enabled)
                {
                    module.sizeMultiplier = sizeMultiplier.Value;
                }

                if (x.Enabled)
                {
                    module.x = x.Value;
                }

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

                // Written after all axis curves and multipliers, which are stored on the module
                // regardless of this flag.
                if (separateAxes.Enabled)
                {
                    module.separateAxes = separateAxes.Value;
                }

                return true;
            }
            catch (System.Exception ex)
            {
                // The exception is logged and swallowed. Overrides written before it stay on the
                // system, and the caller only sees false.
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
