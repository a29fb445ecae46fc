/*
 * Describes optional changes to a Unity particle system's Lights module and applies them to a live
 * system. Every setting is held in a wrapper that pairs an Enabled flag with a Value. Apply writes
 * a setting only when its flag is set, so settings left untouched keep whatever the particle
 * system already had. Instances come from Newtonsoft JSON through the JsonConstructor, from the
 * parameterless constructor, or as copies of another instance. Apply takes the target system and a
 * NimbleRegistry, which it uses only to look up the light named by lightRefPath, and reports the
 * outcome as a bool instead of throwing.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using ElvoLia.Tickets;
using App.Config;
using App.Factories;
using TicketProcessing;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.ParticleSystems
{
    /// <summary>
    /// Each JSON key ends in _LM and appears twice: once on its field and once on the matching
    /// JsonConstructor parameter.
    /// </summary>
    [Serializable]
    internal class LightsModification
    {
        [JsonProperty("enabled_LM")] [SerializeField]
        internal BoolC enabled;

        [JsonProperty("ratio_LM")] [SerializeField]
        internal FloatC ratio;

        [JsonProperty("useRandomDistribution_LM")] [SerializeField]
        internal BoolC useRandomDistribution;

        [JsonProperty("lightRefPath_LM")] [SerializeField]
        internal StringC lightRefPath;

        [JsonProperty("useParticleColor_LM")] [SerializeField]
        internal BoolC useParticleColor;

        [JsonProperty("sizeAffectsRange_LM")] [SerializeField]
        internal BoolC sizeAffectsRange;

        [JsonProperty("alphaAffectsIntensity_LM")] [SerializeField]
        internal BoolC alphaAffectsIntensity;

        [JsonProperty("range_LM")] [SerializeField]
        internal MinMaxCurveC range;

        [JsonProperty("rangeMultiplier_LM")] [SerializeField]
        internal FloatC rangeMultiplier;

        [JsonProperty("intensity_LM")] [SerializeField]
        internal MinMaxCurveC intensity;

        [JsonProperty("intensityMultiplier_LM")] [SerializeField]
        internal FloatC intensityMultiplier;

        [JsonProperty("maxLights_LM")] [SerializeField]
        internal IntValue maxLights;

        /// <summary>
        /// Every wrapper starts with its flag off, so applying a default instance changes nothing.
        /// The values here (ratio 1, range and intensity at a constant 1, one max light, no light
        /// path) only matter once a flag is turned on.
        /// </summary>
        internal LightsModification()
        {
            enabled = new BoolC(false, false);
            ratio = new FloatC(false, 1f);
            useRandomDistribution = new BoolC(false, false);
            lightRefPath = new StringC(false, null);
            useParticleColor = new BoolC(false, false);
            sizeAffectsRange = new BoolC(false, false);
            alphaAffectsIntensity = new BoolC(false, false);
            range = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(1f));
            rangeMultiplier = new FloatC(false, 1f);
            intensity = new MinMaxCurveC(false, new ParticleSystem.MinMaxCurve(1f));
            intensityMultiplier = new FloatC(false, 1f);
            maxLights = new IntValue(false, 1);
        }

        /// <summary>
        /// Builds a new wrapper object for each field from the matching field of other, so this
        /// instance never shares wrapper objects with other. Neither other nor its fields are
        /// null-checked.
        /// </summary>
        internal LightsModification(LightsModification other)
        {
            enabled = new BoolC(other.enabled);
            ratio = new FloatC(other.ratio);
            useRandomDistribution = new BoolC(other.useRandomDistribution);
            lightRefPath = new StringC(other.lightRefPath);
            useParticleColor = new BoolC(other.useParticleColor);
            sizeAffectsRange = new BoolC(other.sizeAffectsRange);
            alphaAffectsIntensity = new BoolC(other.alphaAffectsIntensity);
            range = new MinMaxCurveC(other.range);
            rangeMultiplier = new FloatC(other.rangeMultiplier);
            intensity = new MinMaxCurveC(other.intensity);
            intensityMultiplier = new FloatC(other.intensityMultiplier);
            maxLights = new IntValue(other.maxLights);
        }

        /// <summary>
        /// Newtonsoft matches these parameters by their JsonProperty keys and assigns them as
        /// given, with no defaults. A key missing from the JSON leaves its field null. Apply then
        /// throws when it reaches that field, after the settings checked before it have already
        /// been written, and returns false.
        /// </summary>
        [JsonConstructor]
        internal LightsModification(
            [JsonProperty("enabled_LM")] BoolC enabled,
            [JsonProperty("ratio_LM")] FloatC ratio,
            [JsonProperty("useRandomDistribution_LM")] BoolC useRandomDistribution,
            [JsonProperty("lightRefPath_LM")] StringC lightRefPath,
            [JsonProperty("useParticleColor_LM")] BoolC useParticleColor,
            [JsonProperty("sizeAffectsRange_LM")] BoolC sizeAffectsRange,
            [JsonProperty("alphaAffectsIntensity_LM")] BoolC alphaAffectsIntensity,
            [JsonProperty("range_LM")] MinMaxCurveC range,
            [JsonProperty("rangeMultiplier_LM")] FloatC rangeMultiplier,
            [JsonProperty("intensity_LM")] MinMaxCurveC intensity,
            [JsonProperty("intensityMultiplier_LM")] FloatC intensityMultiplier,
            [JsonProperty("maxLights_LM")] IntValue maxLights)
        {
            this.enabled = enabled;
            this.ratio = ratio;
            this.useRandomDistribution = useRandomDistribution;
            this.lightRefPath = lightRefPath;
            this.useParticleColor = useParticleColor;
            this.sizeAffectsRange = sizeAffectsRange;
            this.alphaAffectsIntensity = alphaAffectsIntensity;
            this.range = range;
            this.rangeMultiplier = rangeMultiplier;
            this.intensity = intensity;
            this.intensityMultiplier = intensityMultiplier;
            this.maxLights = maxLights;
        }

        /// <summary>
        /// Writes each enabled setting onto the Lights module, then optionally assigns a scene
        /// light. Returns true when it runs to the end, even if the light could not be resolved.
        /// Returns false only after an exception has been logged, and anything written before the
        /// exception stays applied.
        /// </summary>
        internal bool Apply(ParticleSystem particleSystem, NimbleRegistry registry)
        {
            try
            {
                // The module is a struct, but Unity's module structs forward each property
                // assignment to the particle system, so the writes below take effect without
                // assigning the module back.
                var lights = particleSystem.lights;

                // enabled
                if (enabled.Enabled)
                {
                    lights.enabled = enabled.Value;
                }

                // ratio
                if (ratio.Enabled)
                {
                    lights.ratio = ratio.Value;
                }

                // useRandomDistribution
                if (useRandomDistribution.Enabled)
                {
                    lights.useRandomDistribution = useRandomDistribution.Value;
                }

                // useParticleColor
                if (useParticleColor.Enabled)
                {
                    lights.useParticleColor = useParticleColor.Value;
                }

                // sizeAffectsRange
                if (sizeAffectsRange.Enabled)
                {
                    lights.sizeAffectsRange = sizeAffectsRange.Value;
                }

                // alphaAffectsIntensity
                if (alphaAffectsIntensity.Enabled)
                {
                    lights.alphaAffectsIntensity = alphaAffectsIntensity.Value;
                }

                // range
                if (range.Enabled)
                {
                    lights.range = range.Value;
                }

                // rangeMultiplier
                if (rangeMultiplier.Enabled)
                {
                    lights.rangeMultiplier = rangeMultiplier.Value;
                }

                // intensity
                if (intensity.Enabled)
                {
                    lights.intensity = intensity.Value;
                }

                // intensityMultiplier
                if (intensityMultiplier.Enabled)
                {
                    lights.intensityMultiplier = intensityMultiplier.Value;
                }

                // maxLights
                if (maxLights.Enabled)
                {
                    lights.maxLights = maxLights.Value;
                }

                // Resolve the light via refPath
                if (lightRefPath.Enabled && !string.IsNullOrWhiteSpace(lightRefPath.Value))
                {
                    // The same path is used twice: first to find the registered GameObject, then,
                    // starting from that object, to resolve the object the path names, which must
                    // be a Light.
                    GameObject lightGameObject =
                        ParticleSystemUtils.ResolveTargetFromRefPath(registry, lightRefPath.Value);

                    // A missing object is only logged; Apply still returns true.
                    if (lightGameObject == null)
                    {
                        Logger.LogDetail(
                            $"Could not find registered object for ParticleSystem Light module's light property with ref path: {lightRefPath.Value}");
                    }
                    else
                    {
                        Light light = ObjectPathAccessor.ResolveObjectAtPath(
                            registry,
                            lightGameObject,
                            lightRefPath.Value,
                            Direction.Forward) as Light;

                        // If the resolved object is not a Light, the as-cast yields null and the
                        // module's light is left unchanged.
                        if (light != null)
                        {
                            // Assign the light into the module
                            lights.light = light;
                        }
                        else
                        {
                            Logger.LogDetail(
                                "ComponentInteractor could not get Light for ParticleSystem Light module's light property");
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Exception.ToString includes the stack trace, so the full failure is logged
                // before false is returned.
                Logger.LogNote(ex.ToString());
                return false;
            }
        }




        /// <summary>
        /// Debug text is produced by ParticleSystemModificationDebugLogger.
        /// </summary>
        public override string ToString() => ParticleSystemModificationDebugLogger.ToString(this, false, 0);
    }
}
