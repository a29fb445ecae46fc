/*
 * Holds an optional override for each setting of a particle system's rotation-by-speed module and
 * writes the chosen ones onto a live system. Each setting is a wrapper with an Enabled flag and a
 * value, and only wrappers whose flag is set are written, so other settings keep what the system
 * already has. Instances come from JSON through the annotated constructor, from the parameterless
 * constructor with everything switched off, or from the copy constructor. Apply writes the
 * settings in a fixed order on one module handle and returns whether every enabled write
 * succeeded.
 */
using Newtonsoft.Json;
using static UnityEngine.ParticleSystem;
using UnityEngine.Serialization;
using UnityEngine;

namespace ElvoLia.ParticleSystems
{
    [System.Serializable]
    internal class RotationBySpeedModification 
    {
        [JsonProperty("enabled_RBSM")]
        [SerializeField]
        internal BoolC enabled;

        /// <summary>
        /// Each axis has a curve and a separate multiplier wrapper, so JSON can override either one
        /// alone; all keys end in _RBSM and match the constructor parameters.
        /// </summary>
        [JsonProperty("x_RBSM")]
        [SerializeField]
        internal MinMaxCurveC x;

        [JsonProperty("xMultiplier_RBSM")]
        [SerializeField]
        internal FloatC xMultiplier;

        [JsonProperty("y_RBSM")]
        [SerializeField]
        internal MinMaxCurveC y;

        [JsonProperty("yMultiplier_RBSM")]
        [SerializeField]
        internal FloatC yMultiplier;

        [JsonProperty("z_RBSM")]
        [SerializeField]
        internal MinMaxCurveC z;

        [JsonProperty("zMultiplier_RBSM")]
        [SerializeField]
        internal FloatC zMultiplier;

        /// <summary>
        /// When applied as true, the system uses the X, Y and Z curves separately; the curves are
        /// still written whenever their own flags are set.
        /// </summary>
        [JsonProperty("separateAxes_RBSM")]
        [SerializeField]
        internal BoolC separateAxes;

        /// <summary>
        /// The speed range maps particle speed onto the curves' 0 to 1 input; with a range of 0 to
        /// 10, a particle moving at 5 reads the curves at 0.5.
        /// </summary>
        [JsonProperty("range_RBSM")]
        [SerializeField]
        internal Vector2C range;

        /// <summary>
        /// Every wrapper starts disabled, so Apply on a fresh instance writes nothing; the zero
        /// curves and unit multipliers only matter once their flags are switched on.
        /// </summary>
        internal RotationBySpeedModification()
        {
            enabled = new BoolC(false, false);
            x = new MinMaxCurveC(false, new MinMaxCurve(0.0f));
            xMultiplier = new FloatC(false, 1.0f);
            y = new MinMaxCurveC(false, new MinMaxCurve(0.0f));
            yMultiplier = new FloatC(false, 1.0f);
            z = new MinMaxCurveC(false, new MinMaxCurve(0.0f));
            zMultiplier = new FloatC(false, 1.0f);
            separateAxes = new BoolC(false, false);
            // The default range of 0 to 1 maps speed directly onto the curve input.
            range = new Vector2C(false, new Vector2(0.0f, 1.0f));
        }

        /// <summary>
        /// Builds a new wrapper from each of other's fields so the clone does not share wrapper
        /// objects with the source; other must not be null.
        /// </summary>
        internal RotationBySpeedModification(RotationBySpeedModification other)
        {
            enabled = new BoolC(other.enabled);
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
        /// Newtonsoft calls this when reading JSON and passes each value by its _RBSM key; the
        /// wrappers are stored as given, not copied.
        /// </summary>
        [JsonConstructor]
        internal RotationBySpeedModification(
            [JsonProperty("enabled_RBSM")] BoolC enabled,
            [JsonProperty("x_RBSM")] MinMaxCurveC x, 
            [JsonProperty("xMultiplier_RBSM")] FloatC xMultiplier, 
            [JsonProperty("y_RBSM")] MinMaxCurveC y, 
            [JsonProperty("yMultiplier_RBSM")] FloatC yMultiplier, 
            [JsonProperty("z_RBSM")] MinMaxCurveC z, 
            [JsonProperty("zMultiplier_RBSM")] FloatC zMultiplier, 
            [JsonProperty("separateAxes_RBSM")] BoolC separateAxes, 
            [JsonProperty("range_RBSM")] Vector2C range)
        {
            this.enabled = enabled;
            this.x = x;
            this.xMultiplier = xMultiplier;
            this.y = y;
            this.yMultiplier = yMultiplier;
            this.z = z;
            this.zMultiplier = zMultiplier;
            this.separateAxes = separateAxes;
            this.range = range;
        }

        /// <summary>
        /// Returns true once every enabled setting is written; on any exception it logs and returns
        /// false, but settings written before the throw stay on the system.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem)
        {
            try
            {
                // The module is a handle onto the particle system, so each property set below
                // changes the system immediately.
                RotationBySpeedModule module = particleSystem.rotationBySpeed;

                if (enabled.Enabled)
                {
                    module.enabled = enabled.Value;
                }

                // Each axis writes its curve before its multiplier when both are enabled.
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

                if (separateAxes.Enabled)
                {
                    module.separateAxes = separateAxes.Value;
                }
                
                // The range is written last, after the curves it maps speed onto.
                if (range.Enabled)
                {
                    module.range = range.Value;
                }
                
                return true;
            }
            catch (System.Exception error)
            {
                // Logs the full exception text and reports failure instead of rethrowing, leaving
                // the caller to decide what a false result means.
                TicketProcessing.Logger.LogNote(error.ToString());
                return false;
            }
        }

        public override string ToString()
        {
            return ParticleSystemModificationDebugLogger.ToString(this, false, 0);
        }
    }
}
