/*
 * Applies stamped terrain features (noise-driven hills, dips and flattened patches) to Unity
 * terrain heightmaps, either across a stitched grid of tiles or on one TerrainData alone. Both
 * entry points convert normalized heights to meters, hand them to WriteHeightMapFeatures, then
 * clamp negatives and normalize back before writing. WriteHeightMapFeatures resolves each
 * FeatureInstanceSettings into a PreparedFeature (template, region, seed, blend mode). It then
 * runs ApplyPreparedFeatures twice: first for every non-Flatten feature, then for Flatten
 * features. Flatten features must run last so they can read the heights the other features left at
 * their centers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using App.AssetPaths;
using Localization;
using ElvoLia.Interactors;
using ElvoLia.NimbleModifications;
using ElvoLia.Terrain.Core;

namespace App.Config {
    /// <summary>
    /// Stateless helper; every call works only on the arrays and terrains it is given.
    /// </summary>
    internal static class TerrainFeatureGenerator
    {
        /// <summary>
        /// Multiplier that turns a styled noise value (0..1 times feature strength) into meters.
        /// For example 0.1 × strength 1 × 600 gives a 60 m offset.
        /// </summary>
        private const float HillAbsoluteOffsetMeters = 600f;

        /// <summary>
        /// Stitches the given terrains into one height grid, applies the assignment's features
        /// across the whole grid, and writes the result back to every tile. If a grid cannot be
        /// formed, it falls back to ApplyToTerrainData on each terrain separately.
        /// </summary>
        internal static void ApplyToTerrains(List<Terrain> terrains, TerrainAssignment assignment) {
            // Any missing assignment, feature list or terrain list is a no-op, so the terrains are
            // left untouched.
            if (assignment == null) return;
            List<FeatureInstanceSettings> features = assignment.Features;
            if (features == null || features.Count == 0) return;
            if (terrains == null || terrains.Count == 0) return;

            // Drops null terrains and terrains without data, and removes repeated references so no
            // tile is stitched twice.
            var sortedTerrains = terrains.Where(t => t != null && t.terrainData != null).Distinct().ToList();
            if (sortedTerrains.Count == 0) return;

            // On failure each terrain is handled alone. ApplyToTerrainData then builds its own
            // tile set from the assignment's targets plus that terrain.
            if (!TerrainTopologyUtils.TryBuildTerrainGrid(sortedTerrains, out var terrainLookup, out var gridSize, out var tileCount, out var tileSize, out var gridOrigin)) {
                TicketProcessing.Logger.LogDetail(StringTable.ST());
                foreach (Terrain terrain in sortedTerrains) ApplyToTerrainData(terrain.terrainData, assignment, terrain);
                return;
            }

            // Stitched heights are normalized 0..1 values indexed [y, x]; they become meters below
            // by multiplying with the tile height.
            float[,] combinedHeights = TerrainTopologyUtils.StitchHeights(terrainLookup, gridSize, tileCount);
            // Floor keeps the later division by heightMeters finite when a tile reports zero
            // height.
            float heightMeters = Mathf.Max(0.0001f, tileSize.y);
            int resolutionY = combinedHeights.GetLength(0);
            int resolutionX = combinedHeights.GetLength(1);
            // Working buffer in meters, so feature offsets such as the 600 m hill constant add
            // directly. For example 0.25 on a 600 m tile is 150 m.
            float[,] featureHeights = new float[resolutionY, resolutionX];
            for (int y = 0; y < resolutionY; y++) {
                for (int x = 0; x < resolutionX; x++) featureHeights[y, x] = combinedHeights[y, x] * heightMeters;
            }

            // Describes the whole stitched area: total size is tile size times grid count, and
            // WorldOrigin and Grid.Origin hold the same x/z. As a result, the normalized
            // coordinates computed later equal the pixel fractions u and v.
            var generationInput = new TerrainHeightApplier.HeightMapGenerationInput
            {
                Resolution = Mathf.Max(resolutionY, resolutionX),
                SizeX = tileSize.x * gridSize.x,
                SizeZ = tileSize.z * gridSize.y,
                HeightMeters = heightMeters,
                WorldOrigin = new Vector3(gridOrigin.x, 0f, gridOrigin.y),
                Grid = new TerrainHeightApplier.TerrainGridInfo
                {
                    HasGrid = true,
                    GridSize = gridSize,
                    TileSize = tileSize,
                    Origin = gridOrigin
                }
            };

            // Only the first height-map entry supplies scale and style settings; a null first
            // entry is replaced with defaults inside WriteHeightMapFeatures.
            HeightMapInstanceSettings targetHeightMapSettings = assignment.HeightMaps != null && assignment.HeightMaps.Count > 0 ? assignment.HeightMaps[0] : new HeightMapInstanceSettings();
            WriteHeightMapFeatures(generationInput, featureHeights, features, targetHeightMapSettings, assignment);

            // Subtract and Minimum blends can push heights below zero; they are floored at 0 m
            // before normalizing.
            for (int y = 0; y < resolutionY; y++) {
                for (int x = 0; x < resolutionX; x++) featureHeights[y, x] = Mathf.Max(0f, featureHeights[y, x]);
            }

            // Back to 0..1. For example 210 m on a 600 m tile is 0.35, and anything above the tile
            // height saturates at 1.
            for (int y = 0; y < resolutionY; y++) {
                for (int x = 0; x < resolutionX; x++) combinedHeights[y, x] = Mathf.Clamp01(featureHeights[y, x] / heightMeters);
            }

            TerrainTopologyUtils.ApplyCombinedHeightsToTerrains(combinedHeights, terrainLookup, gridSize, tileCount);
        }

        /// <summary>
        /// Applies features for one terrain. It first tries to stitch the assignment's target
        /// terrains plus currentTerrain into a grid; failing that, it edits only terrainData.
        /// </summary>
        internal static void ApplyToTerrainData(TerrainData terrainData, TerrainAssignment assignment, Terrain currentTerrain) {
            if (terrainData == null || assignment == null) return;
            List<FeatureInstanceSettings> features = assignment.Features;
            if (features == null || features.Count == 0) return;

            try {
                // Logging is wrapped in an empty catch, so any exception while building or writing
                // the message is discarded and generation continues.
                string names = string.Join(StringTable.CI(), features.Select(f => f?.TemplateName ?? StringTable.aCW()));
                TicketProcessing.Logger.LogFlagged(string.Format(StringTable.St(), features.Count, names, currentTerrain?.name ?? StringTable.Ec()), false);
            } catch {}

            // Collects each target object that carries a Terrain component, skipping duplicates,
            // so the grid covers every targeted tile and not only the one being processed.
            List<Terrain> terrainTiles = new List<Terrain>();
            if (assignment?.Targets != null) {
                foreach (TerrainTargetOperation target in assignment.Targets) {
                    Terrain terrain = target?.targetObject != null ? target.targetObject.GetComponent<Terrain>() : null;
                    if (terrain != null && !terrainTiles.Contains(terrain)) terrainTiles.Add(terrain);
                }
            }
            // The current terrain is always included, even when it is not listed among the
            // targets.
            if (currentTerrain != null && !terrainTiles.Contains(currentTerrain)) terrainTiles.Add(currentTerrain);

            // The grid path from here on mirrors ApplyToTerrains; the block below is the
            // single-terrain path.
            if (!TerrainTopologyUtils.TryBuildTerrainGrid(terrainTiles, out var terrainLookup, out var gridSize, out var tileCount, out var tileSize, out var gridOrigin)) {
                // Reads a square block whose side is the heightmap resolution, but never less than
                // 33.
                int fallbackResolution = Mathf.Max(terrainData.heightmapResolution, 33);
                float[,] singleHeights = terrainData.GetHeights(0, 0, fallbackResolution, fallbackResolution);
                float singleHeightMeters = Mathf.Max(0.0001f, terrainData.size.y);
                float[,] featureHeights = new float[fallbackResolution, fallbackResolution];
                for (int y = 0; y < fallbackResolution; y++) {
                    for (int x = 0; x < fallbackResolution; x++) featureHeights[y, x] = singleHeights[y, x] * singleHeightMeters;
                }

                // The generation input for a lone terrain comes from TerrainTopologyUtils; if it
                // cannot be built, nothing is written.
                var generationInput = TerrainTopologyUtils.BuildGenerationInput(terrainData, assignment, currentTerrain);
                if (generationInput == null) return;

                // The null-coalescing form replaces both a missing list and a null first entry
                // with default settings.
                HeightMapInstanceSettings targetHeightMapSettings = (assignment.HeightMaps != null && assignment.HeightMaps.Count > 0 ? assignment.HeightMaps[0] : null) ?? new HeightMapInstanceSettings();
                WriteHeightMapFeatures(generationInput, featureHeights, features, targetHeightMapSettings, assignment);

                for (int y = 0; y < fallbackResolution; y++) {
                    for (int x = 0; x < fallbackResolution; x++) featureHeights[y, x] = Mathf.Max(0f, featureHeights[y, x]);
                }

                // A fresh normalized array is built from the meters buffer and written at the
                // origin (0, 0) of the heightmap.
                float[,] finalHeights = new float[fallbackResolution, fallbackResolution];
                for (int y = 0; y < fallbackResolution; y++) {
                    for (int x = 0; x < fallbackResolution; x++) finalHeights[y, x] = Mathf.Clamp01(featureHeights[y, x] / singleHeightMeters);
                }
                // Only terrainData is written here; other tiles are not touched in this path.
                terrainData.SetHeights(0, 0, finalHeights);
                return;
            }

            // Same stitch, feature pass, clamp and write-back sequence as ApplyToTerrains, using
            // the tile set gathered above.
            float[,] combinedHeights = TerrainTopologyUtils.StitchHeights(terrainLookup, gridSize, tileCount);
            float heightMeters = Mathf.Max(0.0001f, tileSize.y);
            int resolutionY = combinedHeights.GetLength(0);
            int resolutionX = combinedHeights.GetLength(1);
            float[,] combinedFeatureHeights = new float[resolutionY, resolutionX];
            for (int y = 0; y < resolutionY; y++) {
                for (int x = 0; x < resolutionX; x++) combinedFeatureHeights[y, x] = combinedHeights[y, x] * heightMeters;
            }

            var combinedInput = new TerrainHeightApplier.HeightMapGenerationInput
            {
                Resolution = Mathf.Max(resolutionY, resolutionX),
                SizeX = tileSize.x * gridSize.x,
                SizeZ = tileSize.z * gridSize.y,
                HeightMeters = heightMeters,
                WorldOrigin = new Vector3(gridOrigin.x, 0f, gridOrigin.y),
                Grid = new TerrainHeightApplier.TerrainGridInfo
                {
                    HasGrid = true,
                    GridSize = gridSize,
                    TileSize = tileSize,
                    Origin = gridOrigin
                }
            };

            // Settings resolution matches the single-terrain path: first entry, else defaults.
            HeightMapInstanceSettings hmSettings = (assignment.HeightMaps != null && assignment.HeightMaps.Count > 0 ? assignment.HeightMaps[0] : null) ?? new HeightMapInstanceSettings();
            WriteHeightMapFeatures(combinedInput, combinedFeatureHeights, features, hmSettings, assignment);

            // Floors negative meters before normalizing, as in the other paths.
            for (int y = 0; y < resolutionY; y++) {
                for (int x = 0; x < resolutionX; x++) combinedFeatureHeights[y, x] = Mathf.Max(0f, combinedFeatureHeights[y, x]);
            }

            for (int y = 0; y < resolutionY; y++) {
                for (int x = 0; x < resolutionX; x++) combinedHeights[y, x] = Mathf.Clamp01(combinedFeatureHeights[y, x] / heightMeters);
            }

            // Writes the stitched result to every tile in the grid, including tiles other than
            // terrainData.
            TerrainTopologyUtils.ApplyCombinedHeightsToTerrains(combinedHeights, terrainLookup, gridSize, tileCount);
            // Logs the grid dimensions, origin, tile size and the stitched resolution (width, then
            // height).
            TicketProcessing.Logger.LogFlagged(string.Format(StringTable.SU(), gridSize, combinedInput.Grid.Origin, tileSize, combinedHeights.GetLength(1), combinedHeights.GetLength(0)), false);
        }

        /// <summary>
        /// Modifies heightMeters in place. It prepares the features, records the base height at
        /// each feature center, applies non-Flatten features, re-reads the centers for Flatten
        /// features, and then applies those.
        /// </summary>
        private static void WriteHeightMapFeatures(TerrainHeightApplier.HeightMapGenerationInput input, float[,] heightMeters, List<FeatureInstanceSettings> features, HeightMapInstanceSettings settings, TerrainAssignment assignment) {
            if (input == null || heightMeters == null || features == null || features.Count == 0) return;
            // A null settings object is replaced with defaults, so every later read of settings is
            // valid.
            settings ??= new HeightMapInstanceSettings();

            var prepared = PrepareFeatures(input, features, settings, assignment);
            if (prepared.Count == 0) return;

            // Stable sort that moves Flatten features to the end while keeping the listed order
            // among the rest.
            prepared = prepared
                .OrderBy(f => f.BlendMode == FeatureBlendMode.Flatten ? 2 : 0)
                .ToList();

            int resolutionY = heightMeters.GetLength(0);
            int resolutionX = heightMeters.GetLength(1);
            // An empty array has no pixels to modify and no center to sample.
            if (resolutionX == 0 || resolutionY == 0) return;
            // Snapshot taken before any feature runs. AdditiveFlat features therefore offset from
            // the untouched height at their center.
            float[,] baseHeights = heightMeters.Clone() as float[,];

            // Maps each normalized center to a pixel. For example Center.x 0.5 on a 513-wide grid
            // rounds to column 256, and out-of-range values clamp to the edges.
            foreach (var feature in prepared) {
                int centerPixelX = Mathf.Clamp(Mathf.RoundToInt(feature.Center.x * (resolutionX - 1)), 0, resolutionX - 1);
                int centerPixelY = Mathf.Clamp(Mathf.RoundToInt(feature.Center.y * (resolutionY - 1)), 0, resolutionY - 1);
                feature.CenterBaseHeight = baseHeights != null ? baseHeights[centerPixelY, centerPixelX] : 0f;
            }

            Vector3 size = new Vector3(input.SizeX, input.HeightMeters, input.SizeZ);
            float terrainWidth = size.x;
            float terrainDepth = size.z;
            float originXMeters = input.WorldOrigin.x;
            float originYMeters = input.WorldOrigin.z;

            // With a grid, tile size comes from the grid info; otherwise the whole input size is
            // treated as one tile.
            Vector3 tileSizeMeters = input.Grid?.HasGrid == true ? input.Grid.TileSize : new Vector3(terrainWidth, input.HeightMeters, terrainDepth);
            float tileWidthMeters = tileSizeMeters.x;
            float tileHeightMeters = tileSizeMeters.z;

            // Total width and depth are recomputed from tile size times grid count, with the
            // origin taken from the grid. These values are later used to normalize world positions
            // back to 0..1.
            if (input.Grid != null && input.Grid.HasGrid) {
                terrainWidth = tileWidthMeters * input.Grid.GridSize.x;
                terrainDepth = tileHeightMeters * input.Grid.GridSize.y;
                originXMeters = input.Grid.Origin.x;
                originYMeters = input.Grid.Origin.y;
                _ = input.Grid.GridSize;
            } else {
                terrainWidth = tileWidthMeters;
                terrainDepth = tileHeightMeters;
            }

            // Floors keep the normalization in ApplyPreparedFeatures finite for degenerate sizes.
            float denomWidth = Mathf.Max(0.0001f, terrainWidth);
            float denomDepth = Mathf.Max(0.0001f, terrainDepth);
            // Non-positive scale and noise multipliers fall back to 1, so they never zero out the
            // noise frequency.
            float heightMapScale = settings.HeightMapScale > 0f ? settings.HeightMapScale : 1f;
            _ = settings.Template;
            float noiseMultiplier = settings.NoiseScaleMultiplier > 0f ? settings.NoiseScaleMultiplier : 1f;
            // Every feature's meter offset is scaled by the 600 m constant.
            float continentStrength = HillAbsoluteOffsetMeters;

            // The split keeps the sorted order. Flatten features are applied in a second full pass
            // over the heightmap.
            var preFeatures = prepared.Where(f => f.BlendMode != FeatureBlendMode.Flatten).ToList();
            var flattenFeatures = prepared.Where(f => f.BlendMode == FeatureBlendMode.Flatten).ToList();

            ApplyPreparedFeatures(preFeatures, input, heightMeters, resolutionX, resolutionY, originXMeters, originYMeters, terrainWidth, terrainDepth, denomWidth, denomDepth, settings, heightMapScale, noiseMultiplier, continentStrength);

            // Flatten features sample their center after the first pass. A flatten patch therefore
            // levels to the height the other features already produced there, not the original
            // terrain.
            foreach (var feature in flattenFeatures) {
                int centerPixelX = Mathf.Clamp(Mathf.RoundToInt(feature.Center.x * (resolutionX - 1)), 0, resolutionX - 1);
                int centerPixelY = Mathf.Clamp(Mathf.RoundToInt(feature.Center.y * (resolutionY - 1)), 0, resolutionY - 1);
                feature.CenterBaseHeight = heightMeters[centerPixelY, centerPixelX];
            }

            // Second pass: Flatten features blend toward their freshly sampled center heights.
            ApplyPreparedFeatures(flattenFeatures, input, heightMeters, resolutionX, resolutionY, originXMeters, originYMeters, terrainWidth, terrainDepth, denomWidth, denomDepth, settings, heightMapScale, noiseMultiplier, continentStrength);
        }

        /// <summary>
        /// Resolves each usable feature entry into a PreparedFeature, filling gaps from its
        /// template defaults. Entries with no template name or no resolvable template are skipped.
        /// </summary>
        private static List<PreparedFeature> PrepareFeatures(TerrainHeightApplier.HeightMapGenerationInput input, List<FeatureInstanceSettings> features, HeightMapInstanceSettings settings, TerrainAssignment assignment) {
            var prepared = new List<PreparedFeature>();
            if (input == null || features == null || features.Count == 0) return prepared;

            // Used only for the hashed seed fallback when the assignment has no identifier.
            string seedBase = string.IsNullOrWhiteSpace(assignment.Identifier) ? StringTable.Su() : assignment.Identifier;
            // int.MinValue serves throughout as the "no seed given" marker.
            int legacySeedOverride = settings != null ? settings.SeedOverride : int.MinValue;

            for (int i = 0; i < features.Count; i++) {
                var feature = features[i];
                // Skipping keeps the index i tied to the original list, so hashed seeds do not
                // shift when earlier entries are invalid.
                if (feature == null || string.IsNullOrWhiteSpace(feature.TemplateName)) continue;

                // A feature preset supplies both the noise data and default region, strength and
                // opacity. Without one, the plain preset cache is tried, and the defaults fall
                // back to fixed values.
                TerrainFeaturePreset sampleTemplate = TerrainPresetCache.GetPreset(feature.TemplateName);
                NoiseLayerSettings template = sampleTemplate?.BuildFeatureData() ?? PresetCache.GetPreset(feature.TemplateName);
                if (template == null) continue;

                // A zero region size takes the template default, or 0.3 × 0.3 of the terrain.
                // Explicit sizes lose their sign and are clamped to 0..1.
                Vector2 regionSize = feature.RegionSize == Vector2.zero ? (sampleTemplate?.DefaultRegionSize ?? new Vector2(0.3f, 0.3f)) : new Vector2(Mathf.Clamp01(Mathf.Abs(feature.RegionSize.x)), Mathf.Clamp01(Mathf.Abs(feature.RegionSize.y)));
                Vector2 regionPosition = SanitizePosition(feature.RegionPosition);
                // A position of exactly (0.5, 0.5) is replaced with the template's default
                // position whenever a template exists.
                if (sampleTemplate != null && feature.RegionPosition == new Vector2(0.5f, 0.5f)) {
                    regionPosition = SanitizePosition(sampleTemplate.DefaultRegionPosition);
                }
                Vector2 center = regionPosition;
                // The half size is scaled by √2 so that a circular region reaches zero influence
                // exactly at the corners of the nominal square. For example a size of 0.3 gives a
                // half size of 0.15 × 1.414 ≈ 0.212.
                Vector2 halfSize = new Vector2(Mathf.Max(0.0001f, regionSize.x * 0.5f * Mathf.Sqrt(2f)), Mathf.Max(0.0001f, regionSize.y * 0.5f * Mathf.Sqrt(2f)));

                int templateSeed = sampleTemplate?.FastNoise?.Seed ?? int.MinValue;
                // Seed precedence: the feature's own override, then the template noise seed, then
                // the settings override, then a hash of seed base, layer name, center and index.
                int seed = feature.SeedOverride != int.MinValue ? feature.SeedOverride : (templateSeed != int.MinValue ? templateSeed : (legacySeedOverride != int.MinValue ? legacySeedOverride : ComputeHash(string.Format(StringTable.SV(), seedBase, template.LayerName, center.x, center.y, i))));
                // A strength approximately equal to zero means unset and takes the template
                // default or 1; negative strengths are kept and invert the offset.
                float strength = !Mathf.Approximately(feature.Strength, 0f) ? feature.Strength : (sampleTemplate?.DefaultStrength ?? 1f);
                // Non-positive opacity takes the default, and the result is clamped to 0..1.
                float opacity = feature.Opacity > 0f ? feature.Opacity : (sampleTemplate?.DefaultOpacity ?? 1f);
                opacity = Mathf.Clamp01(opacity);

                prepared.Add(new PreparedFeature
                {
                    Preset = template,
                    Center = center,
                    HalfSize = halfSize,
                    Strength = strength,
                    Opacity = opacity,
                    SeedSalt = seed,
                    Shape = ParseRegionShape(feature.RegionShape, sampleTemplate?.DefaultRegionShape),
                    InvertRegion = feature.InvertRegion,
                    BlendMode = ParseBlendMode(feature.BlendMode),
                    Style = new FeatureStyle { HeightScale = feature.StyleHeightScale },
                    CenterBaseHeight = 0f
                });
            }

            return prepared;
            
        }

        /// <summary>
        /// Returns a normalized feature value in -1..1 sampled from noise at world position (x, y).
        /// Its seed and frequency are adjusted for the feature and height-map settings.
        /// </summary>
        private static float SampleFeatureDeltaMeters(float x, float y, float tX, float tY, NoiseLayerSettings preset, float baseHeightMapScale, float noiseMultiplier, int seedSalt) {
            if (preset == null) return 0f;

            // The seed and frequency are overwritten on this settings object before sanitizing.
            FastNoiseSettings settings = preset.Noise != null ? preset.Noise.Clone() : FastNoiseSettings.CreateDefault();
            settings.Seed = seedSalt;
            // Both multipliers raise the frequency. For example a scale of 2 and a multiplier of
            // 1.5 triple the preset frequency.
            settings.Frequency *= Mathf.Max(0.0001f, baseHeightMapScale <= 0f ? 1f : baseHeightMapScale);
            settings.Frequency *= noiseMultiplier <= 0f ? 1f : noiseMultiplier;

            FastNoiseSettings sanitized = SanitizeNoiseSettings(settings);
            FastNoiseLite noise = BuildFastNoise(sanitized);
            // Maps noise from -1..1 to 0..1. For example 0.2 becomes 0.6.
            float normalized = Mathf.Clamp01((noise.GetNoise(x, y) + 1f) * 0.5f);
            float scale = Mathf.Max(0f, preset.Strength);

            // The preset strength scales the value and MaxValue shifts it. For example 0.6 × 0.5 +
            // (-0.2) = 0.1, clamped to -1..1.
            return Mathf.Clamp(normalized * scale + preset.MaxValue, -1f, 1f);
        }

        /// <summary>
        /// Forces each noise parameter into a usable range in place and returns the same object, or
        /// a default when given null.
        /// </summary>
        private static FastNoiseSettings SanitizeNoiseSettings(FastNoiseSettings settings) {
            if (settings == null) return FastNoiseSettings.CreateDefault();

            // A zero or negative frequency becomes a tiny positive one; the octave count is
            // limited to 1..16.
            settings.Frequency = Mathf.Max(0.0000001f, settings.Frequency);
            settings.Octaves = Mathf.Clamp(settings.Octaves, 1, 16);
            settings.Lacunarity = Mathf.Max(0.1f, settings.Lacunarity);
            // A non-positive gain means unset and becomes 0.5; otherwise it is clamped to 0..1.
            settings.Gain = Mathf.Clamp01(settings.Gain <= 0f ? 0.5f : settings.Gain);
            settings.WeightedStrength = Mathf.Clamp(settings.WeightedStrength, -2f, 2f);
            settings.PingPongStrength = Mathf.Max(0f, settings.PingPongStrength);
            settings.AmplitudeMeters = Mathf.Max(1f, settings.AmplitudeMeters);
            return settings;
        }

        /// <summary>
        /// Copies the sanitized settings onto a new FastNoiseLite instance seeded from
        /// settings.Seed.
        /// </summary>
        private static FastNoiseLite BuildFastNoise(FastNoiseSettings settings) {
            FastNoiseLite noise = new FastNoiseLite(settings.Seed);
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

        /// <summary>
        /// Clamps both components to 0..1 so positions stay inside the terrain's normalized area.
        /// </summary>
        private static Vector2 SanitizePosition(Vector2 position) {
            return new Vector2(Mathf.Clamp01(position.x), Mathf.Clamp01(position.y));
        }

        /// <summary>
        /// Returns 0..1 influence that is 1 at the center and fades to 0 at the region edge, with
        /// smoothstep easing.
        /// </summary>
        private static float ComputeRegionInfluence(Vector2 point, Vector2 center, Vector2 halfSize, FeatureRegionShape shape) {
            if (halfSize.x <= 0f || halfSize.y <= 0f) return 0f;

            // Distances are scaled by the half size, so 1 means the region edge along that axis.
            float normalizedX = Mathf.Abs(point.x - center.x) / halfSize.x;
            float normalizedY = Mathf.Abs(point.y - center.y) / halfSize.y;

            float influence;
            // A circle uses elliptical distance; the square shape uses the larger axis distance,
            // giving a rectangular falloff.
            if (shape == FeatureRegionShape.Circle) {
                float radius = Mathf.Sqrt(normalizedX * normalizedX + normalizedY * normalizedY);
                influence = 1f - radius;
            } else {
                influence = 1f - Mathf.Max(normalizedX, normalizedY);
            }

            influence = Mathf.Clamp01(influence);
            // Smoothstep easing. For example a raw influence of 0.5 stays 0.5, while 0.75 becomes
            // 0.84375.
            return influence * influence * (3f - 2f * influence);
        }

        /// <summary>
        /// Maps a shape name to a region shape: only the three names checked below give Square, and
        /// every other value gives Circle.
        /// </summary>
        private static FeatureRegionShape ParseRegionShape(string value, string fallback = null) {
            string resolved = string.IsNullOrWhiteSpace(value) ? fallback : value;
            // An empty value takes the fallback, then StringTable.Sv() if both are blank. Names
            // are trimmed and lower-cased before comparison.
            resolved = string.IsNullOrWhiteSpace(resolved) ? StringTable.Sv() : resolved.Trim().ToLowerInvariant();

            if (resolved == StringTable.SW() || resolved == StringTable.Sw() || resolved == StringTable.SX()) {
                return FeatureRegionShape.Square;
            }
            return FeatureRegionShape.Circle;
        }

        /// <summary>
        /// Maps a blend-mode name to a FeatureBlendMode after trimming, lower-casing and stripping
        /// three substrings. Any unmatched value gives Add.
        /// </summary>
        private static FeatureBlendMode ParseBlendMode(string value) {
            string normalized = value?.Trim().ToLowerInvariant();
            if (!string.IsNullOrEmpty(normalized)) {
                // Stripping lets several spellings of one mode compare equal to the same key.
                normalized = normalized.Replace(StringTable.BM(), string.Empty).Replace(StringTable.Ov(), string.Empty).Replace(StringTable.Hg(), string.Empty);
            }

            if (normalized == StringTable.Sx()) return FeatureBlendMode.Merge;
            if (normalized == StringTable.SY()) return FeatureBlendMode.Flatten;
            if (normalized == StringTable.Sy() || normalized == StringTable.SZ()) return FeatureBlendMode.Minimum;
            if (normalized == StringTable.Sz() || normalized == StringTable.sA()) return FeatureBlendMode.Subtract;
            if (normalized == StringTable.sa() || normalized == StringTable.sB() || normalized == StringTable.sb()) return FeatureBlendMode.AdditiveFlat;
            // Add is the default for null, empty or unrecognized names.
            return FeatureBlendMode.Add;
        }

        /// <summary>
        /// Applies the per-feature height scale to a sample. Negative samples become 0, so
        /// Subtract-style lowering comes only from the blend mode, not from the sample.
        /// </summary>
        private static float ApplyFeatureStylingMeters(float baseMeters, HeightMapInstanceSettings settings, FeatureStyle style) {
            // For example a sample of -0.3 becomes 0 and a sample of 0.4 stays 0.4.
            float normalized = Mathf.Clamp01(baseMeters);

            // A NaN style scale means unset and defers to the height-map settings, or to 1 when
            // none exist; any non-positive result is also treated as 1.
            float styleHeightScale = style != null && !float.IsNaN(style.HeightScale) ? style.HeightScale : (settings != null ? settings.HeightScale : 1f);
            if (styleHeightScale <= 0f) styleHeightScale = 1f;

            return normalized * styleHeightScale;
        }

        /// <summary>
        /// Deterministic 31-multiplier string hash starting from 17, with overflow allowed to wrap.
        /// Null or empty input returns 17.
        /// </summary>
        internal static int ComputeHash(string value) {
            int hash = 17;
            if (string.IsNullOrEmpty(value)) return hash;
            unchecked {
                // For example "ab" hashes to (17 × 31 + 97) × 31 + 98 = 19442.
                foreach (char c in value) hash = hash * 31 + c;
            }
            return hash;
        }

        /// <summary>
        /// Resolved, ready-to-apply form of one feature entry, produced by PrepareFeatures and read
        /// by ApplyPreparedFeatures.
        /// </summary>
        [Serializable]
        private sealed class PreparedFeature
        {
            /// <summary>
            /// Noise layer sampled for this feature's offset.
            /// </summary>
            internal NoiseLayerSettings Preset;
            /// <summary>
            /// Region center in normalized 0..1 terrain coordinates.
            /// </summary>
            internal Vector2 Center;
            /// <summary>
            /// Normalized half extents, already scaled by √2 and at least 0.0001.
            /// </summary>
            internal Vector2 HalfSize;
            /// <summary>
            /// Multiplier on the styled noise value; a negative value lowers terrain under Add.
            /// </summary>
            internal float Strength;
            /// <summary>
            /// Peak blend weight, 0..1, multiplied by the region falloff.
            /// </summary>
            internal float Opacity;
            /// <summary>
            /// Final noise seed chosen by the precedence in PrepareFeatures.
            /// </summary>
            internal int SeedSalt;
            /// <summary>
            /// Shape of the region falloff.
            /// </summary>
            internal FeatureRegionShape Shape;
            /// <summary>
            /// When true, influence is highest outside the region and zero at its center.
            /// </summary>
            internal bool InvertRegion;
            /// <summary>
            /// Decides how the sampled offset combines with the existing height.
            /// </summary>
            internal FeatureBlendMode BlendMode;
            /// <summary>
            /// Carries the per-feature height scale; NaN means unset.
            /// </summary>
            internal FeatureStyle Style;
            /// <summary>
            /// Height in meters at the center pixel: pre-feature for non-Flatten features,
            /// post-first-pass for Flatten.
            /// </summary>
            internal float CenterBaseHeight;
        }

        /// <summary>
        /// Per-feature styling options read by ApplyFeatureStylingMeters.
        /// </summary>
        [Serializable]
        private sealed class FeatureStyle
        {
            /// <summary>
            /// NaN marks "not set", letting a real value of 0 still be distinguished from unset
            /// before the non-positive fallback.
            /// </summary>
            internal float HeightScale = float.NaN;
        }

        /// <summary>
        /// Region falloff shapes recognized by ComputeRegionInfluence.
        /// </summary>
        [Serializable]
        private enum FeatureRegionShape
        {
            Circle,
            Square
        }

        /// <summary>
        /// How a feature's value combines with the current height before the influence-weighted
        /// lerp.
        /// </summary>
        [Serializable]
        private enum FeatureBlendMode
        {
            /// <summary>
            /// Adds the offset to the existing height.
            /// </summary>
            Add,
            /// <summary>
            /// Keeps the higher of the existing height and the offset.
            /// </summary>
            Merge,
            /// <summary>
            /// Pulls heights toward the feature's center height.
            /// </summary>
            Flatten,
            /// <summary>
            /// Keeps the lower of the existing height and the offset.
            /// </summary>
            Minimum,
            /// <summary>
            /// Lowers the existing height by the offset.
            /// </summary>
            Subtract,
            /// <summary>
            /// Targets the pre-feature center height plus the offset, ignoring the local height
            /// apart from the blend.
            /// </summary>
            AdditiveFlat
        }

        /// <summary>
        /// Visits every pixel and applies each prepared feature in list order. Each feature blends
        /// into the result left by the previous one, weighted by opacity times region falloff.
        /// </summary>
        private static void ApplyPreparedFeatures(List<PreparedFeature> prepared, TerrainHeightApplier.HeightMapGenerationInput input, float[,] heightMeters, int resolutionX, int resolutionY, float originXMeters, float originYMeters, float terrainWidth, float terrainDepth, float denomWidth, float denomDepth, HeightMapInstanceSettings settings, float heightMapScale, float noiseMultiplier, float continentStrength) {
            if (prepared == null || prepared.Count == 0) return;

            for (int y = 0; y < resolutionY; y++) {
                // Pixel fractions 0..1 across the grid; a one-pixel axis maps to 0.
                float v = resolutionY > 1 ? (float)y / (resolutionY - 1) : 0f;
                for (int x = 0; x < resolutionX; x++) {
                    float u = resolutionX > 1 ? (float)x / (resolutionX - 1) : 0f;

                    // World position in meters, used both for the noise lookup and, after
                    // normalizing, for the region test.
                    float worldX = input.WorldOrigin.x + u * terrainWidth;
                    float worldY = input.WorldOrigin.z + v * terrainDepth;

                    foreach (var feature in prepared) {
                        // For the inputs built in this file the origins match, so normU equals u;
                        // the clamp keeps points inside 0..1.
                        float normU = Mathf.Clamp01((worldX - originXMeters) / denomWidth);
                        float normV = Mathf.Clamp01((worldY - originYMeters) / denomDepth);
                        float regionFactor = ComputeRegionInfluence(new Vector2(normU, normV), feature.Center, feature.HalfSize, feature.Shape);
                        if (feature.InvertRegion) {
                            regionFactor = 1f - regionFactor;
                        }
                        // Pixels with no influence are skipped, which also avoids sampling noise
                        // there.
                        float influence = feature.Opacity * Mathf.Clamp01(regionFactor);
                        if (influence <= 0f) continue;

                        // Noise is sampled per feature and per pixel using world meters, so
                        // neighbouring tiles in a grid line up.
                        float meters = SampleFeatureDeltaMeters(worldX, worldY, u, v, feature.Preset, heightMapScale, noiseMultiplier, feature.SeedSalt);
                        float scaled = ApplyFeatureStylingMeters(meters, settings, feature.Style);
                        // For example a styled value of 0.1 with strength 1 gives 60 m.
                        float baseValue = scaled * feature.Strength * continentStrength;

                        // Flatten ignores the noise value and uses the stored center height as its
                        // target.
                        if (feature.BlendMode == FeatureBlendMode.Flatten) {
                            baseValue = feature.CenterBaseHeight;
                        }

                        float existing = heightMeters[y, x];
                        float candidate;

                        // The candidate is the full-strength result; the lerp below softens it
                        // toward the existing height.
                        switch (feature.BlendMode) {
                            case FeatureBlendMode.Merge:
                                candidate = Mathf.Max(existing, baseValue);
                                break;
                            case FeatureBlendMode.Flatten:
                                candidate = baseValue;
                                break;
                            case FeatureBlendMode.Minimum:
                                candidate = Mathf.Min(existing, baseValue);
                                break;
                            case FeatureBlendMode.Subtract:
                                candidate = existing - baseValue;
                                break;
                            case FeatureBlendMode.AdditiveFlat:
                                // Offsets from the center's pre-feature height, so a plateau forms
                                // at a constant level rather than following local bumps.
                                candidate = feature.CenterBaseHeight + baseValue;
                                break;
                            default:
                                candidate = existing + baseValue;
                                break;
                        }

                        // For example existing 150 m, candidate 210 m and influence 0.5 give 180
                        // m.
                        heightMeters[y, x] = Mathf.Lerp(existing, candidate, Mathf.Clamp01(influence));
                    }
                }
            }
        }
    }
}
