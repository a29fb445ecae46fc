/*
 * Builds a terrain heightmap from the height map instances of a terrain assignment and writes it
 * into a TerrainData. BuildInput records the terrain's resolution, world size, height and world
 * position, and, when the assignment's target terrains form one, their grid layout.
 * GenerateCombinedHeights then samples noise for each instance through GenerateTemplateHeights and
 * GenerateFromNoise, and folds the grids together with each instance's operator. ApplyToTerrain
 * shifts the result so the lowest point sits just above zero, converts metres into the 0..1 range,
 * and writes it. If that write changed the heightmap resolution, the heights are resampled back to
 * the original resolution and the original size is restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.AssetPaths;
using Localization;
using ElvoLia.NimbleModifications;
using UnityEditor;
using UnityEngine;

namespace App.Config
{
    /// <summary>
    /// Shared utility responsible for translating the heightmap assignments stored on a terrain
    /// into an actual height array that can be applied via <see cref="TerrainData.SetHeights"/>.
    /// </summary>
    internal static class TerrainHeightApplier
    {
        /// <summary>
        /// Generates and applies the heightmap defined by the supplied assignment to the provided terrain data.
        /// The method safely handles null references and missing assignments so that callers can simply
        /// request a regeneration without performing defensive checks.
        /// </summary>
        internal static void ApplyToTerrain(TerrainData terrainData, ElvoLia.NimbleModifications.TerrainAssignment assignment, Terrain terrain)
        {
            if (terrainData == null || assignment == null)
                return;

            // The input is built before any noise work because every later step reads its
            // resolution, size and height from it.
            HeightMapGenerationInput input = BuildInput(terrainData, assignment, terrain);
            if (input == null)
                return;

            // Any exception from refreshing or describing the height map list is logged and
            // swallowed. Generation below still runs, and GenerateCombinedHeights refreshes the
            // list again by itself.
            try
            {
                var templateAssignments = assignment.RefreshHeightMaps().Where(a => a != null).Select(a => string.Format(
                    StringTable.aCw(),
                    a.Template?.TemplateName ?? a.Template?.Presets?.FirstOrDefault() ?? StringTable.og(),
                    a.SeedOverride == int.MinValue ? a.Template?.FastNoise?.Seed ?? 0 : a.SeedOverride));
            }
            catch (Exception e)
            {
                TicketProcessing.Logger.LogDetail(StringTable.sC() + e.Message);
            }

            // Null means the assignment has no height map instances or none of them produced a
            // grid. In that case the terrain is left unchanged.
            var combinedHeights = GenerateCombinedHeights(input, assignment);
            if (combinedHeights == null)
                return;

            // The resolution and size are captured before SetHeights so they can be compared and
            // restored after the write.
            int originalResolution = terrainData.heightmapResolution;

            Vector3 originalSize = terrainData.size;

            // The shift happens in metres, before conversion. For example, with a 600 m terrain
            // and a lowest sample of -20 m, every finite value moves up by 26 m, so the floor
            // lands at 6 m.
            NormaliseCombinedHeights(input.HeightMeters, combinedHeights);

            // This clamp keeps any negative value left over, for instance when the normalisation
            // returned early, out of the 0..1 conversion.
            for (var gz = 0; gz < combinedHeights.GetLength(0); gz++)
            {
                for (var gx = 0; gx < combinedHeights.GetLength(1); gx++)
                {
                    combinedHeights[gz, gx] = Mathf.Max(0f, combinedHeights[gz, gx]);
                }
            }

            // Dividing by the terrain height gives SetHeights its 0..1 fractions: on a 600 m
            // terrain, 300 m becomes 0.5 and 900 m is clamped to 1.
            NormalizeHeightsForTerrainData(input.HeightMeters, combinedHeights, out var heightMapResult);
            terrainData.SetHeights(0, 0, heightMapResult);

            // The resolution is read back after the write, and the heights are read at that
            // resolution, so a change caused by SetHeights is detected.
            int finalResolution = terrainData.heightmapResolution;
            float[,] resampledHeights = terrainData.GetHeights(0, 0, finalResolution, finalResolution);

            // If the resolution changed, for example from 513 to 1025, the 1025-square grid is
            // flattened, resampled to 513 and expanded back to a 513 by 513 array before it is
            // written again.
            if (finalResolution != originalResolution)
            {
                int expectedResolution = originalResolution;
                float[,] flattened = ElvoLia.Terrain.Core.TerrainTopologyUtils.ExpandHeights(
                    ElvoLia.Terrain.Core.TerrainTopologyUtils.ResampleHeightArray(
                        ElvoLia.Terrain.Core.TerrainTopologyUtils.FlattenHeights(resampledHeights),
                        finalResolution,
                        expectedResolution),
                    expectedResolution,
                    expectedResolution);

                // The resolution is restored first and the size afterwards, so the final world
                // size is the one captured before generation.
                terrainData.heightmapResolution = expectedResolution;
                terrainData.size = originalSize;
                terrainData.SetHeights(0, 0, flattened);
            }
            else
            {
                // Preserve original world size regardless of noise normalisation to ensure consistent
                // scaling between the serialised configuration and the live preview.
                if (terrainData.size != originalSize)
                    terrainData.size = originalSize;
            }
        }

        #region Data Structures

        /// <summary>
        /// Holds a snapshot of the terrain's dimensions taken by BuildInput; generation reads this
        /// snapshot and not the TerrainData.
        /// </summary>
        [Serializable]
        internal class HeightMapGenerationInput
        {
            /// <summary>
            /// Samples per side of each generated grid. BuildInput raises it to at least 33.
            /// </summary>
            internal int Resolution;
            internal float SizeX;
            internal float SizeZ;
            /// <summary>
            /// The world height in metres that maps to a normalised height of 1. It is kept above
            /// zero because it is used as a divisor.
            /// </summary>
            internal float HeightMeters;
            /// <summary>
            /// The world position of the terrain, or zero when no terrain is found. Noise is
            /// sampled in world coordinates, so neighbouring terrains line up.
            /// </summary>
            internal Vector3 WorldOrigin;
            internal TerrainGridInfo Grid;
        }

        /// <summary>
        /// Describes the grid formed by the target terrains. Its values are filled only when
        /// TryBuildTerrainGrid succeeds.
        /// </summary>
        [Serializable]
        internal class TerrainGridInfo
        {
            /// <summary>
            /// False on a fresh instance, so the other fields are meaningful only when this is
            /// true.
            /// </summary>
            internal bool HasGrid;
            internal Vector2 Origin; // Bottom-left origin of the grid in world space.
            internal Vector2Int GridSize; // Number of columns and rows in the grid.
            internal Vector3 TileSize; // World-space tile extent per terrain.
        }

        #endregion

        #region Input Builders

        /// <summary>
        /// Resolution and height are given floors of 33 samples and 0.0001 m. The world origin
        /// comes from the hint terrain, or else from the active terrain that uses this data.
        /// </summary>
        private static HeightMapGenerationInput BuildInput(TerrainData terrainData, ElvoLia.NimbleModifications.TerrainAssignment assignment, Terrain terrainHint = null)
        {
            if (terrainData == null || assignment == null)
                return null;

            var heightMapInput = new HeightMapGenerationInput
            {
                Resolution = Mathf.Max(terrainData.heightmapResolution, 33),
                SizeX = terrainData.size.x,
                SizeZ = terrainData.size.z,
                HeightMeters = Mathf.Max(0.0001f, terrainData.size.y),
                WorldOrigin = Vector3.zero,
                Grid = new TerrainGridInfo()
            };

            var referenceTerrain = terrainHint ?? FindTerrainForData(terrainData);
            if (referenceTerrain != null)
            {
                heightMapInput.WorldOrigin = referenceTerrain.transform.position;
            }

            // Collects each distinct Terrain component on the assignment's targets. Null targets
            // and targets without a Terrain component are skipped, and duplicates are added once.
            var gridTerrains = new List<Terrain>();
            if (assignment?.Targets != null)
            {
                foreach (var target in assignment.Targets)
                {
                    var terrain = target?.targetObject != null ? target.targetObject.GetComponent<Terrain>() : null;
                    if (terrain != null && !gridTerrains.Contains(terrain))
                    {
                        gridTerrains.Add(terrain);
                    }
                }
            }

            // The reference terrain is included even if it is not a target, so the grid always
            // covers the terrain being written.
            if (referenceTerrain != null && !gridTerrains.Contains(referenceTerrain))
            {
                gridTerrains.Add(referenceTerrain);
            }

            // On failure, Grid keeps the default instance with HasGrid false.
            if (ElvoLia.Terrain.Core.TerrainTopologyUtils.TryBuildTerrainGrid(gridTerrains,
                    out _,
                    out Vector2Int gridSize,
                    out _,
                    out Vector3 tileSize,
                    out Vector2 gridOrigin))
            {
                heightMapInput.Grid = new TerrainGridInfo
                {
                    HasGrid = true,
                    GridSize = gridSize,
                    TileSize = tileSize,
                    Origin = gridOrigin
                };
            }

            return heightMapInput;
        }

        /// <summary>
        /// Returns the first active terrain whose terrainData is this exact instance, or null when
        /// none uses it.
        /// </summary>
        private static Terrain FindTerrainForData(TerrainData terrainData)
        {
            if (terrainData == null)
                return null;

            var activeTerrains = Terrain.activeTerrains;
            if (activeTerrains == null)
                return null;

            for (int i = 0; i < activeTerrains.Length; i++)
            {
                var candidate = activeTerrains[i];
                if (candidate != null && candidate.terrainData == terrainData)
                    return candidate;
            }

            return null;
        }

        /// <summary>
        /// Compares each axis separately with an inclusive absolute tolerance. For example, (1, 2,
        /// 3) and (1.05, 2, 3) match with epsilon 0.05.
        /// </summary>
        private static bool ApproximatelyVector3(Vector3 lhs, Vector3 rhs, float epsilon)
        {
            return Mathf.Abs(lhs.x - rhs.x) <= epsilon && Mathf.Abs(lhs.y - rhs.y) <= epsilon && Mathf.Abs(lhs.z - rhs.z) <= epsilon;
        }

        #endregion

        #region Noise Generation

        /// <summary>
        /// The first usable instance sets the combined grid, negated if its operator is Subtract,
        /// no matter its position in the list. Later instances subtract, lerp or, by default, add
        /// onto it. Instances that are null or produce no grid are skipped.
        /// </summary>
        private static float[,] GenerateCombinedHeights(HeightMapGenerationInput input, ElvoLia.NimbleModifications.TerrainAssignment assignment)
        {
            if (input == null || assignment == null)
                return null;

            var heightMaps = assignment.RefreshHeightMaps();
            if (heightMaps == null || heightMaps.Count == 0)
                return null;

            float[,] combinedHeights = null;
            bool firstOperatorApplied = false;

            foreach (var heightMapInstance in heightMaps)
            {
                if (heightMapInstance == null) continue;

                float[,] templateHeights = GenerateTemplateHeights(input, heightMapInstance);
                if (templateHeights == null)
                    continue;

                if (combinedHeights == null)
                {
                    // The combined grid takes its dimensions from the first generated grid. Later
                    // grids touch only the overlapping region.
                    combinedHeights = new float[templateHeights.GetLength(0), templateHeights.GetLength(1)];
                }

                int width = Math.Min(combinedHeights.GetLength(0), templateHeights.GetLength(0));
                int height = Math.Min(combinedHeights.GetLength(1), templateHeights.GetLength(1));

                if (!firstOperatorApplied)
                {
                    for (int x = 0; x < width; x++)
                    {
                        for (int z = 0; z < height; z++)
                        {
                            float value = templateHeights[x, z];
                            combinedHeights[x, z] = heightMapInstance.Operator == ElvoLia.NimbleModifications.OperatorType.Subtract ? -value : value;
                        }
                    }

                    firstOperatorApplied = true;
                }
                else
                {
                    // The blend factor is resolved once per instance, not per sample.
                    float blendFactor = ResolveBlendFactor(heightMapInstance);

                    for (int x = 0; x < width; x++)
                    {
                        for (int z = 0; z < height; z++)
                        {
                            float current = combinedHeights[x, z];
                            float additional = templateHeights[x, z];

                            switch (heightMapInstance.Operator)
                            {
                                case ElvoLia.NimbleModifications.OperatorType.Subtract:
                                    combinedHeights[x, z] = current - additional;
                                    break;
                                case ElvoLia.NimbleModifications.OperatorType.Blend:
                                    // Blend moves toward the new layer by the factor: a current
                                    // 100 m, an additional 200 m and a factor 0.25 give 125 m.
                                    combinedHeights[x, z] = Mathf.Lerp(current, additional, blendFactor);
                                    break;
                                default:
                                    combinedHeights[x, z] = current + additional;
                                    break;
                            }
                        }
                    }
                }
            }

            return combinedHeights;
        }

        /// <summary>
        /// Moves every finite value by one offset so the minimum finite value becomes 1% of
        /// maxHeightMeters. This can lower the terrain as well as raise it: a minimum of 50 m on a
        /// 600 m terrain moves everything down by 44 m. NaN and infinite values are neither
        /// measured nor moved.
        /// </summary>
        private static void NormaliseCombinedHeights(float maxHeightMeters, float[,] heights)
        {
            if (heights == null || maxHeightMeters <= 0f)
                return;

            int width = heights.GetLength(0);
            int height = heights.GetLength(1);

            if (width == 0 || height == 0)
                return;

            float minValue = float.MaxValue;
            float maxValue = float.MinValue;

            for (int x = 0; x < width; x++)
            {
                for (int z = 0; z < height; z++)
                {
                    float value = heights[x, z];

                    if (float.IsNaN(value) || float.IsInfinity(value))
                        continue;

                    if (value < minValue)
                        minValue = value;
                    if (value > maxValue)
                        maxValue = value;
                }
            }

            // Either sentinel still being in place means no finite value was found, so nothing is
            // shifted.
            if (minValue == float.MaxValue || maxValue == float.MinValue)
                return;

            float targetMinimum = maxHeightMeters * 0.01f;
            float currentMinimum = minValue;
            float offset = targetMinimum - currentMinimum;

            // A minimum already at the target leaves the grid unchanged.
            if (Mathf.Approximately(offset, 0f))
                return;

            for (int x = 0; x < width; x++)
            {
                for (int z = 0; z < height; z++)
                {
                    float value = heights[x, z];
                    if (float.IsNaN(value) || float.IsInfinity(value))
                        continue;

                    heights[x, z] = value + offset;
                }
            }
        }

        /// <summary>
        /// The template name falls back to the first preset, then to a fixed string. The seed
        /// passes through unchanged, where int.MinValue means no override.
        /// </summary>
        private static float[,] GenerateTemplateHeights(HeightMapGenerationInput input, ElvoLia.NimbleModifications.HeightMapInstanceSettings instance)
        {
            if (input == null || instance == null)
                return null;

            var template = instance.Template;
            string firstPreset = template?.Presets?.FirstOrDefault();

            string templateName = string.IsNullOrWhiteSpace(template?.TemplateName)
                ? firstPreset ?? StringTable.pa()
                : template.TemplateName;

            int seed = instance.SeedOverride;

            var resolvedNoiseSettings = ResolveFastNoiseSettings(instance, templateName, seed);

            return GenerateFromNoise(input, instance, resolvedNoiseSettings);
        }

        /// <summary>
        /// Settings start as a clone of the template's noise, or the defaults. A cached preset
        /// matching the first preset name replaces them, and a real seed override replaces the
        /// seed. When Presets is an existing empty list, the template name is appended to that same
        /// list.
        /// </summary>
        private static FastNoiseSettings ResolveFastNoiseSettings(ElvoLia.NimbleModifications.HeightMapInstanceSettings instance, string template, int seedOverride)
        {
            var heightMapTemplate = instance?.Template;
            var settings = heightMapTemplate?.FastNoise != null ? heightMapTemplate.FastNoise.Clone() : FastNoiseSettings.CreateDefault();

            var presetNames = heightMapTemplate?.Presets ?? new List<string>();
            if (presetNames.Count == 0 && !string.IsNullOrWhiteSpace(heightMapTemplate?.TemplateName))
            {
                presetNames.Add(heightMapTemplate.TemplateName);
            }

            var preferredPresetName = presetNames.FirstOrDefault();

            if (!string.IsNullOrWhiteSpace(preferredPresetName))
            {
                var match = PresetCache.GetPreset(preferredPresetName);
                if (match?.Noise != null)
                {
                    settings = match.Noise.Clone();
                }
            }

            if (seedOverride != int.MinValue)
            {
                settings.Seed = seedOverride;
            }

            return SanitizeFastNoiseSettings(settings);
        }

        /// <summary>
        /// Raises or clamps each field into a usable range and changes the object in place. Octaves
        /// go to 1..16, and a gain of 0 or less becomes 0.5 while 1.5 becomes 1. Amplitude is at
        /// least 1 m. A null input gives fresh defaults.
        /// </summary>
        private static FastNoiseSettings SanitizeFastNoiseSettings(FastNoiseSettings settings)
        {
            if (settings == null)
                return FastNoiseSettings.CreateDefault();

            settings.Frequency = Mathf.Max(0.0000001f, settings.Frequency);
            settings.Octaves = Mathf.Clamp(settings.Octaves, 1, 16);
            settings.Lacunarity = Mathf.Max(0.1f, settings.Lacunarity);
            settings.Gain = Mathf.Clamp01(settings.Gain <= 0f ? 0.5f : settings.Gain);
            settings.WeightedStrength = Mathf.Clamp(settings.WeightedStrength, -2f, 2f);
            settings.PingPongStrength = Mathf.Max(0f, settings.PingPongStrength);
            settings.AmplitudeMeters = Mathf.Max(1f, settings.AmplitudeMeters);

            return settings;
        }

        /// <summary>
        /// Only the noise shape parameters are copied. Offset and AmplitudeMeters are applied by
        /// GenerateFromNoise during sampling instead.
        /// </summary>
        private static FastNoiseLite CreateConfiguredNoise(FastNoiseSettings settings)
        {
            var noise = new FastNoiseLite(settings.Seed);
            noise.SetNoiseType(settings.NoiseType);
            noise.SetFrequency(settings.Frequency);
            noise.SetFractalType(settings.FractalType);
            noise.SetFractalOctaves(settings.Octaves);
            noise.SetFractalLacunarity(settings.Lacunarity);
            noise.SetFractalGain(settings.Gain);
            noise.SetFractalWeightedStrength(settings.WeightedStrength);
            noise.SetFractalPingPongStrength(settings.PingPongStrength);

            return noise;
        }

        private static float[,] GenerateFromNoise(HeightMapGenerationInput input, ElvoLia.NimbleModifications.HeightMapInstanceSettings instance, FastNoiseSettings settings)
        {
            int resolution = input != null && input.Resolution > 0 ? input.Resolution : 33;
            var heights = new float[resolution, resolution];

            float width = input?.SizeX ?? 0f;
            float depth = input?.SizeZ ?? 0f;
            var origin = input?.WorldOrigin ?? Vector3.zero;

            // ──────────────────────────────────────────────────────────────
            // Multi-preset blend setup
            // ──────────────────────────────────────────────────────────────
            var template = instance?.Template;
            // Each preset name becomes one layer. Without presets, the template name is used, or a
            // fixed name if there is none.
            var presetNames = (template?.Presets != null && template.Presets.Count > 0)
                ? template.Presets
                : (string.IsNullOrWhiteSpace(template?.TemplateName) ? new List<string> { StringTable.RD() } : new List<string> { template.TemplateName });

            // Missing weights default to 1. When the template has a weight list, the padding is
            // added to that list itself.
            var presetWeights = (template?.PresetWeights != null) ? template.PresetWeights : new List<float>();
            while (presetWeights.Count < presetNames.Count)
                presetWeights.Add(1f);

            float heightScale = Mathf.Max(0f, instance?.HeightScale ?? 1f);
            float noiseMultiplier = instance != null && instance.NoiseScaleMultiplier > 0f ? instance.NoiseScaleMultiplier : 1f;
            float mapScale = instance != null && instance.HeightMapScale > 0f ? instance.HeightMapScale : 1f;

            var layers = new List<(FastNoiseLite noise, float amplitude, float baseHeight, float weight)>();

            for (int pi = 0; pi < presetNames.Count; pi++)
            {
                string name = presetNames[pi];
                var preset = PresetCache.GetPreset(name);
                var ps = preset?.Noise != null ? preset.Noise.Clone() : settings.Clone();

                // Override global modifiers
                ps = SanitizeFastNoiseSettings(ps);
                // Frequency is scaled by both multipliers: 0.01 × 2 × 0.5 gives 0.01. It is then
                // given a floor of 0.0001.
                ps.Frequency *= noiseMultiplier * mapScale;
                ps.Frequency = Mathf.Max(0.0001f, ps.Frequency);

                int baseSeed = (instance != null && instance.SeedOverride != int.MinValue)
                    ? instance.SeedOverride
                    : ps.Seed;

                // Each layer gets a seed spaced 101 apart so layers differ. With a base seed of
                // 1337, layer 0 uses 1337 and layer 1 uses 1438.
                ps.Seed = baseSeed + pi * 101;

                var noise = CreateConfiguredNoise(ps);

                // The amplitude is the preset's metres times its strength, and the strength is
                // given a floor of 0.0001. The preset's MaxValue is used as a base height added
                // before scaling.
                float amp = Mathf.Max(0f, ps.AmplitudeMeters) * Mathf.Max(0.0001f, preset?.Strength ?? 1f);
                float baseHeight = preset?.MaxValue ?? 0f;
                float weight = presetWeights.Count > pi ? presetWeights[pi] : 1f;

                layers.Add((noise, amp, baseHeight, weight));
            }

            if (layers.Count == 0)
            {
                layers.Add((CreateConfiguredNoise(settings), Mathf.Max(0f, settings.AmplitudeMeters), 0f, 1f));
            }

            // Only weights above zero count toward the divisor. If none are positive, the layer
            // count is used instead, so the division stays defined.
            float totalWeight = layers.Sum(l => Mathf.Max(0f, l.weight));
            if (totalWeight <= 0f)
                totalWeight = layers.Count;

            // ──────────────────────────────────────────────────────────────
            // Sample composite height
            // ──────────────────────────────────────────────────────────────
            var offset = settings.Offset; // top level only

            for (int gz = 0; gz < resolution; gz++)
            {
                // The first and last samples map to the terrain's two edges: with resolution 513,
                // sample 512 reaches origin plus the full width or depth.
                float normalisedZ = resolution > 1 ? gz / (float)(resolution - 1) : 0f;

                for (int gx = 0; gx < resolution; gx++)
                {
                    float normalisedX = resolution > 1 ? gx / (float)(resolution - 1) : 0f;

                    float sampleX = origin.x + normalisedX * width + offset.x;
                    float sampleZ = origin.z + normalisedZ * depth + offset.y;

                    float composite = 0f;

                    foreach (var layer in layers)
                    {
                        float noiseValue = layer.noise.GetNoise(sampleX, sampleZ); // -1..1
                        float normalized = Mathf.Clamp01((noiseValue + 1f) * 0.5f);

                        // Noise in -1..1 is mapped to 0..1 and then into metres. For example, a
                        // noise value of 0 with base 0, amplitude 600 and height scale 1 gives 300
                        // m.
                        float mapped = (ApplyDistributionShaping(normalized, instance) + layer.baseHeight) * layer.amplitude * heightScale;
                        composite += mapped * layer.weight;
                    }

                    // The result is a weighted average. With weights 2 and 1 and layer heights of
                    // 300 m and 600 m, the sample is 400 m.
                    heights[gz, gx] = composite / totalWeight;
                }
            }

            return heights;
        }

        /// <summary>
        /// Maps the template's weighted strength from -2..2 onto 0..1: -2 gives 0, 0 gives 0.5 and
        /// 2 gives 1. Without template noise settings the factor is 0.5.
        /// </summary>
        private static float ResolveBlendFactor(ElvoLia.NimbleModifications.HeightMapInstanceSettings instance)
        {
            if (instance?.Template?.FastNoise == null)
                return 0.5f;

            float weightedStrength = instance.Template.FastNoise.WeightedStrength;
            weightedStrength = Mathf.Clamp(weightedStrength, -2f, 2f);
            return Mathf.InverseLerp(-2f, 2f, weightedStrength);
        }

        /// <summary>
        /// Returns the value clamped to 0..1. The instance argument does not change the result.
        /// </summary>
        private static float ApplyDistributionShaping(float normalizedValue, ElvoLia.NimbleModifications.HeightMapInstanceSettings instance)
        {
            float clampedNormalized = Mathf.Clamp01(normalizedValue);
            return clampedNormalized;
        }

        /// <summary>
        /// Writes into a new array of the same dimensions, so the source grid stays in metres.
        /// </summary>
        private static void NormalizeHeightsForTerrainData(float maxHeightMeters, float[,] source, out float[,] normalized)
        {
            int width = source.GetLength(0);
            int height = source.GetLength(1);

            normalized = new float[width, height];

            float divisor = Mathf.Max(0.0001f, maxHeightMeters);

            for (int x = 0; x < width; x++)
            {
                for (int z = 0; z < height; z++)
                {
                    float value = Mathf.Clamp01(source[x, z] / divisor);
                    normalized[x, z] = value;
                }
            }
        }

        #endregion
    }
}
