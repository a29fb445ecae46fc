/*
 * Describes one terrain texture: a TerrainTextureLayerInfo plus a main texture path and three
 * optional map paths, passed through AssetPathManager.NormalizeSlashes when set. Each constructor
 * gives the instance its own layer object. When a path is blank, the JSON and copying constructors
 * fall back to asset names held in the layer info.
 */
using System;
using App.AssetPaths;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.NimbleModifications
{
    [Serializable]
    internal sealed class NimbleTexture
    {
        [JsonProperty("Layer_TA")] [SerializeField]
        internal TerrainTextureLayerInfo LayerInfo;

        [JsonProperty("Path_TA")] [SerializeField]
        internal string Path;

        [JsonProperty("NormalPath_TA")] [SerializeField]
        internal string NormalPath;

        [JsonProperty("RoughnessPath_TA")] [SerializeField]
        internal string RoughnessPath;

        [JsonProperty("DisplacementPath_TA")] [SerializeField]
        internal string DisplacementPath;

        internal NimbleTexture(string path)
        {
            LayerInfo = new TerrainTextureLayerInfo();
            // A null path becomes an empty string before normalizing, while the layer starts with
            // its own defaults.
            Path = AssetPathManager.NormalizeSlashes(path ?? string.Empty);
            NormalPath = string.Empty;
            RoughnessPath = string.Empty;
            DisplacementPath = string.Empty;
        }

        [JsonConstructor]
        internal NimbleTexture(
            [JsonProperty("Layer_TA")] TerrainTextureLayerInfo layerInfo,
            [JsonProperty("Path_TA")] string path,
            [JsonProperty("NormalPath_TA")] string normalPath,
            [JsonProperty("RoughnessPath_TA")] string roughnessPath,
            [JsonProperty("DisplacementPath_TA")] string displacementPath)
        {
            LayerInfo = layerInfo != null ? new TerrainTextureLayerInfo(layerInfo) : new TerrainTextureLayerInfo();
            // Falls back to the copied layer's TextureAsset when the saved path is null or
            // whitespace. The three map paths get no fallback here and become empty instead.
            Path = AssetPathManager.NormalizeSlashes(string.IsNullOrWhiteSpace(path) ? LayerInfo.TextureAsset : path);
            NormalPath = NormalizeOptionalPath(normalPath);
            RoughnessPath = NormalizeOptionalPath(roughnessPath);
            DisplacementPath = NormalizeOptionalPath(displacementPath);
        }

        internal NimbleTexture(NimbleTexture source)
        {
            if (source == null)
            {
                LayerInfo = new TerrainTextureLayerInfo();
                Path = string.Empty;
                NormalPath = string.Empty;
                RoughnessPath = string.Empty;
                DisplacementPath = string.Empty;
                return;
            }

            LayerInfo = source.LayerInfo != null ? new TerrainTextureLayerInfo(source.LayerInfo) : new TerrainTextureLayerInfo();
            // Unlike the JSON constructor, every path here falls back to the source layer's
            // matching asset name when blank. For example, a source with an empty NormalPath and a
            // set NormalMapAsset yields that asset name, normalized, as NormalPath.
            Path = AssetPathManager.NormalizeSlashes(string.IsNullOrWhiteSpace(source.Path) ? source.LayerInfo?.TextureAsset : source.Path);
            NormalPath = NormalizeOptionalPath(string.IsNullOrWhiteSpace(source.NormalPath) ? source.LayerInfo?.NormalMapAsset : source.NormalPath);
            RoughnessPath = NormalizeOptionalPath(string.IsNullOrWhiteSpace(source.RoughnessPath) ? source.LayerInfo?.RoughnessMapAsset : source.RoughnessPath);
            DisplacementPath = NormalizeOptionalPath(string.IsNullOrWhiteSpace(source.DisplacementPath) ? source.LayerInfo?.DisplacementMapAsset : source.DisplacementPath);
        }

        /// <summary>
        /// Null, empty or whitespace-only input maps to string.Empty without calling
        /// NormalizeSlashes, and anything else is normalized.
        /// </summary>
        private static string NormalizeOptionalPath(string path)
        {
            return string.IsNullOrWhiteSpace(path) ? string.Empty : AssetPathManager.NormalizeSlashes(path);
        }
    }
}
