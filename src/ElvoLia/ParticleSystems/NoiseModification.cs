/*
 * Holds an optional override for every setting of a particle system's noise module and copies the
 * chosen ones onto a live system. Each setting is a wrapper pairing an Enabled flag with a value;
 * only wrappers whose flag is set are written, so untouched settings keep whatever the system
 * already has. Instances come from JSON through the annotated constructor, from the parameterless
 * constructor with everything switched off, or from the copy constructor. Apply walks the settings
 * in a fixed order on a single module handle and reports through its return value whether every
 * enabled write succeeded.
 */
using Newtonsoft.Json;
using static UnityEngine.ParticleSystem;
using UnityEngine.Serialization;
using UnityEngine;

namespace ElvoLia.ParticleSystems
{
    [System.Serializable]
    internal class NoiseModification 
    {
        /// <summary>
        /// Each JSON key ends in _NM, and the same key is repeated on the constructor parameter so
        /// both paths bind the same value.
        /// </summary>
        [JsonProperty("enabled_NM")]
        [SerializeField]
        internal BoolC enabled;

        /// <summary>
        /// When applied as true, the per-axis strength and remap curves below are used instead of
        /// the single strength and remap curves.
        /// </summary>
        [JsonProperty("separateAxes_NM")]
        [SerializeField]
        internal BoolC separateAxes;

        /// <summary>
        /// The single strength curve and its multiplier are written as two separate wrappers, so a
        /// JSON entry can override just the multiplier and leave the curve the system already has.
        /// </summary>
        [JsonProperty("strength_NM")]
        [SerializeField]
        internal MinMaxCurveC strength;

        [JsonProperty("strengthMultiplier_NM")]
        [SerializeField]
        internal FloatC strengthMultiplier;

        /// <summary>
        /// The X, Y and Z strength pairs only matter on the system when separate axes is on, but
        /// they are written whenever their own flags are set regardless of separateAxes.
        /// </summary>
        [JsonProperty("strengthX_NM")]
        [SerializeField]
        internal MinMaxCurveC strengthX;

        [JsonProperty("strengthXMultiplier_NM")]
        [SerializeField]
        internal FloatC strengthXMultiplier;

        [JsonProperty("strengthY_NM")]
        [SerializeField]
        internal MinMaxCurveC strengthY;

        [JsonProperty("strengthYMultiplier_NM")]
        [SerializeField]
        internal FloatC strengthYMultiplier;

        [JsonProperty("strengthZ_NM")]
        [SerializeField]
        internal MinMaxCurveC strengthZ;

        [JsonProperty("strengthZMultiplier_NM")]
        [SerializeField]
        internal FloatC strengthZMultiplier;

        /// <summary>
        /// Frequency, damping and the three octave settings shape the noise pattern itself rather
        /// than how strongly it acts.
        /// </summary>
        [JsonProperty("frequency_NM")]
        [SerializeField]
        internal FloatC frequency;

        [JsonProperty("damping_NM")]
        [SerializeField]
        internal BoolC damping;

        /// <summary>
        /// Uses its own wrapper type rather than the C suffix used by the others; like them it
        /// exposes Enabled and Value.
        /// </summary>
        [JsonProperty("octaveCount_NM")]
        [SerializeField]
        internal IntOverride octaveCount;

        /// <summary>
        /// With octaves, each extra layer has its strength scaled by this value and its frequency
        /// by octaveScale; for example three octaves with 0.5 and 2 give layers at strengths 1, 0.5
        /// and 0.25 and frequencies f, 2f and 4f.
        /// </summary>
        [JsonProperty("octaveMultiplier_NM")]
        [SerializeField]
        internal FloatC octaveMultiplier;

        [JsonProperty("octaveScale_NM")]
        [SerializeField]
        internal FloatC octaveScale;

        [JsonProperty("quality_NM")]
        [SerializeField]
        internal ParticleSystemNoiseQualityC quality;

        /// <summary>
        /// The scroll speed curve and multiplier move the noise field over time; the default of 0
        /// leaves it still.
        /// </summary>
        [JsonProperty("scrollSpeed_NM")]
        [SerializeField]
        internal MinMaxCurveC scrollSpeed;

        [JsonProperty("scrollSpeedMultiplier_NM")]
        [SerializeField]
        internal FloatC scrollSpeedMultiplier;

        /// <summary>
        /// Switches the remap curves on or off on the system; the remap curves and multipliers
        /// below are written independently of this flag.
        /// </summary>
        [JsonProperty("remapEnabled_NM")]
        [SerializeField]
        internal BoolC remapEnabled;

        [JsonProperty("remap_NM")]
        [SerializeField]
        internal MinMaxCurveC remap;

        [JsonProperty("remapMultiplier_NM")]
        [SerializeField]
        internal FloatC remapMultiplier;

        /// <summary>
        /// Per-axis remap pairs, used on the system together with separate axes just as the
        /// per-axis strength pairs are.
        /// </summary>
        [JsonProperty("remapX_NM")]
        [SerializeField]
        internal MinMaxCurveC remapX;

        [JsonProperty("remapXMultiplier_NM")]
        [SerializeField]
        internal FloatC remapXMultiplier;

        [JsonProperty("remapY_NM")]
        [SerializeField]
        internal MinMaxCurveC remapY;

        [JsonProperty("remapYMultiplier_NM")]
        [SerializeField]
        internal FloatC remapYMultiplier;

        [JsonProperty("remapZ_NM")]
        [SerializeField]
        internal MinMaxCurveC remapZ;

        [JsonProperty("remapZMultiplier_NM")]
        [SerializeField]
        internal FloatC remapZMultiplier;

        /// <summary>
        /// These three curves set how much the noise affects particle position, rotation and size;
        /// their defaults of 0 have no effect even if enabled.
        /// </summary>
        [JsonProperty("positionAmount_NM")]
        [SerializeField]
        internal MinMaxCurveC positionAmount;

        [JsonProperty("rotationAmount_NM")]
        [SerializeField]
        internal MinMaxCurveC rotationAmount;

        [JsonProperty("sizeAmount_NM")]
        [SerializeField]
        internal MinMaxCurveC sizeAmount;

        /// <summary>
        /// Every wrapper starts disabled, so Apply on a fresh instance writes nothing; the stored
        /// values only matter if a flag is later switched on.
        /// </summary>
        internal NoiseModification()
        {
            enabled = new BoolC(false, false);
            separateAxes = new BoolC(false, false);
            strength = new MinMaxCurveC(false, new MinMaxCurve(1.0f));
            strengthMultiplier = new FloatC(false, 1.0f);
            strengthX = new MinMaxCurveC(false, new MinMaxCurve(1.0f));
            strengthXMultiplier = new FloatC(false, 1.0f);
            strengthY = new MinMaxCurveC(false, new MinMaxCurve(1.0f));
            strengthYMultiplier = new FloatC(false, 1.0f);
            strengthZ = new MinMaxCurveC(false, new MinMaxCurve(1.0f));
            strengthZMultiplier = new FloatC(false, 1.0f);
            frequency = new FloatC(false, 0.5f);
            damping = new BoolC(false, false);
            octaveCount = new IntOverride(false, 1);
            octaveMultiplier = new FloatC(false, 0.5f);
            octaveScale = new FloatC(false, 2.0f);
            quality = new ParticleSystemNoiseQualityC(false, ParticleSystemNoiseQuality.High);
            scrollSpeed = new MinMaxCurveC(false, new MinMaxCurve(0.0f));
            scrollSpeedMultiplier = new FloatC(false, 1.0f);
            remapEnabled = new BoolC(false, false);
            remap = new MinMaxCurveC(false, new MinMaxCurve(1.0f));
            remapMultiplier = new FloatC(false, 1.0f);
            remapX = new MinMaxCurveC(false, new MinMaxCurve(1.0f));
            remapXMultiplier = new FloatC(false, 1.0f);
            remapY = new MinMaxCurveC(false, new MinMaxCurve(1.0f));
            remapYMultiplier = new FloatC(false, 1.0f);
            remapZ = new MinMaxCurveC(false, new MinMaxCurve(1.0f));
            remapZMultiplier = new FloatC(false, 1.0f);
            positionAmount = new MinMaxCurveC(false, new MinMaxCurve(0.0f));
            rotationAmount = new MinMaxCurveC(false, new MinMaxCurve(0.0f));
            sizeAmount = new MinMaxCurveC(false, new MinMaxCurve(0.0f));
        }

        /// <summary>
        /// Copies all thirty settings by building a new wrapper from each of other's fields, so the
        /// clone does not share wrapper objects with the source; other must not be null.
        /// </summary>
        internal NoiseModification(NoiseModification other)
        {
            enabled = new BoolC(other.enabled);
            separateAxes = new BoolC(other.separateAxes);
            strength = new MinMaxCurveC(other.strength);
            strengthMultiplier = new FloatC(other.strengthMultiplier);
            strengthX = new MinMaxCurveC(other.strengthX);
            strengthXMultiplier = new FloatC(other.strengthXMultiplier);
            strengthY = new MinMaxCurveC(other.strengthY);
            strengthYMultiplier = new FloatC(other.strengthYMultiplier);
            strengthZ = new MinMaxCurveC(other.strengthZ);
            strengthZMultiplier = new FloatC(other.strengthZMultiplier);
            frequency = new FloatC(other.frequency);
            damping = new BoolC(other.damping);
            octaveCount = new IntOverride(other.octaveCount);
            octaveMultiplier = new FloatC(other.octaveMultiplier);
            octaveScale = new FloatC(other.octaveScale);
            quality = new ParticleSystemNoiseQualityC(other.quality);
            scrollSpeed = new MinMaxCurveC(other.scrollSpeed);
            scrollSpeedMultiplier = new FloatC(other.scrollSpeedMultiplier);
            remapEnabled = new BoolC(other.remapEnabled);
            remap = new MinMaxCurveC(other.remap);
            remapMultiplier = new FloatC(other.remapMultiplier);
            remapX = new MinMaxCurveC(other.remapX);
            remapXMultiplier = new FloatC(other.remapXMultiplier);
            remapY = new MinMaxCurveC(other.remapY);
            remapYMultiplier = new FloatC(other.remapYMultiplier);
            remapZ = new MinMaxCurveC(other.remapZ);
            remapZMultiplier = new FloatC(other.remapZMultiplier);
            positionAmount = new MinMaxCurveC(other.positionAmount);
            rotationAmount = new MinMaxCurveC(other.rotationAmount);
            sizeAmount = new MinMaxCurveC(other.sizeAmount);
        }

        /// <summary>
        /// Newtonsoft uses this constructor when reading JSON and passes each value by its _NM key;
        /// the wrappers are stored as given, not copied, and the parameter list must stay in step
        /// with the field keys.
        /// </summary>
        [JsonConstructor]
        internal NoiseModification(
            [JsonProperty("enabled_NM")] BoolC enabled,
            [JsonProperty("separateAxes_NM")] BoolC separateAxes, 
            [JsonProperty("strength_NM")] MinMaxCurveC strength, 
            [JsonProperty("strengthMultiplier_NM")] FloatC strengthMultiplier, 
            [JsonProperty("strengthX_NM")] MinMaxCurveC strengthX, 
            [JsonProperty("strengthXMultiplier_NM")] FloatC strengthXMultiplier, 
            [JsonProperty("strengthY_NM")] MinMaxCurveC strengthY, 
            [JsonProperty("strengthYMultiplier_NM")] FloatC strengthYMultiplier, 
            [JsonProperty("strengthZ_NM")] MinMaxCurveC strengthZ, 
            [JsonProperty("strengthZMultiplier_NM")] FloatC strengthZMultiplier, 
            [JsonProperty("frequency_NM")] FloatC frequency, 
            [JsonProperty("damping_NM")] BoolC damping, 
            [JsonProperty("octaveCount_NM")] IntOverride octaveCount, 
            [JsonProperty("octaveMultiplier_NM")] FloatC octaveMultiplier, 
            [JsonProperty("octaveScale_NM")] FloatC octaveScale,
            [JsonProperty("quality_NM")] ParticleSystemNoiseQualityC quality, 
            [JsonProperty("scrollSpeed_NM")] MinMaxCurveC scrollSpeed, 
            [JsonProperty("scrollSpeedMultiplier_NM")] FloatC scrollSpeedMultiplier, 
            [JsonProperty("remapEnabled_NM")] BoolC remapEnabled, 
            [JsonProperty("remap_NM")] MinMaxCurveC remap, 
            [JsonProperty("remapMultiplier_NM")] FloatC remapMultiplier, 
            [JsonProperty("remapX_NM")] MinMaxCurveC remapX, 
            [JsonProperty("remapXMultiplier_NM")] FloatC remapXMultiplier, 
            [JsonProperty("remapY_NM")] MinMaxCurveC remapY, 
            [JsonProperty("remapYMultiplier_NM")] FloatC remapYMultiplier, 
            [JsonProperty("remapZ_NM")] MinMaxCurveC remapZ, 
            [JsonProperty("remapZMultiplier_NM")] FloatC remapZMultiplier, 
            [JsonProperty("positionAmount_NM")] MinMaxCurveC positionAmount, 
            [JsonProperty("rotationAmount_NM")] MinMaxCurveC rotationAmount, 
            [JsonProperty("sizeAmount_NM")] MinMaxCurveC sizeAmount)
        {
            this.enabled = enabled;
            this.separateAxes = separateAxes;
            this.strength = strength;
            this.strengthMultiplier = strengthMultiplier;
            this.strengthX = strengthX;
            this.strengthXMultiplier = strengthXMultiplier;
            this.strengthY = strengthY;
            this.strengthYMultiplier = strengthYMultiplier;
            this.strengthZ = strengthZ;
            this.strengthZMultiplier = strengthZMultiplier;
            this.frequency = frequency;
            this.damping = damping;
            this.octaveCount = octaveCount;
            this.octaveMultiplier = octaveMultiplier;
            this.octaveScale = octaveScale;
            this.quality = quality;
            this.scrollSpeed = scrollSpeed;
            this.scrollSpeedMultiplier = scrollSpeedMultiplier;
            this.remapEnabled = remapEnabled;
            this.remap = remap;
            this.remapMultiplier = remapMultiplier;
            this.remapX = remapX;
            this.remapXMultiplier = remapXMultiplier;
            this.remapY = remapY;
            this.remapYMultiplier = remapYMultiplier;
            this.remapZ = remapZ;
            this.remapZMultiplier = remapZMultiplier;
            this.positionAmount = positionAmount;
            this.rotationAmount = rotationAmount;
            this.sizeAmount = sizeAmount;
        }

        /// <summary>
        /// Returns true when every enabled setting has been written. Any exception is logged and
        /// turns the result into false, but settings written earlier in the sequence remain on the
        /// system, so a failure can leave the module partly updated.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem)
        {
            try
            {
                // The module is a handle onto the particle system, so each property set below
                // takes effect on the system immediately and needs no assignment back.
                NoiseModule module = particleSystem.noise;

                // The module's enabled switch is written first, before any of its settings; each
                // later block follows the same rule of writing only when its own flag is on.
                if (enabled.Enabled)
                {
                    module.enabled = enabled.Value;
                }

                if (separateAxes.Enabled)
                {
                    module.separateAxes = separateAxes.Value;
                }

                // Where a curve and its multiplier are both enabled, the curve is written before
                // the multiplier.
                if (strength.Enabled)
                {
                    module.strength = strength.Value;
                }

                if (strengthMultiplier.Enabled)
                {
                    module.strengthMultiplier = strengthMultiplier.Value;
                }

                // Per-axis strengths are written in X, Y, Z order, each curve followed by its
                // multiplier.
                if (strengthX.Enabled)
                {
                    module.strengthX = strengthX.Value;
                }

                if (strengthXMultiplier.Enabled)
                {
                    module.strengthXMultiplier = strengthXMultiplier.Value;
                }

                if (strengthY.Enabled)
                {
                    module.strengthY = strengthY.Value;
                }

                if (strengthYMultiplier.Enabled)
                {
                    module.strengthYMultiplier = strengthYMultiplier.Value;
                }

                if (strengthZ.Enabled)
                {
                    module.strengthZ = strengthZ.Value;
                }

                if (strengthZMultiplier.Enabled)
                {
                    module.strengthZMultiplier = strengthZMultiplier.Value;
                }

                if (frequency.Enabled)
                {
                    module.frequency = frequency.Value;
                }

                if (damping.Enabled)
                {
                    module.damping = damping.Value;
                }

                // The octave count is written before the octave multiplier and scale that act on
                // the extra layers.
                if (octaveCount.Enabled)
                {
                    module.octaveCount = octaveCount.Value;
                }

                if (octaveMultiplier.Enabled)
                {
                    module.octaveMultiplier = octaveMultiplier.Value;
                }

                if (octaveScale.Enabled)
                {
                    module.octaveScale = octaveScale.Value;
                }

                if (quality.Enabled)
                {
                    module.quality = quality.Value;
                }

                if (scrollSpeed.Enabled)
                {
                    module.scrollSpeed = scrollSpeed.Value;
                }

                if (scrollSpeedMultiplier.Enabled)
                {
                    module.scrollSpeedMultiplier = scrollSpeedMultiplier.Value;
                }

                // The remap switch is written before the remap curves, but each is gated only by
                // its own flag, so curves can be set while remapping stays off.
                if (remapEnabled.Enabled)
                {
                    module.remapEnabled = remapEnabled.Value;
                }

                if (remap.Enabled)
                {
                    module.remap = remap.Value;
                }

                if (remapMultiplier.Enabled)
                {
                    module.remapMultiplier = remapMultiplier.Value;
                }

                if (remapX.Enabled)
                {
                    module.remapX = remapX.Value;
                }

                if (remapXMultiplier.Enabled)
                {
                    module.remapXMultiplier = remapXMultiplier.Value;
                }

                if (remapY.Enabled)
                {
                    module.remapY = remapY.Value;
                }

                if (remapYMultiplier.Enabled)
                {
                    module.remapYMultiplier = remapYMultiplier.Value;
                }

                if (remapZ.Enabled)
                {
                    module.remapZ = remapZ.Value;
                }

                if (remapZMultiplier.Enabled)
                {
                    module.remapZMultiplier = remapZMultiplier.Value;
                }

                // The three amount curves close the sequence; each is independent of the settings
                // above.
                if (positionAmount.Enabled)
                {
                    module.positionAmount = positionAmount.Value;
                }

                if (rotationAmount.Enabled)
                {
                    module.rotationAmount = rotationAmount.Value;
                }

                if (sizeAmount.Enabled)
                {
                    module.sizeAmount = sizeAmount.Value;
                }
                
                // Reached only when no write threw.
                return true;
            }
            catch (System.Exception error)
            {
                // Logs the full exception text, including its stack trace, and reports failure to
                // the caller instead of rethrowing.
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
