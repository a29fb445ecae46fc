/*
 * Holds optional overrides for a Unity particle system's trail module and applies them to a live
 * ParticleSystem. Each trail setting is stored in its own wrapper, which pairs an Enabled gate
 * with a Value. Apply fetches the trails module once and walks the settings in a fixed order. It
 * writes only the values whose gate is set, so every other trail setting keeps what the particle
 * system already had. Instances come from the default constructor, from a deep copy of another
 * instance, or from Newtonsoft.Json reading the _TRM keys. ToString hands the object to
 * ParticleSystemModificationDebugLogger.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace ElvoLia.ParticleSystems
{
    [Serializable]
    internal class TrailsModification
    {
        [JsonProperty("enabled_TRM")]
        [SerializeField] internal BoolC enabled;
        /// <summary>
        /// Chooses between Unity's per-particle trails and ribbons that connect particles. Some
        /// later settings matter only in one mode, such as ratio for per-particle trails and
        /// ribbonCount for ribbons.
        /// </summary>
        [JsonProperty("mode_TRM")]
        [SerializeField] internal ParticleSystemTrailModeC mode;
        /// <summary>
        /// The share of particles that receive a trail, in Unity's 0 to 1 range; the default of 1f
        /// gives every particle a trail.
        /// </summary>
        [JsonProperty("ratio_TRM")]
        [SerializeField] internal FloatC ratio;
        [JsonProperty("lifetime_TRM")]
        [SerializeField] internal MinMaxCurveC lifetime;
        [JsonProperty("lifetimeMultiplier_TRM")]
        [SerializeField] internal FloatC lifetimeMultiplier;
        /// <summary>
        /// How far a particle must move before its trail adds a new vertex. The value is passed to
        /// Unity unchanged, including the default of 0f.
        /// </summary>
        [JsonProperty("minVertexDistance_TRM")]
        [SerializeField] internal FloatC minVertexDistance;
        [JsonProperty("textureMode_TRM")]
        [SerializeField] internal ParticleSystemTrailTextureModeC textureMode;
        [JsonProperty("textureScale_TRM")]
        [SerializeField] internal Vector2C textureScale;
        [JsonProperty("worldSpace_TRM")]
        [SerializeField] internal BoolC worldSpace;
        [JsonProperty("dieWithParticles_TRM")]
        [SerializeField] internal BoolC dieWithParticles;
        [JsonProperty("sizeAffectsWidth_TRM")]
        [SerializeField] internal BoolC sizeAffectsWidth;
        [JsonProperty("sizeAffectsLifetime_TRM")]
        [SerializeField] internal BoolC sizeAffectsLifetime;
        [JsonProperty("inheritParticleColor_TRM")]
        [SerializeField] internal BoolC inheritParticleColor;
        [JsonProperty("colorOverLifetime_TRM")]
        [SerializeField] internal MinMaxGradientC colorOverLifetime;
        [JsonProperty("widthOverTrail_TRM")]
        [SerializeField] internal MinMaxCurveC widthOverTrail;
        [JsonProperty("widthOverTrailMultiplier_TRM")]
        [SerializeField] internal FloatC widthOverTrailMultiplier;
        [JsonProperty("colorOverTrail_TRM")]
        [SerializeField] internal MinMaxGradientC colorOverTrail;
        [JsonProperty("generateLightingData_TRM")]
        [SerializeField] internal BoolC generateLightingData;
        /// <summary>
        /// The number of ribbons that particles are split into in ribbon mode; the default of 1
        /// joins them all into a single ribbon.
        /// </summary>
        [JsonProperty("ribbonCount_TRM")]
        [SerializeField] internal IntValue ribbonCount;
        [JsonProperty("shadowBias_TRM")]
        [SerializeField] internal FloatC shadowBias;
        [JsonProperty("splitSubEmitterRibbons_TRM")]
        [SerializeField] internal BoolC splitSubEmitterRibbons;
        [JsonProperty("attachRibbonsToTransform_TRM")]
        [SerializeField] internal BoolC attachRibbonsToTransform;
        /// <summary>
        /// Every field receives a wrapper, so a default instance never gives Apply a null setting.
        /// The values match ordinary trail settings: Ribbon mode, Stretch texturing, white colors,
        /// and unit lifetime and width.
        /// </summary>
        internal TrailsModification()
        {
            enabled = new BoolC(false, false);
            mode = new ParticleSystemTrailModeC(false, ParticleSystemTrailMode.Ribbon);
            ratio = new FloatC(false, 1f);
            lifetime = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(1f));
            lifetimeMultiplier = new FloatC(false, 1f);
            minVertexDistance = new FloatC(false, 0f);
            textureMode = new ParticleSystemTrailTextureModeC(false, ParticleSystemTrailTextureMode.Stretch);
            textureScale = new Vector2C(false, new Vector2(1f, 1f));
            worldSpace = new BoolC(false, false);
            dieWithParticles = new BoolC(false, false);
            sizeAffectsWidth = new BoolC(false, false);
            sizeAffectsLifetime = new BoolC(false, false);
            inheritParticleColor = new BoolC(false, false);
            colorOverLifetime = new MinMaxGradientC(false, new ParticleSystem.MinMaxGradient(Color.white));
            widthOverTrail = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(1f));
            widthOverTrailMultiplier = new FloatC(false, 1f);
            colorOverTrail = new MinMaxGradientC(false, new ParticleSystem.MinMaxGradient(Color.white));
            generateLightingData = new BoolC(false, false);
            ribbonCount = new IntValue(false, 1);
            shadowBias = new FloatC(false, 0f);
            splitSubEmitterRibbons = new BoolC(false, false);
            attachRibbonsToTransform = new BoolC(false, false);
        }
        /// <summary>
        /// Deep copy through each wrapper's copy constructor, so the two instances can be edited
        /// independently. No field is null-checked, so other and all of its fields must be set.
        /// </summary>
        internal TrailsModification(TrailsModification other)
        {
            enabled = new BoolC(other.enabled);
            mode = new ParticleSystemTrailModeC(other.mode);
            ratio = new FloatC(other.ratio);
            lifetime = new MinMaxCurveC(other.lifetime);
            lifetimeMultiplier = new FloatC(other.lifetimeMultiplier);
            minVertexDistance = new FloatC(other.minVertexDistance);
            textureMode = new ParticleSystemTrailTextureModeC(other.textureMode);
            textureScale = new Vector2C(other.textureScale);
            worldSpace = new BoolC(other.worldSpace);
            dieWithParticles = new BoolC(other.dieWithParticles);
            sizeAffectsWidth = new BoolC(other.sizeAffectsWidth);
            sizeAffectsLifetime = new BoolC(other.sizeAffectsLifetime);
            inheritParticleColor = new BoolC(other.inheritParticleColor);
            colorOverLifetime = new MinMaxGradientC(other.colorOverLifetime);
            widthOverTrail = new MinMaxCurveC(other.widthOverTrail);
            widthOverTrailMultiplier = new FloatC(other.widthOverTrailMultiplier);
            colorOverTrail = new MinMaxGradientC(other.colorOverTrail);
            generateLightingData = new BoolC(other.generateLightingData);
            ribbonCount = new IntValue(other.ribbonCount);
            shadowBias = new FloatC(other.shadowBias);
            splitSubEmitterRibbons = new BoolC(other.splitSubEmitterRibbons);
            attachRibbonsToTransform = new BoolC(other.attachRibbonsToTransform);
        }
        /// <summary>
        /// Newtonsoft.Json matches these parameters to the _TRM keys and stores the values as
        /// given. A key missing from the JSON leaves its field null. Apply then throws when it
        /// reaches that field, logs the exception and returns false, after writing the settings
        /// that come before it.
        /// </summary>
        [JsonConstructor]
        internal TrailsModification(
            [JsonProperty("enabled_TRM")] BoolC enabled,
            [JsonProperty("mode_TRM")] ParticleSystemTrailModeC mode,
            [JsonProperty("ratio_TRM")] FloatC ratio,
            [JsonProperty("lifetime_TRM")] MinMaxCurveC lifetime,
            [JsonProperty("lifetimeMultiplier_TRM")] FloatC lifetimeMultiplier,
            [JsonProperty("minVertexDistance_TRM")] FloatC minVertexDistance,
            [JsonProperty("textureMode_TRM")] ParticleSystemTrailTextureModeC textureMode,
            [JsonProperty("textureScale_TRM")] Vector2C textureScale,
            [JsonProperty("worldSpace_TRM")] BoolC worldSpace,
            [JsonProperty("dieWithParticles_TRM")] BoolC dieWithParticles,
            [JsonProperty("sizeAffectsWidth_TRM")] BoolC sizeAffectsWidth,
            [JsonProperty("sizeAffectsLifetime_TRM")] BoolC sizeAffectsLifetime,
            [JsonProperty("inheritParticleColor_TRM")] BoolC inheritParticleColor,
            [JsonProperty("colorOverLifetime_TRM")] MinMaxGradientC colorOverLifetime,
            [JsonProperty("widthOverTrail_TRM")] MinMaxCurveC widthOverTrail,
            [JsonProperty("widthOverTrailMultiplier_TRM")] FloatC widthOverTrailMultiplier,
            [JsonProperty("colorOverTrail_TRM")] MinMaxGradientC colorOverTrail,
            [JsonProperty("generateLightingData_TRM")] BoolC generateLightingData,
            [JsonProperty("ribbonCount_TRM")] IntValue ribbonCount,
            [JsonProperty("shadowBias_TRM")] FloatC shadowBias,
            [JsonProperty("splitSubEmitterRibbons_TRM")] BoolC splitSubEmitterRibbons,
            [JsonProperty("attachRibbonsToTransform_TRM")] BoolC attachRibbonsToTransform)
        {
            this.enabled = enabled;
            this.mode = mode;
            this.ratio = ratio;
            this.lifetime = lifetime;
            this.lifetimeMultiplier = lifetimeMultiplier;
            this.minVertexDistance = minVertexDistance;
            this.textureMode = textureMode;
            this.textureScale = textureScale;
            this.worldSpace = worldSpace;
            this.dieWithParticles = dieWithParticles;
            this.sizeAffectsWidth = sizeAffectsWidth;
            this.sizeAffectsLifetime = sizeAffectsLifetime;
            this.inheritParticleColor = inheritParticleColor;
            this.colorOverLifetime = colorOverLifetime;
            this.widthOverTrail = widthOverTrail;
            this.widthOverTrailMultiplier = widthOverTrailMultiplier;
            this.colorOverTrail = colorOverTrail;
            this.generateLightingData = generateLightingData;
            this.ribbonCount = ribbonCount;
            this.shadowBias = shadowBias;
            this.splitSubEmitterRibbons = splitSubEmitterRibbons;
            this.attachRibbonsToTransform = attachRibbonsToTransform;
        }
        /// <summary>
        /// Returns true once every enabled setting has been written and false if any assignment
        /// threw. The exception is logged rather than rethrown, and settings written before it stay
        /// in place because nothing is undone.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem)
        {
            try
            {
                // The module is fetched once. Unity's module structs write through to the particle
                // system, so each setter below takes effect without storing the struct back.
                ParticleSystem.TrailModule trails = particleSystem.trails;

                // This gate works like all the others: a setting that is not enabled is skipped
                // entirely, and the live value is not reset to the default.
                if (enabled.Enabled)
                {
                    trails.enabled = enabled.Value;
                }

                if (mode.Enabled)
                {
                    trails.mode = mode.Value;
                }

                if (ratio.Enabled)
                {
                    trails.ratio = ratio.Value;
                }

                if (lifetime.Enabled)
                {
                    // The curve is assigned before lifetimeMultiplier. Assigning a MinMaxCurve
                    // also sets its multiplier, so when both are enabled the multiplier written
                    // next is the one that remains. Reversing the two steps would let the curve
                    // overwrite the separately chosen multiplier.
                    trails.lifetime = lifetime.Value;
                }

                if (lifetimeMultiplier.Enabled)
                {
                    trails.lifetimeMultiplier = lifetimeMultiplier.Value;
                }

                if (minVertexDistance.Enabled)
                {
                    trails.minVertexDistance = minVertexDistance.Value;
                }

                if (textureMode.Enabled)
                {
                    // Texture mode and textureScale are written independently. Enabling only one
                    // of them keeps the particle system's existing value for the other.
                    trails.textureMode = textureMode.Value;
                }

                if (textureScale.Enabled)
                {
                    trails.textureScale = textureScale.Value;
                }

                if (worldSpace.Enabled)
                {
                    trails.worldSpace = worldSpace.Value;
                }

                if (dieWithParticles.Enabled)
                {
                    trails.dieWithParticles = dieWithParticles.Value;
                }

                if (sizeAffectsWidth.Enabled)
                {
                    trails.sizeAffectsWidth = sizeAffectsWidth.Value;
                }

                if (sizeAffectsLifetime.Enabled)
                {
                    trails.sizeAffectsLifetime = sizeAffectsLifetime.Value;
                }

                if (inheritParticleColor.Enabled)
                {
                    trails.inheritParticleColor = inheritParticleColor.Value;
                }

                if (colorOverLifetime.Enabled)
                {
                    trails.colorOverLifetime = colorOverLifetime.Value;
                }

                if (widthOverTrail.Enabled)
                {
                    // Uses the same ordering as lifetime. widthOverTrailMultiplier is written
                    // after this curve, so when both are enabled the multiplier keeps the last
                    // word on the width scale.
                    trails.widthOverTrail = widthOverTrail.Value;
                }

                if (widthOverTrailMultiplier.Enabled)
                {
                    trails.widthOverTrailMultiplier = widthOverTrailMultiplier.Value;
                }

                if (colorOverTrail.Enabled)
                {
                    trails.colorOverTrail = colorOverTrail.Value;
                }

                if (generateLightingData.Enabled)
                {
                    trails.generateLightingData = generateLightingData.Value;
                }

                if (ribbonCount.Enabled)
                {
                    // Written even when the mode is per-particle, in which case Unity stores the
                    // value but ribbons are not drawn from it.
                    trails.ribbonCount = ribbonCount.Value;
                }

                if (shadowBias.Enabled)
                {
                    trails.shadowBias = shadowBias.Value;
                }

                if (splitSubEmitterRibbons.Enabled)
                {
                    trails.splitSubEmitterRibbons = splitSubEmitterRibbons.Value;
                }

                if (attachRibbonsToTransform.Enabled)
                {
                    trails.attachRibbonsToTransform = attachRibbonsToTransform.Value;
                }

                // Reached only when no assignment threw. If Unity rejects one value, the settings
                // after it in this sequence are not written.
                return true;
            }
            catch (Exception e)
            {
                // The full exception text, including the stack trace, goes to the note log; the
                // caller sees only the false result.
                TicketProcessing.Logger.LogNote(e.ToString());
                return false;
            }
        }
        /// <summary>
        /// Formatting is left entirely to ParticleSystemModificationDebugLogger, which uses the
        /// same call as the custom data classes.
        /// </summary>
        public override string ToString()
        {
            return ParticleSystemModificationDebugLogger.ToString(this, false, 0);
        }
    }
}
