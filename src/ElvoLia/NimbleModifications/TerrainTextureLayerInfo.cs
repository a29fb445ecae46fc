/*
 * Describes one terrain texture layer: asset names, height and slope limits, concavity settings,
 * and metallic and smoothness values, serialized under JSON keys equal to the field names. The
 * JSON constructor takes every value as given, and the copying constructor duplicates every field.
 * The parameterless constructor sets Variants and several strength fields to 1. Every field is a
 * string or a value type, so a copy can be changed without affecting its source.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.NimbleModifications
{
    [Serializable]
    internal class TerrainTextureLayerInfo
    {
        [JsonProperty("Name")] [SerializeField]
        internal string Name;

        [JsonProperty("TextureAsset")] [SerializeField]
        internal string TextureAsset;

        [JsonProperty("Description")] [SerializeField]
        internal string Description;

        /// <summary>
        /// Set to 1 by the parameterless constructor, but to 0 when the key is absent from JSON or
        /// when the copying constructor gets a null source.
        /// </summary>
        [JsonProperty("Variants")] [SerializeField]
        internal int Variants;

        [JsonProperty("MinHeight")] [SerializeField]
        internal float MinHeight;

        [JsonProperty("MaxHeight")] [SerializeField]
        internal float MaxHeight;

        [JsonProperty("MinSlope")] [SerializeField]
        internal float MinSlope;

        [JsonProperty("MaxSlope")] [SerializeField]
        internal float MaxSlope;

        [JsonProperty("NormalMapAsset")] [SerializeField]
        internal string NormalMapAsset;

        [JsonProperty("NormalStrength")] [SerializeField]
        internal float NormalStrength;

        [JsonProperty("RoughnessMapAsset")] [SerializeField]
        internal string RoughnessMapAsset;

        [JsonProperty("DisplacementMapAsset")] [SerializeField]
        internal string DisplacementMapAsset;

        [JsonProperty("ConcavityBias")] [SerializeField]
        internal float ConcavityBias;

        [JsonProperty("ConcavityPreference")] [SerializeField]
        internal float ConcavityPreference;

        [JsonProperty("ConcavityHardness")] [SerializeField]
        internal float ConcavityHardness;

        [JsonProperty("ConcavityStrength")] [SerializeField]
        internal float ConcavityStrength;

        [JsonProperty("MetallicStrength")] [SerializeField]
        internal float MetallicStrength;

        [JsonProperty("MetallicMinMax")] [SerializeField]
        internal Vector2 MetallicMinMax;

        [JsonProperty("SmoothnessStrength")] [SerializeField]
        internal float SmoothnessStrength;

        [JsonProperty("SmoothnessMinMax")] [SerializeField]
        internal Vector2 SmoothnessMinMax;

        /// <summary>
        /// Json.NET calls this with one parameter per key, and values are stored as given with no
        /// range or order checks. A key absent from the data yields 0, null or a zero vector. For
        /// example, data without NormalStrength gives 0 rather than the 1.0 of the parameterless
        /// constructor.
        /// </summary>
        [JsonConstructor]
        internal TerrainTextureLayerInfo(
            [JsonProperty("Name")] string name,
            [JsonProperty("TextureAsset")] string textureAsset,
            [JsonProperty("Description")] string description,
            [JsonProperty("Variants")] int variants,
            [JsonProperty("MinHeight")] float minHeight,
            [JsonProperty("MaxHeight")] float maxHeight,
            [JsonProperty("MinSlope")] float minSlope,
            [JsonProperty("MaxSlope")] float maxSlope,
            [JsonProperty("NormalMapAsset")] string normalMapAsset,
            [JsonProperty("NormalStrength")] float normalStrength,
            [JsonProperty("RoughnessMapAsset")] string roughnessMapAsset,
            [JsonProperty("DisplacementMapAsset")] string displacementMapAsset,
            [JsonProperty("ConcavityBias")] float concavityBias,
            [JsonProperty("ConcavityPreference")] float concavityPreference,
            [JsonProperty("ConcavityHardness")] float concavityHardness,
            [JsonProperty("ConcavityStrength")] float concavityStrength,
            [JsonProperty("MetallicStrength")] float metallicStrength,
            [JsonProperty("MetallicMinMax")] Vector2 metallicMinMax,
            [JsonProperty("SmoothnessStrength")] float smoothnessStrength,
            [JsonProperty("SmoothnessMinMax")] Vector2 smoothnessMinMax)
        {
            // Asset names are kept exactly as given, without the slash normalization that
            // NimbleTexture applies to its own paths.
            Name = name;
            TextureAsset = textureAsset;
            Description = description;
            Variants = variants;
            MinHeight = minHeight;
            MaxHeight = maxHeight;
            MinSlope = minSlope;
            MaxSlope = maxSlope;
            NormalMapAsset = normalMapAsset;
            NormalStrength = normalStrength;
            RoughnessMapAsset = roughnessMapAsset;
            DisplacementMapAsset = displacementMapAsset;
            ConcavityBias = concavityBias;
            ConcavityPreference = concavityPreference;
            ConcavityHardness = concavityHardness;
            ConcavityStrength = concavityStrength;
            MetallicStrength = metallicStrength;
            MetallicMinMax = metallicMinMax;
            SmoothnessStrength = smoothnessStrength;
            SmoothnessMinMax = smoothnessMinMax;
        }

        internal TerrainTextureLayerInfo(TerrainTextureLayerInfo source)
        {
            // A null source returns before any assignment, so every field stays zero or null,
            // including Variants and the strengths that the parameterless constructor sets to 1.
            if (source == null)
            {
                return;
            }

            Name = source.Name;
            TextureAsset = source.TextureAsset;
            Description = source.Description;
            Variants = source.Variants;
            MinHeight = source.MinHeight;
            MaxHeight = source.MaxHeight;
            MinSlope = source.MinSlope;
            MaxSlope = source.MaxSlope;
            NormalMapAsset = source.NormalMapAsset;
            NormalStrength = source.NormalStrength;
            RoughnessMapAsset = source.RoughnessMapAsset;
            DisplacementMapAsset = source.DisplacementMapAsset;
            ConcavityBias = source.ConcavityBias;
            ConcavityPreference = source.ConcavityPreference;
            ConcavityHardness = source.ConcavityHardness;
            ConcavityStrength = source.ConcavityStrength;
            MetallicStrength = source.MetallicStrength;
            // Vector2 is a struct, so this assignment copies the pair by value and the two objects
            // do not share it.
            MetallicMinMax = source.MetallicMinMax;
            SmoothnessStrength = source.SmoothnessStrength;
            SmoothnessMinMax = source.SmoothnessMinMax;
        }

        /// <summary>
        /// Sets only Variants, NormalStrength, the concavity hardness and strength, and the
        /// metallic and smoothness fields. Names, asset strings, height and slope limits,
        /// ConcavityBias and ConcavityPreference stay null or zero.
        /// </summary>
        internal TerrainTextureLayerInfo()
        {
            NormalStrength = 1.0f;
            ConcavityHardness = 1.0f;
            ConcavityStrength = 1.0f;
            Variants = 1;
            MetallicStrength = 1.0f;
            MetallicMinMax = new Vector2(0.0f, 0.0f);
            SmoothnessStrength = 1.0f;
            SmoothnessMinMax = new Vector2(0.0f, 0.0f);
        }
    }
}
