using System;
using System.Collections.Generic;
using ElvoLia.NimbleModifications;
using UnityEditor;
using UnityEngine;
using ExecutionContext = Execution.ExecutionContext;

namespace App.Config
{
    /// <summary>
    /// Rules keyed on terrain property names and texture layers: which property is the terrain's
    /// material, and how the assignment's texture layers are painted by height and slope.
    /// </summary>
    internal static class PropertyNameRules
    {
        private const string MaterialTemplateProperty = "materialTemplate";

        /// <summary>
        /// True when the property path ends in the terrain's material template, the property that
        /// other properties must not leave overridden.
        /// </summary>
        internal static bool IsMaterialTemplate(string propertyName)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
                return false;
            return propertyName.Trim().EndsWith(MaterialTemplateProperty, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gives the terrain one layer per texture of the assignment, in order, and paints each
        /// texel with the layers whose height and slope ranges (both 0..1 of the terrain's height
        /// and of a vertical slope) hold it, in equal shares. A range whose maximum is not above
        /// its minimum holds everything. Texels no layer holds take the first layer. An assignment
        /// without textures leaves the terrain as it is.
        /// </summary>
        internal static void Apply(TerrainAssignment assignment, UnityEngine.Terrain terrain, TerrainData terrainData, ExecutionContext context)
        {
            if (assignment?.Textures == null || terrainData == null)
                return;

            var textures = new List<NimbleTexture>();
            foreach (var texture in assignment.Textures)
            {
                if (texture?.LayerInfo != null)
                    textures.Add(texture);
            }

            if (textures.Count == 0)
                return;

            var layers = new TerrainLayer[textures.Count];
            for (int i = 0; i < textures.Count; i++)
            {
                var info = textures[i].LayerInfo;
                layers[i] = new TerrainLayer
                {
                    name = !string.IsNullOrWhiteSpace(info.Name) ? info.Name : info.TextureAsset,
                    diffuseTexture = LoadTexture(textures[i].Path),
                    normalMapTexture = LoadTexture(textures[i].NormalPath)
                };
            }

            terrainData.terrainLayers = layers;

            int resolution = terrainData.alphamapResolution;
            float heightScale = terrainData.size.y > 0f ? 1f / terrainData.size.y : 0f;
            var maps = new float[resolution, resolution, layers.Length];
            for (int y = 0; y < resolution; y++)
            {
                float v = resolution > 1 ? (float)y / (resolution - 1) : 0f;
                for (int x = 0; x < resolution; x++)
                {
                    float u = resolution > 1 ? (float)x / (resolution - 1) : 0f;
                    float height = terrainData.GetInterpolatedHeight(u, v) * heightScale;
                    float slope = terrainData.GetSteepness(u, v) / 90f;

                    int matches = 0;
                    for (int k = 0; k < layers.Length; k++)
                    {
                        var info = textures[k].LayerInfo;
                        if (InRange(height, info.MinHeight, info.MaxHeight) && InRange(slope, info.MinSlope, info.MaxSlope))
                        {
                            maps[y, x, k] = 1f;
                            matches++;
                        }
                    }

                    if (matches == 0)
                    {
                        maps[y, x, 0] = 1f;
                        continue;
                    }

                    for (int k = 0; k < layers.Length; k++)
                        maps[y, x, k] /= matches;
                }
            }

            terrainData.SetAlphamaps(0, 0, maps);
        }

        private static bool InRange(float value, float min, float max)
        {
            if (max <= min)
                return true;
            return value >= min && value <= max;
        }

        private static Texture2D LoadTexture(string path)
        {
            return string.IsNullOrWhiteSpace(path) ? null : AssetDatabase.LoadAssetAtPath<Texture2D>(path);
        }
    }
}
