/*
 * Holds an optional override for each setting of a particle system's external forces module and
 * writes the chosen ones onto a live system. Every setting sits in a wrapper whose Enabled flag
 * says whether to touch it, so the parameterless constructor builds a modification that leaves the
 * system unchanged. Instances are loaded from JSON through the annotated constructor or cloned
 * field by field, and Apply is the one place where values reach the module.
 */
using Newtonsoft.Json;
using static UnityEngine.ParticleSystem;
using UnityEngine.Serialization;
using UnityEngine;

namespace ElvoLia.ParticleSystems
{
    [System.Serializable]
    internal class ExternalForcesModification 
    {
        /// <summary>
        /// Each field's JSON key ends in _EFM, and the matching constructor parameter carries the
        /// same key so Newtonsoft can hand the value to the constructor.
        /// </summary>
        [JsonProperty("enabled_EFM")]
        [SerializeField]
        internal BoolC enabled;

        [JsonProperty("multiplier_EFM")]
        [SerializeField]
        internal FloatC multiplier;

        [JsonProperty("multiplierCurve_EFM")]
        [SerializeField]
        internal MinMaxCurveC multiplierCurve;

        [JsonProperty("influenceFilter_EFM")]
        [SerializeField]
        internal ParticleSystemGameObjectFilterC influenceFilter;

        [JsonProperty("influenceMask_EFM")]
        [SerializeField]
        internal LayerMaskC influenceMask;

        /// <summary>
        /// Every wrapper starts with Enabled false, so Apply on a fresh instance writes nothing;
        /// stored values such as the multiplier of 1 only take effect once their flag is switched
        /// on.
        /// </summary>
        internal ExternalForcesModification()
        {
            enabled = new BoolC(false, false);
            multiplier = new FloatC(false, 1.0f);
            multiplierCurve = new MinMaxCurveC(false, new MinMaxCurve(1.0f));
            influenceFilter = new ParticleSystemGameObjectFilterC(false, ParticleSystemGameObjectFilter.LayerMask);
            influenceMask = new LayerMaskC(false, default(LayerMask));
        }

        /// <summary>
        /// Builds a new wrapper from each of other's fields instead of sharing the same wrapper
        /// objects; other must not be null.
        /// </summary>
        internal ExternalForcesModification(ExternalForcesModification other)
        {
            enabled = new BoolC(other.enabled);
            multiplier = new FloatC(other.multiplier);
            multiplierCurve = new MinMaxCurveC(other.multiplierCurve);
            influenceFilter = new ParticleSystemGameObjectFilterC(other.influenceFilter);
            influenceMask = new LayerMaskC(other.influenceMask);
        }

        /// <summary>
        /// Newtonsoft calls this when reading JSON, matching each parameter to its key; the
        /// wrappers are stored as given, not copied.
        /// </summary>
        [JsonConstructor]
        internal ExternalForcesModification(
            [JsonProperty("enabled_EFM")] BoolC enabled,
            [JsonProperty("multiplier_EFM")] FloatC multiplier, 
            [JsonProperty("multiplierCurve_EFM")] MinMaxCurveC multiplierCurve, 
            [JsonProperty("influenceFilter_EFM")] ParticleSystemGameObjectFilterC influenceFilter, 
            [JsonProperty("influenceMask_EFM")] LayerMaskC influenceMask)
        {
            this.enabled = enabled;
            this.multiplier = multiplier;
            this.multiplierCurve = multiplierCurve;
            this.influenceFilter = influenceFilter;
            this.influenceMask = influenceMask;
        }
        /// <summary>
        /// Returns true once every enabled setting is written; if any write throws, the exception
        /// is logged and false is returned, but settings written before the throw stay on the
        /// system.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem)
        {
            try
            {
                // The module is a handle onto the particle system, so setting its properties
                // writes straight through and nothing needs to be assigned back.
                ExternalForcesModule module = particleSystem.externalForces;

                if (enabled.Enabled)
                {
                    module.enabled = enabled.Value;
                }

                if (multiplier.Enabled)
                {
                    module.multiplier = multiplier.Value;
                }

                if (multiplierCurve.Enabled)
                {
                    module.multiplierCurve = multiplierCurve.Value;
                }

                if (influenceFilter.Enabled)
                {
                    module.influenceFilter = influenceFilter.Value;
                }

                if (influenceMask.Enabled)
                {
                    module.influenceMask = influenceMask.Value;
                }
                
                return true;
            }
            catch (System.Exception error)
            {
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
