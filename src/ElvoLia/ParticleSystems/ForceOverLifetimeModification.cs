/*
 * Stores optional overrides for the force-over-lifetime module of a particle system. These are the
 * module's on/off switch, the x, y and z force curves, a multiplier per axis, the simulation space
 * the force is expressed in, and the randomized flag. Apply fetches the module once, then goes
 * through the fields in declaration order and writes each Value only if that field's Enabled is
 * true. Otherwise the type is plain data: the three constructors only fill fields, and ToString
 * hands the instance to a shared debug formatter.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ElvoLia.ParticleSystems
{
    [System.Serializable]
    internal class ForceOverLifetimeModification
    {
        /// <summary>
        /// Its Value switches the module on or off, but only when its own Enabled is true.
        /// Otherwise the module keeps whatever on/off state it already had.
        /// </summary>
        [JsonProperty("enabled_FOLM")]
        [SerializeField] internal BoolC                 enabled;
        [JsonProperty("x_FOLM")]
        [SerializeField] internal MinMaxCurveC          x;
        [JsonProperty("y_FOLM")]
        [SerializeField] internal MinMaxCurveC          y;
        [JsonProperty("z_FOLM")]
        [SerializeField] internal MinMaxCurveC          z;
        [JsonProperty("xMultiplier_FOLM")]
        [SerializeField] internal FloatC                xMultiplier;
        [JsonProperty("yMultiplier_FOLM")]
        [SerializeField] internal FloatC                yMultiplier;
        [JsonProperty("zMultiplier_FOLM")]
        [SerializeField] internal FloatC                zMultiplier;
        [JsonProperty("space_FOLM")]
        [SerializeField] internal ParticleSystemSimulationSpaceC space;
        [JsonProperty("randomized_FOLM")]
        [SerializeField] internal BoolC                 randomized;

        /// <summary>
        /// Defaults are zero-force curves, multipliers of 1, local space and false flags. Whether
        /// any of them reach the particle system depends only on each field's Enabled.
        /// </summary>
        internal ForceOverLifetimeModification()
        {
            enabled = new BoolC(false, false);
            x = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            y = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            z = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(0f));
            xMultiplier = new FloatC(false, 1f);
            yMultiplier = new FloatC(false, 1f);
            zMultiplier = new FloatC(false, 1f);
            space = new ParticleSystemSimulationSpaceC(false, ParticleSystemSimulationSpace.Local);
            randomized = new BoolC(false, false);
        }

        internal ForceOverLifetimeModification(ForceOverLifetimeModification other)
        {
            enabled = new BoolC(other.enabled);
            x = new MinMaxCurveC(other.x);
            y = new MinMaxCurveC(other.y);
            z = new MinMaxCurveC(other.z);
            xMultiplier = new FloatC(other.xMultiplier);
            yMultiplier = new FloatC(other.yMultiplier);
            zMultiplier = new FloatC(other.zMultiplier);
            space = new ParticleSystemSimulationSpaceC(other.space);
            randomized = new BoolC(other.randomized);
        }

        /// <summary>
        /// Json.NET matches each parameter to its suffixed key through the parameter's
        /// JsonProperty, so parameter keys and field keys must stay identical. The passed wrappers
        /// are stored as they are, not copied.
        /// </summary>
        [JsonConstructor]
        internal ForceOverLifetimeModification(
            [JsonProperty("enabled_FOLM")] BoolC enabled,
            [JsonProperty("x_FOLM")] MinMaxCurveC x,
            [JsonProperty("y_FOLM")] MinMaxCurveC y,
            [JsonProperty("z_FOLM")] MinMaxCurveC z,
            [JsonProperty("xMultiplier_FOLM")] FloatC xMultiplier,
            [JsonProperty("yMultiplier_FOLM")] FloatC yMultiplier,
            [JsonProperty("zMultiplier_FOLM")] FloatC zMultiplier,
            [JsonProperty("space_FOLM")] ParticleSystemSimulationSpaceC space,
            [JsonProperty("randomized_FOLM")] BoolC randomized)
        {
            this.enabled = enabled;
            this.x = x;
            this.y = y;
            this.z = z;
            this.xMultiplier = xMultiplier;
            this.yMultiplier = yMultiplier;
            this.zMultiplier = zMultiplier;
            this.space = space;
            this.randomized = randomized;
        }

        internal bool Apply(ParticleSystem particleSystem)
        {
            try
            {
                // Fetched once, and every write below goes through this handle, which forwards to
                // the live particle system even though it is a struct.
                var module = particleSystem.forceOverLifetime;

                if (enabled.Enabled)
                {
                    module.enabled = enabled.Value;
                }

                if (x.Enabled)
                {
                    module.x = x.Value;
                }

                if (y.Enabled)
                {
                    module.y = y.Value;
                }

                if (z.Enabled)
                {
                    module.z = z.Value;
                }

                // A MinMaxCurve carries its own multiplier as well. So when x and xMultiplier are
                // both enabled, this assignment comes after the curve and is the later write for
                // that axis.
                if (xMultiplier.Enabled)
                {
                    module.xMultiplier = xMultiplier.Value;
                }
                    
                if (yMultiplier.Enabled)
                {
                    module.yMultiplier = yMultiplier.Value;
                }
                
                if (zMultiplier.Enabled)
                {
                    module.zMultiplier = zMultiplier.Value;
                }

                // Example: with Enabled true and Value World, forces act along world axes. With
                // Enabled false, the module keeps its current space.
                if (space.Enabled)
                {
                    module.space = space.Value;
                }

                if (randomized.Enabled)
                {
                    module.randomized = randomized.Value;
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
