/*
 * Describes optional overrides for the size-by-speed module. These are the on/off switch, a
 * uniform size curve with multiplier, per-axis x, y and z curves with multipliers, whether axes
 * are separate, and the speed range the curves span. Apply looks the module up once, then writes
 * each field whose Enabled is true in declaration order, from enabled through range, leaving the
 * rest of the module unchanged. A caught exception is logged and yields false, and any earlier
 * writes are already in effect on the system.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Unity's serializer, via Serializable and SerializeField, and Json.NET, via JsonProperty,
    /// both persist the same eleven fields. The JSON keys are the suffixed names, not the field
    /// names, so renaming a field keeps saved JSON readable while changing a key does not.
    /// </summary>
    [System.Serializable]
    internal class SizeBySpeedModification
    {
        [JsonProperty("enabled_SBSM")]
        [SerializeField] internal BoolC            enabled;
        [JsonProperty("size_SBSM")]
        [SerializeField] internal MinMaxCurveC     size;
        [JsonProperty("sizeMultiplier_SBSM")]
        [SerializeField] internal FloatC           sizeMultiplier;
        [JsonProperty("x_SBSM")]
        [SerializeField] internal MinMaxCurveC     x;
        [JsonProperty("xMultiplier_SBSM")]
        [SerializeField] internal FloatC           xMultiplier;
        [JsonProperty("y_SBSM")]
        [SerializeField] internal MinMaxCurveC     y;
        [JsonProperty("yMultiplier_SBSM")]
        [SerializeField] internal FloatC           yMultiplier;
        [JsonProperty("z_SBSM")]
        [SerializeField] internal MinMaxCurveC     z;
        [JsonProperty("zMultiplier_SBSM")]
        [SerializeField] internal FloatC           zMultiplier;
        [JsonProperty("separateAxes_SBSM")]
        [SerializeField] internal BoolC            separateAxes;
        [JsonProperty("range_SBSM")]
        [SerializeField] internal Vector2C         range;

        /// <summary>
        /// Defaults are constant curves of 1, multipliers of 1, separate axes off and a range of
        /// (0, 1).
        /// </summary>
        internal SizeBySpeedModification()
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
            range = new Vector2C(false, new Vector2(0f, 1f));               
        }

        /// <summary>
        /// Builds new wrappers from each of other's fields through their copy constructors. A null
        /// other throws on the first line.
        /// </summary>
        internal SizeBySpeedModification(SizeBySpeedModification other)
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
            range = new Vector2C(other.range);
        }

        /// <summary>
        /// Parameters map to keys through their own JsonProperty attributes, which must match the
        /// field keys above. A new field needs a key, a parameter and an assignment here to
        /// round-trip.
        /// </summary>
        [JsonConstructor]
        internal SizeBySpeedModification(
            [JsonProperty("enabled_SBSM")] BoolC enabled,
            [JsonProperty("size_SBSM")] MinMaxCurveC size,
            [JsonProperty("sizeMultiplier_SBSM")] FloatC sizeMultiplier,
            [JsonProperty("x_SBSM")] MinMaxCurveC x,
            [JsonProperty("xMultiplier_SBSM")] FloatC xMultiplier,
            [JsonProperty("y_SBSM")] MinMaxCurveC y,
            [JsonProperty("yMultiplier_SBSM")] FloatC yMultiplier,
            [JsonProperty("z_SBSM")] MinMaxCurveC z,
            [JsonProperty("zMultiplier_SBSM")] FloatC zMultiplier,
            [JsonProperty("separateAxes_SBSM")] BoolC separateAxes,
            [JsonProperty("range_SBSM")] Vector2C range)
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
            this.range = range;
        }

        internal bool Apply(ParticleSystem particleSystem)
        {
            try
            {
                var module = particleSystem.sizeBySpeed;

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

                // Set after every size and axis value, and the axis curves are stored on the
                // module whatever this flag ends up as.
                if (separateAxes.Enabled)
                {
                    module.separateAxes = separateAxes.Value;
                }

                // Example: a Value of (2, 8) maps the start of each curve to a particle speed of 2
                // and its end to 8.
                if (range.Enabled)
                {   
                    module.range = range.Value;
                }

                return true;
            }
            catch (System.Exception ex)
            {
                // Any failure above ends here: the exception is logged, false is returned, and
                // overrides already written stay on the system.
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
