/*
 * Serialisable settings for terrain height maps, post-processing, smoothing and terrain features,
 * read by Json.NET and by Unity through the same fields. Each class has three constructors: a
 * parameterless one with defaults, a JsonConstructor that swaps null strings, lists and nested
 * objects for defaults, and a copy constructor. Both the JSON and copy constructors copy lists and
 * clone or copy nested settings, so a new instance shares no mutable state with its source. The
 * JSON names, suffixes included, are the stored keys; renaming one stops existing data from
 * loading into that field.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ElvoLia.NimbleModifications
{
    /// <summary>
    /// Template for a height map; after the parameterless or JSON constructor, TemplateName, both
    /// lists and FastNoise are all non-null.
    /// </summary>
    [Serializable]
    internal sealed class HeightMapTemplateSettings
    {
        [JsonProperty("TemplateName_HT")]
        [SerializeField]
        internal string TemplateName;

        [JsonProperty("Presets_HT")]
        [SerializeField]
        internal List<string> Presets;

        [JsonProperty("PresetWeights_HT")]
        [SerializeField]
        internal List<float> PresetWeights;

        [JsonProperty("FastNoise_HT")]
        [SerializeField]
        internal FastNoiseSettings FastNoise;

        internal HeightMapTemplateSettings()
        {
            TemplateName = string.Empty;
            Presets = new List<string>();
            PresetWeights = new List<float>();
            FastNoise = FastNoiseSettings.CreateDefault();
        }

        [JsonConstructor]
        internal HeightMapTemplateSettings(
            [JsonProperty("TemplateName_HT")] string templateName,
            [JsonProperty("Presets_HT")] List<string> presets,
            [JsonProperty("PresetWeights_HT")] List<float> presetWeights,
            [JsonProperty("FastNoise_HT")] FastNoiseSettings fastNoise)
        {
            TemplateName = templateName ?? string.Empty;
            // New lists are built from the incoming ones, so later edits to those lists do not
            // reach this instance.
            Presets = presets != null ? new List<string>(presets) : new List<string>();
            PresetWeights = presetWeights != null ? new List<float>(presetWeights) : new List<float>();
            // FastNoise is cloned so the template owns its noise settings; a missing one becomes
            // the default.
            FastNoise = fastNoise != null ? fastNoise.Clone() : FastNoiseSettings.CreateDefault();
        }

        /// <summary>
        /// Given null, the copy returns at once and leaves every field at its CLR default, with
        /// null strings, lists and FastNoise, unlike the parameterless constructor.
        /// </summary>
        internal HeightMapTemplateSettings(HeightMapTemplateSettings other)
        {
            if (other == null)
            {
                return;
            }

            TemplateName = other.TemplateName;
            Presets = other.Presets != null ? new List<string>(other.Presets) : new List<string>();
            PresetWeights = other.PresetWeights != null ? new List<float>(other.PresetWeights) : new List<float>();
            FastNoise = other.FastNoise != null ? other.FastNoise.Clone() : FastNoiseSettings.CreateDefault();
        }
    }

    /// <summary>
    /// One use of a template, with its own scales, seed, apply mode and operator.
    /// </summary>
    [Serializable]
    internal sealed class HeightMapInstanceSettings
    {
        /// <summary>
        /// Sentinel that the parameterless constructor stores in SeedOverride; compare against it
        /// to tell an unset seed from a chosen one.
        /// </summary>
        internal const int SeedUnset = int.MinValue;

        [JsonProperty("Template_HT")]
        [SerializeField]
        internal HeightMapTemplateSettings Template;

        [JsonProperty("HeightScale_HT")]
        [SerializeField]
        internal float HeightScale;

        [JsonProperty("HeightMapScale_HT")]
        [SerializeField]
        internal float HeightMapScale;

        [JsonProperty("NoiseScaleMultiplier_HT")]
        [SerializeField]
        internal float NoiseScaleMultiplier;

        [JsonProperty("SeedOverride_HT")]
        [SerializeField]
        internal int SeedOverride;

        [JsonProperty("ApplyMode_HT")]
        [SerializeField]
        internal TerrainHeightApplyMode ApplyMode;

        [JsonProperty("Operator_HT")]
        [SerializeField]
        internal OperatorType Operator;

        internal HeightMapInstanceSettings()
        {
            // Each instance starts with its own new template, so defaults are never shared between
            // instances.
            Template = new HeightMapTemplateSettings();
            HeightScale = 1f;
            HeightMapScale = 1f;
            NoiseScaleMultiplier = 1f;
            SeedOverride = SeedUnset;
            ApplyMode = TerrainHeightApplyMode.Overwrite;
            Operator = OperatorType.Add;
        }

        /// <summary>
        /// Json.NET passes default values for keys missing from the JSON. An omitted
        /// HeightScale_HT, HeightMapScale_HT or NoiseScaleMultiplier_HT therefore becomes 0 instead
        /// of the parameterless 1. An omitted SeedOverride_HT becomes 0, which is a real seed, not
        /// SeedUnset.
        /// </summary>
        [JsonConstructor]
        internal HeightMapInstanceSettings(
            [JsonProperty("Template_HT")] HeightMapTemplateSettings template,
            [JsonProperty("HeightScale_HT")] float heightScale,
            [JsonProperty("HeightMapScale_HT")] float heightMapScale,
            [JsonProperty("NoiseScaleMultiplier_HT")] float noiseScaleMultiplier,
            [JsonProperty("SeedOverride_HT")] int seedOverride,
            [JsonProperty("ApplyMode_HT")] TerrainHeightApplyMode applyMode,
            [JsonProperty("Operator_HT")] OperatorType op)
        {
            // The template is deep-copied through its copy constructor, and a null one is replaced
            // by a fresh default template.
            Template = template != null ? new HeightMapTemplateSettings(template) : new HeightMapTemplateSettings();
            HeightScale = heightScale;
            HeightMapScale = heightMapScale;
            NoiseScaleMultiplier = noiseScaleMultiplier;
            SeedOverride = seedOverride;
            ApplyMode = applyMode;
            Operator = op;
        }

        /// <summary>
        /// Null input returns early, leaving Template null and every number at 0 instead of the
        /// defaults above.
        /// </summary>
        internal HeightMapInstanceSettings(HeightMapInstanceSettings other)
        {
            if (other == null)
            {
                return;
            }

            Template = other.Template != null ? new HeightMapTemplateSettings(other.Template) : new HeightMapTemplateSettings();
            HeightScale = other.HeightScale;
            HeightMapScale = other.HeightMapScale;
            NoiseScaleMultiplier = other.NoiseScaleMultiplier;
            SeedOverride = other.SeedOverride;
            ApplyMode = other.ApplyMode;
            Operator = other.Operator;
        }
    }

    /// <summary>
    /// Post-processing options; LakeStrength, UseRidgeNoise and TerraceSteps are stored under _HT
    /// keys, not under _PP like Erosion and Smoothing.
    /// </summary>
    [Serializable]
    internal sealed class TerrainPostProcessingSettings
    {
        [JsonProperty("Erosion_PP")]
        [SerializeField]
        internal ErosionStrength Erosion;

        [JsonProperty("Smoothing_PP")]
        [SerializeField]
        internal SmoothingSettings Smoothing;

        [JsonProperty("LakeStrength_HT")]
        [SerializeField]
        internal float LakeStrength;

        [JsonProperty("UseRidgeNoise_HT")]
        [SerializeField]
        internal bool UseRidgeNoise;

        [JsonProperty("TerraceSteps_HT")]
        [SerializeField]
        internal int TerraceSteps;

        /// <summary>
        /// Defaults are ErosionStrength.None, disabled smoothing with 0 iterations, and zeroed
        /// lake, ridge and terrace values.
        /// </summary>
        internal TerrainPostProcessingSettings()
        {
            Erosion = ErosionStrength.None;
            Smoothing = new SmoothingSettings();
            LakeStrength = 0f;
            UseRidgeNoise = false;
            TerraceSteps = 0;
        }

        [JsonConstructor]
        internal TerrainPostProcessingSettings(
            [JsonProperty("Erosion_PP")] ErosionStrength erosion,
            [JsonProperty("Smoothing_PP")] SmoothingSettings smoothing,
            [JsonProperty("LakeStrength_HT")] float lakeStrength,
            [JsonProperty("UseRidgeNoise_HT")] bool useRidgeNoise,
            [JsonProperty("TerraceSteps_HT")] int terraceSteps)
        {
            Erosion = erosion;
            // Smoothing is copied, not kept by reference, and null becomes a disabled default.
            Smoothing = smoothing != null ? new SmoothingSettings(smoothing) : new SmoothingSettings();
            LakeStrength = lakeStrength;
            UseRidgeNoise = useRidgeNoise;
            TerraceSteps = terraceSteps;
        }

        /// <summary>
        /// With null input, Smoothing stays null, unlike in the other two constructors.
        /// </summary>
        internal TerrainPostProcessingSettings(TerrainPostProcessingSettings other)
        {
            if (other == null)
            {
                return;
            }

            Erosion = other.Erosion;
            Smoothing = other.Smoothing != null ? new SmoothingSettings(other.Smoothing) : new SmoothingSettings();
            LakeStrength = other.LakeStrength;
            UseRidgeNoise = other.UseRidgeNoise;
            TerraceSteps = other.TerraceSteps;
        }
    }

    /// <summary>
    /// A smoothing switch and an iteration count. Every constructor copies both as given, with no
    /// range check, so a negative count can be stored.
    /// </summary>
    [Serializable]
    internal sealed class SmoothingSettings
    {
        [JsonProperty("Enabled_SM")]
        [SerializeField]
        internal bool Enabled;

        [JsonProperty("Iterations_SM")]
        [SerializeField]
        internal int Iterations;

        internal SmoothingSettings()
        {
            Enabled = false;
            Iterations = 0;
        }

        [JsonConstructor]
        internal SmoothingSettings(
            [JsonProperty("Enabled_SM")] bool enabled,
            [JsonProperty("Iterations_SM")] int iterations)
        {
            Enabled = enabled;
            Iterations = iterations;
        }

        /// <summary>
        /// Null input leaves the fields at false and 0, which match the parameterless defaults.
        /// </summary>
        internal SmoothingSettings(SmoothingSettings other)
        {
            if (other == null)
            {
                return;
            }

            Enabled = other.Enabled;
            Iterations = other.Iterations;
        }
    }

    /// <summary>
    /// Defaults for a terrain feature; FeatureInstanceSettings holds the same kinds of values
    /// without the Default prefix and names its template as a string.
    /// </summary>
    [Serializable]
    internal sealed class FeatureTemplateSettings
    {
        [JsonProperty("Name_TF")]
        [SerializeField]
        internal string Name;

        [JsonProperty("DefaultRegionPosition_TF")]
        [SerializeField]
        internal Vector2 DefaultRegionPosition;

        [JsonProperty("DefaultRegionSize_TF")]
        [SerializeField]
        internal Vector2 DefaultRegionSize;

        [JsonProperty("DefaultStrength_TF")]
        [SerializeField]
        internal float DefaultStrength;

        [JsonProperty("DefaultOpacity_TF")]
        [SerializeField]
        internal float DefaultOpacity;

        [JsonProperty("DefaultBlend_TF")]
        [SerializeField]
        internal string DefaultBlendMode;

        [JsonProperty("DefaultInvert_TF")]
        [SerializeField]
        internal bool DefaultInvert;

        [JsonProperty("DefaultFastNoise_TF")]
        [SerializeField]
        internal FastNoiseSettings FastNoise;

        /// <summary>
        /// The region defaults to position (0.5, 0.5) and size (0.3, 0.3), with strength and
        /// opacity of 1 and the blend mode taken from the string table.
        /// </summary>
        internal FeatureTemplateSettings()
        {
            Name = string.Empty;
            DefaultRegionPosition = new Vector2(0.5f, 0.5f);
            DefaultRegionSize = new Vector2(0.3f, 0.3f);
            DefaultStrength = 1f;
            DefaultOpacity = 1f;
            DefaultBlendMode = Localization.StringTable.sK();
            DefaultInvert = false;
            FastNoise = FastNoiseSettings.CreateDefault();
        }

        [JsonConstructor]
        internal FeatureTemplateSettings(
            [JsonProperty("Name_TF")] string name,
            [JsonProperty("DefaultRegionPosition_TF")] Vector2 defaultRegionPosition,
            [JsonProperty("DefaultRegionSize_TF")] Vector2 defaultRegionSize,
            [JsonProperty("DefaultStrength_TF")] float defaultStrength,
            [JsonProperty("DefaultOpacity_TF")] float defaultOpacity,
            [JsonProperty("DefaultBlend_TF")] string defaultBlendMode,
            [JsonProperty("DefaultInvert_TF")] bool defaultInvert,
            [JsonProperty("DefaultFastNoise_TF")] FastNoiseSettings fastNoise)
        {
            Name = name ?? string.Empty;
            DefaultRegionPosition = defaultRegionPosition;
            DefaultRegionSize = defaultRegionSize;
            DefaultStrength = defaultStrength;
            DefaultOpacity = defaultOpacity;
            // A null, empty or whitespace-only blend mode falls back to the same table entry that
            // the parameterless constructor uses.
            DefaultBlendMode = string.IsNullOrWhiteSpace(defaultBlendMode) ? Localization.StringTable.sK() : defaultBlendMode;
            DefaultInvert = defaultInvert;
            FastNoise = fastNoise != null ? fastNoise.Clone() : FastNoiseSettings.CreateDefault();
        }

        /// <summary>
        /// Null input leaves Name, DefaultBlendMode and FastNoise null and every number and vector
        /// at zero.
        /// </summary>
        internal FeatureTemplateSettings(FeatureTemplateSettings other)
        {
            if (other == null)
            {
                return;
            }

            Name = other.Name;
            DefaultRegionPosition = other.DefaultRegionPosition;
            DefaultRegionSize = other.DefaultRegionSize;
            DefaultStrength = other.DefaultStrength;
            DefaultOpacity = other.DefaultOpacity;
            DefaultBlendMode = other.DefaultBlendMode;
            DefaultInvert = other.DefaultInvert;
            FastNoise = other.FastNoise != null ? other.FastNoise.Clone() : FastNoiseSettings.CreateDefault();
        }
    }

    /// <summary>
    /// Placement of one feature: it names its template through TemplateName and carries its own
    /// region, strength, opacity, blend, shape, seed and style scale.
    /// </summary>
    [Serializable]
    internal sealed class FeatureInstanceSettings
    {
        internal const int SeedUnset = int.MinValue;
        /// <summary>
        /// NaN marks an unset style scale; because NaN never equals itself, test it with
        /// float.IsNaN, not with == StyleHeightScaleUnset.
        /// </summary>
        internal const float StyleHeightScaleUnset = float.NaN;

        [JsonProperty("Template_TF")]
        [SerializeField]
        internal string TemplateName;

        [JsonProperty("RegionPosition_TF")]
        [SerializeField]
        internal Vector2 RegionPosition;

        [JsonProperty("RegionSize_TF")]
        [SerializeField]
        internal Vector2 RegionSize;

        [JsonProperty("Strength_TF")]
        [SerializeField]
        internal float Strength;

        [JsonProperty("Opacity_TF")]
        [SerializeField]
        internal float Opacity;

        [JsonProperty("BlendMode_TF")]
        [SerializeField]
        internal string BlendMode;

        [JsonProperty("RegionShape_TF")]
        [SerializeField]
        internal string RegionShape;

        [JsonProperty("SeedOverride_TF")]
        [SerializeField]
        internal int SeedOverride;

        [JsonProperty("InvertRegion_TF")]
        [SerializeField]
        internal bool InvertRegion;

        [JsonProperty("StyleHeightScale_TF")]
        [SerializeField]
        internal float StyleHeightScale;

        internal FeatureInstanceSettings()
        {
            TemplateName = string.Empty;
            RegionPosition = new Vector2(0.5f, 0.5f);
            RegionSize = new Vector2(0.3f, 0.3f);
            Strength = 1f;
            Opacity = 1f;
            BlendMode = Localization.StringTable.sK();
            RegionShape = Localization.StringTable.Sv();
            SeedOverride = SeedUnset;
            InvertRegion = false;
            StyleHeightScale = StyleHeightScaleUnset;
        }

        /// <summary>
        /// Missing keys arrive as defaults. An omitted StyleHeightScale_TF gives 0 instead of NaN,
        /// and an omitted SeedOverride_TF gives 0 instead of SeedUnset. Omitted vectors give (0, 0)
        /// instead of the parameterless (0.5, 0.5) and (0.3, 0.3).
        /// </summary>
        [JsonConstructor]
        internal FeatureInstanceSettings(
            [JsonProperty("Template_TF")] string templateName,
            [JsonProperty("RegionPosition_TF")] Vector2 regionPosition,
            [JsonProperty("RegionSize_TF")] Vector2 regionSize,
            [JsonProperty("Strength_TF")] float strength,
            [JsonProperty("Opacity_TF")] float opacity,
            [JsonProperty("BlendMode_TF")] string blendMode,
            [JsonProperty("RegionShape_TF")] string regionShape,
            [JsonProperty("SeedOverride_TF")] int seedOverride,
            [JsonProperty("InvertRegion_TF")] bool invertRegion,
            [JsonProperty("StyleHeightScale_TF")] float styleHeightScale)
        {
            TemplateName = templateName ?? string.Empty;
            RegionPosition = regionPosition;
            RegionSize = regionSize;
            Strength = strength;
            Opacity = opacity;
            // A blank blend mode or region shape falls back to the parameterless table default.
            BlendMode = string.IsNullOrWhiteSpace(blendMode) ? Localization.StringTable.sK() : blendMode;
            RegionShape = string.IsNullOrWhiteSpace(regionShape) ? Localization.StringTable.Sv() : regionShape;
            SeedOverride = seedOverride;
            InvertRegion = invertRegion;
            StyleHeightScale = styleHeightScale;
        }

        /// <summary>
        /// Null input returns early, with string fields null and StyleHeightScale at 0 instead of
        /// NaN.
        /// </summary>
        internal FeatureInstanceSettings(FeatureInstanceSettings other)
        {
            if (other == null)
            {
                return;
            }

            TemplateName = other.TemplateName;
            RegionPosition = other.RegionPosition;
            RegionSize = other.RegionSize;
            Strength = other.Strength;
            Opacity = other.Opacity;
            BlendMode = other.BlendMode;
            RegionShape = other.RegionShape;
            SeedOverride = other.SeedOverride;
            InvertRegion = other.InvertRegion;
            StyleHeightScale = other.StyleHeightScale;
        }
    }
}
