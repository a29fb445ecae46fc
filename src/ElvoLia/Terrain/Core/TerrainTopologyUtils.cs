/*
 * Holds the serializable records for a terrain playground (height, erosion and feature presets,
 * texture layers, undo snapshots) and static helpers that arrange Unity terrains into a grid and
 * edit their heightmaps. TryBuildTerrainGrid gives each terrain an integer cell from its world
 * position. StitchHeights and ApplyCombinedHeightsToTerrains use those cells to copy tiles into
 * one combined heightmap and back, with adjacent tiles sharing one row or column of samples.
 * SmoothHeightsAcrossBorders uses the same cells to make seam samples equal on both sides. Height
 * arrays move between 2D [row, column] form and flat row-major form through ExpandHeights and
 * FlattenHeights, and ResampleHeightArray rescales them bilinearly. RunWorldKitHydraulicErosion
 * clamps its settings in place and feeds them, one erosion layer per pass, to a WorldKit
 * height-map builder, while ScaleErosionToWorld and CloneErosionSettings derive adjusted copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ElvoLia.NimbleModifications;
using ElvoLia.Interactors;
using App.Config;
using Execution;
using WorldKit.api.procedural.Builders;
using WorldKit.api.procedural.Layers;
using Newtonsoft.Json;

namespace ElvoLia.Terrain.Core
{
    internal static class TerrainTopologyUtils
    {
        /// <summary>
        /// Shared Json.NET settings for the records below: reference loops are skipped instead of
        /// throwing, null members are omitted, and output is indented. A field that was null when
        /// saved is absent from the JSON, so it keeps its field-initializer value when read back.
        /// </summary>
        internal static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.Indented,
        };

        /// <summary>
        /// Each JsonProperty name carries a class suffix, so JSON keys stay distinct across types.
        /// Renaming a C# field leaves saved JSON readable, but changing a PropertyName stops
        /// earlier JSON from loading into that field. SerializeField lets Unity serialize the same
        /// fields. The default Seed here is 0, while BuildDefaultHeightPreset sets 1337.
        /// </summary>
        [Serializable]
        internal class HeightPresetDto
        {
            [JsonProperty(PropertyName = "Name_HPD")]
            [SerializeField] public string Name = "NewPreset";
            [JsonProperty(PropertyName = "FastNoise_HPD")]
            [SerializeField] public FastNoiseSettings FastNoise = FastNoiseSettings.CreateDefault();
            [JsonProperty(PropertyName = "HeightMultiplier_HPD")]
            [SerializeField] public float HeightMultiplier = 1f;
            [JsonProperty(PropertyName = "LakeStrength_HPD")]
            [SerializeField] public float LakeStrength = 0f;
            [JsonProperty(PropertyName = "Seed_HPD")]
            [SerializeField] public int Seed;
        }

        /// <summary>
        /// Snapshot of the playground editor: preset lists, placed features, texture layers,
        /// erosion settings, foldout flags and terrain grid dimensions. Selections are stored both
        /// as an index and as a preset name, and this class does not check that the two agree, so
        /// restoring code must decide which one wins.
        /// </summary>
        [Serializable]
        internal class PlaygroundUndoState
        {
            [JsonProperty(PropertyName = "HeightPresets_PUS")]
            [SerializeField] public List<HeightPresetDto> HeightPresets;
            [JsonProperty(PropertyName = "FeaturePresets_PUS")]
            [SerializeField] public List<TerrainFeaturePreset> FeaturePresets;
            [JsonProperty(PropertyName = "FeatureInstances_PUS")]
            [SerializeField] public List<FeatureInstanceEditorEntry> FeatureInstances;
            [JsonProperty(PropertyName = "TextureLayers_PUS")]
            [SerializeField] public List<TextureLayerEditorEntry> TextureLayers;
            [JsonProperty(PropertyName = "SelectedHeightIndex_PUS")]
            [SerializeField] public int SelectedHeightIndex;
            [JsonProperty(PropertyName = "SelectedFeatureIndex_PUS")]
            [SerializeField] public int SelectedFeatureIndex;
            [JsonProperty(PropertyName = "SelectedHeightPresetName_PUS")]
            [SerializeField] public string SelectedHeightPresetName;
            [JsonProperty(PropertyName = "SelectedFeaturePresetName_PUS")]
            [SerializeField] public string SelectedFeaturePresetName;
            [JsonProperty(PropertyName = "ErosionPresets_PUS")]
            [SerializeField] public List<ErosionPresetDto> ErosionPresets;
            [JsonProperty(PropertyName = "SelectedErosionPresetIndex_PUS")]
            [SerializeField] public int SelectedErosionPresetIndex;
            [JsonProperty(PropertyName = "ErosionSettings_PUS")]
            [SerializeField] public HydraulicErosionSettings ErosionSettings;
            [JsonProperty(PropertyName = "ErosionFoldout_PUS")]
            [SerializeField] public bool ErosionFoldout;
            [JsonProperty(PropertyName = "SmoothingFoldout_PUS")]
            [SerializeField] public bool SmoothingFoldout;
            [JsonProperty(PropertyName = "ApplyToConnectedTerrains_PUS")]
            [SerializeField] public bool ApplyToConnectedTerrains;
            [JsonProperty(PropertyName = "TerrainGridColumns_PUS")]
            [SerializeField] public int TerrainGridColumns;
            [JsonProperty(PropertyName = "TerrainGridRows_PUS")]
            [SerializeField] public int TerrainGridRows;
        }

        /// <summary>
        /// The field initializers differ from BuildDefaultErosionSettings (ParticleCount 65536 vs
        /// 153600, MaxLifetime 30 vs 120, Inertia 0.1 vs 0.03), so a plain constructor and the
        /// factory give different presets. SanitizeErosionSettings bounds every field of this
        /// class.
        /// </summary>
        [Serializable]
        internal class HydraulicErosionSettings
        {
            [JsonProperty(PropertyName = "ParticleCount_HES")]
            [SerializeField] public int ParticleCount = 65536;
            [JsonProperty(PropertyName = "Passes_HES")]
            [SerializeField] public int Passes = 1;
            [JsonProperty(PropertyName = "MaxLifetime_HES")]
            [SerializeField] public int MaxLifetime = 30;
            [JsonProperty(PropertyName = "Inertia_HES")]
            [SerializeField] public float Inertia = 0.1f;
            [JsonProperty(PropertyName = "StartSpeed_HES")]
            [SerializeField] public float StartSpeed = 2f;
            [JsonProperty(PropertyName = "StartWater_HES")]
            [SerializeField] public float StartWater = 1f;
            [JsonProperty(PropertyName = "SedimentCapacityFactor_HES")]
            [SerializeField] public float SedimentCapacityFactor = 4f;
            [JsonProperty(PropertyName = "MinSedimentCapacity_HES")]
            [SerializeField] public float MinSedimentCapacity = 0.01f;
            [JsonProperty(PropertyName = "ErosionSpeed_HES")]
            [SerializeField] public float ErosionSpeed = 0.3f;
            [JsonProperty(PropertyName = "EvaporateSpeed_HES")]
            [SerializeField] public float EvaporateSpeed = 0.01f;
            [JsonProperty(PropertyName = "DepositSpeed_HES")]
            [SerializeField] public float DepositSpeed = 0.3f;
            [JsonProperty(PropertyName = "MacroDownscaleFactor_HES")]
            [SerializeField] public int MacroDownscaleFactor = 4;
            [JsonProperty(PropertyName = "DetailBlend_HES")]
            [SerializeField] public float DetailBlend = 0.5f;
            [JsonProperty(PropertyName = "SpikeSmoothIterations_HES")]
            [SerializeField] public int SpikeSmoothIterations = 2;
            [JsonProperty(PropertyName = "SpikeSmoothThreshold_HES")]
            [SerializeField] public float SpikeSmoothThreshold = 0.02f;
            [JsonProperty(PropertyName = "SpikeSmoothStrength_HES")]
            [SerializeField] public float SpikeSmoothStrength = 0.5f;
        }

        /// <summary>
        /// Its Settings start from BuildDefaultErosionSettings, not from the
        /// HydraulicErosionSettings field initializers.
        /// </summary>
        [Serializable]
        internal class ErosionPresetDto
        {
            [JsonProperty(PropertyName = "Name_EPD")]
            [SerializeField] public string Name = "Preset";
            [JsonProperty(PropertyName = "Settings_EPD")]
            [SerializeField] public HydraulicErosionSettings Settings = BuildDefaultErosionSettings();
        }

        /// <summary>
        /// Each map is stored both as an asset string and as a path string. The height and slope
        /// ranges default to the span 0 to 1 (Min 0, Max 1).
        /// </summary>
        [Serializable]
        internal class TextureLayerEditorEntry
        {
            [JsonProperty(PropertyName = "TextureAsset_TLE")]
            [SerializeField] public string TextureAsset;
            [JsonProperty(PropertyName = "TextureAssetPath_TLE")]
            [SerializeField] public string TextureAssetPath;
            [JsonProperty(PropertyName = "NormalAsset_TLE")]
            [SerializeField] public string NormalAsset;
            [JsonProperty(PropertyName = "NormalAssetPath_TLE")]
            [SerializeField] public string NormalAssetPath;
            [JsonProperty(PropertyName = "RoughnessAsset_TLE")]
            [SerializeField] public string RoughnessAsset;
            [JsonProperty(PropertyName = "RoughnessAssetPath_TLE")]
            [SerializeField] public string RoughnessAssetPath;
            [JsonProperty(PropertyName = "DisplacementAsset_TLE")]
            [SerializeField] public string DisplacementAsset;
            [JsonProperty(PropertyName = "DisplacementAssetPath_TLE")]
            [SerializeField] public string DisplacementAssetPath;
            [JsonProperty(PropertyName = "MinHeight_TLE")]
            [SerializeField] public float MinHeight;
            [JsonProperty(PropertyName = "MinSlope_TLE")]
            [SerializeField] public float MinSlope;
            [JsonProperty(PropertyName = "ConcavityBias_TLE")]
            [SerializeField] public float ConcavityBias;
            [JsonProperty(PropertyName = "Name_TLE")]
            [SerializeField] public string Name = "Texture";
            [JsonProperty(PropertyName = "MaxHeight_TLE")]
            [SerializeField] public float MaxHeight = 1f;
            [JsonProperty(PropertyName = "MaxSlope_TLE")]
            [SerializeField] public float MaxSlope = 1f;
        }

        /// <summary>
        /// SeedOverride is nullable, and under SerializerSettings a null override is left out of
        /// the JSON. The region defaults to a size of 0.3 by 0.3 at (0.5, 0.5). Shape and blend
        /// mode are plain strings ("circle" and "add" by default), so this type does not reject
        /// unknown values.
        /// </summary>
        [Serializable]
        internal class FeatureInstanceEditorEntry
        {
            [JsonProperty(PropertyName = "PresetName_FIE")]
            [SerializeField] public string PresetName;
            [JsonProperty(PropertyName = "SeedOverride_FIE")]
            [SerializeField] public int? SeedOverride;
            [JsonProperty(PropertyName = "RegionPosition_FIE")]
            [SerializeField] public Vector2 RegionPosition = new Vector2(0.5f, 0.5f);
            [JsonProperty(PropertyName = "RegionSize_FIE")]
            [SerializeField] public Vector2 RegionSize = new Vector2(0.3f, 0.3f);
            [JsonProperty(PropertyName = "Strength_FIE")]
            [SerializeField] public float Strength = 1f;
            [JsonProperty(PropertyName = "Opacity_FIE")]
            [SerializeField] public float Opacity = 1f;
            [JsonProperty(PropertyName = "RegionShape_FIE")]
            [SerializeField] public string RegionShape = "circle";
            [JsonProperty(PropertyName = "BlendMode_FIE")]
            [SerializeField] public string BlendMode = "add";
        }

        /// <summary>
        /// Compares each axis against an inclusive absolute tolerance, not the vector distance.
        /// With a tolerance of 0.01, (100, 50, 100) and (100.005, 50, 99.995) count as equal.
        /// </summary>
        internal static bool ApproximatelyEqual(Vector3 a, Vector3 b, float tolerance)
        {
            return Mathf.Abs(a.x - b.x) <= tolerance && Mathf.Abs(a.y - b.y) <= tolerance && Mathf.Abs(a.z - b.z) <= tolerance;
        }

        /// <summary>
        /// Builds one heightmap of (columns*(tileRes-1)+1) by (rows*(tileRes-1)+1) samples, indexed
        /// [z, x] like TerrainData.GetHeights, where neighbouring tiles overlap by one row or
        /// column. Example: a 2 by 1 grid at tileRes 513 gives 513 rows by 1025 columns, and tile
        /// (1,0) starts at column 512, which is also tile (0,0)'s last column. A shared sample
        /// keeps the value of whichever tile is enumerated last. Cells without a terrain stay 0.
        /// </summary>
        internal static float[,] StitchHeights(Dictionary<UnityEngine.Terrain, Vector2Int> coords, Vector2Int gridSize, int tileRes)
        {
            int width = (gridSize.x * (tileRes - 1)) + 1;
            int height = (gridSize.y * (tileRes - 1)) + 1;
            var combined = new float[height, width];
            foreach (var kvp in coords)
            {
                var terrainInstance = kvp.Key;
                // Null or dataless terrains are skipped, so their area of the combined map stays
                // zero.
                if (terrainInstance == null || terrainInstance.terrainData == null)
                    continue;
                Vector2Int coord = kvp.Value;
                int xBase = coord.x * (tileRes - 1);
                int yBase = coord.y * (tileRes - 1);
                // Every cell in coords must lie inside gridSize and tileRes must not exceed the
                // terrain's heightmap resolution, otherwise these reads and writes go out of
                // bounds; TryBuildTerrainGrid output meets both.
                var heights = terrainInstance.terrainData.GetHeights(0, 0, tileRes, tileRes);
                for (int y = 0; y < tileRes; y++)
                {
                    for (int x = 0; x < tileRes; x++)
                    {
                        combined[yBase + y, xBase + x] = heights[y, x];
                    }
                }
            }
            return combined;
        }

        /// <summary>
        /// Makes adjacent tiles agree on their shared border samples by raising each pair to the
        /// higher value, then settles the corners where up to four tiles meet. Heights are read
        /// once into heightCache, edited in memory and written back at the end, so each terrain
        /// gets one SetHeights call. With fewer than two usable terrains, or terrains that differ
        /// in size or resolution, nothing changes.
        /// </summary>
        internal static void SmoothHeightsAcrossBorders(List<UnityEngine.Terrain> terrains)
        {
            if (terrains == null || terrains.Count < 2)
                return;
            // Distinct drops repeated references, so one terrain is not given two cells or blended
            // with itself.
            var activeTerrains = terrains.Where(t => t != null && t.terrainData != null).Distinct().ToList();
            if (activeTerrains.Count < 2)
                return;
            if (!TryBuildTerrainGrid(activeTerrains, out var coords, out var gridSize, out var tileRes, out var tileSize, out var origin))
                return;
            // The last sample row and column of a tile, which is the seam shared with the next
            // tile.
            int lastIndex = tileRes - 1;
            // Reverse map from cell to terrain for the neighbour lookups. ToDictionary throws if
            // two terrains round to the same cell.
            var lookup = coords.ToDictionary(kvp => kvp.Value, kvp => kvp.Key);
            var heightCache = new Dictionary<UnityEngine.Terrain, float[,]>();
            foreach (var terrainInstance in coords.Keys)
            {
                var data = terrainInstance.terrainData;
                if (data == null)
                    continue;
                // The arrays are edited in place through this cache. The corner tuples further
                // down hold references to these same arrays, so their writes land here too.
                heightCache[terrainInstance] = data.GetHeights(0, 0, tileRes, tileRes);
            }
            foreach (var kvp in coords)
            {
                var terrain = kvp.Key;
                if (terrain == null || !heightCache.TryGetValue(terrain, out var heights))
                    continue;
                Vector2Int coord = kvp.Value;
                // Only right and top neighbours are visited, so each shared edge is blended once.
                // Heights are [z, x], so the right seam is column lastIndex against the
                // neighbour's column 0.
                var neighborRight = new Vector2Int(coord.x + 1, coord.y);
                if (lookup.TryGetValue(neighborRight, out var rightTerrain) && heightCache.TryGetValue(rightTerrain, out var rightHeights))
                {
                    for (int z = 0; z < tileRes; z++)
                    {
                        // The corner sample can be raised twice, once by the right seam and once
                        // by the top seam. The diagonal tile's corner is matched in a later pass.
                        float blended = Math.Max(heights[z, lastIndex], rightHeights[z, 0]);
                        heights[z, lastIndex] = blended;
                        rightHeights[z, 0] = blended;
                    }
                }
                // The top seam is row lastIndex against the neighbour's row 0. Taking the maximum
                // means seams can only rise: 0.2 on one side and 0.35 on the other become 0.35 on
                // both.
                var neighborTop = new Vector2Int(coord.x, coord.y + 1);
                if (lookup.TryGetValue(neighborTop, out var topTerrain) && heightCache.TryGetValue(topTerrain, out var topHeights))
                {
                    for (int x = 0; x < tileRes; x++)
                    {
                        float blended = Math.Max(heights[lastIndex, x], topHeights[0, x]);
                        heights[lastIndex, x] = blended;
                        topHeights[0, x] = blended;
                    }
                }
            }
            // Each junction of up to four tiles is set to the highest of its corner samples, so
            // diagonal tiles match as well.
            foreach (var junction in coords.Values.SelectMany(c => new[] { c, c + Vector2Int.right, c + Vector2Int.up, c + Vector2Int.one }).Distinct().ToList())
            {
                // For junction J, the tile at J-(1,1) gives its [lastIndex, lastIndex] sample,
                // (J.x, J.y-1) gives [lastIndex, 0], (J.x-1, J.y) gives [0, lastIndex] and J
                // itself gives [0, 0]. Each junction is a corner of the tile that produced it, so
                // the list always has at least one entry and Max below never runs on an empty
                // list.
                var corners = new List<(float[,] heights, int z, int x)>();
                for (int dz = 0; dz < 2; dz++)
                {
                    for (int dx = 0; dx < 2; dx++)
                    {
                        if (lookup.TryGetValue(new Vector2Int(junction.x - 1 + dx, junction.y - 1 + dz), out var cornerTerrain) && heightCache.TryGetValue(cornerTerrain, out var cornerHeights))
                            corners.Add((cornerHeights, dz == 0 ? lastIndex : 0, dx == 0 ? lastIndex : 0));
                    }
                }

                // Peak of one to four corner samples. A lone outer corner is just rewritten with
                // its own value.
                float peak = corners.Max(c => c.heights[c.z, c.x]);
                foreach (var corner in corners)
                    corner.heights[corner.z, corner.x] = peak;
            }
            foreach (var terrainInstance in coords.Keys)
            {
                if (terrainInstance == null || !heightCache.TryGetValue(terrainInstance, out var heights))
                    continue;
                var data = terrainInstance.terrainData;
                // Tiles are written only after every seam and junction pass, because a later
                // neighbour's pass can still change this tile's border samples.
                data.SetHeights(0, 0, heights);
                ObjectUtility.MarkDirty(data, false);
            }
        }

        /// <summary>
        /// Assigns each terrain an integer cell from its offset against the lowest x and z among
        /// the terrains. terrains[0] sets the required resolution and size, and any null terrain,
        /// missing data, or mismatch returns false. On false the out values may be partly filled,
        /// because coords can hold cells assigned before the failing terrain, so use them only on
        /// true. gridSize is the largest cell plus one per axis, and empty cells are allowed.
        /// </summary>
        internal static bool TryBuildTerrainGrid(List<UnityEngine.Terrain> terrains, out Dictionary<UnityEngine.Terrain, Vector2Int> coords, out Vector2Int gridSize, out int tileRes, out Vector3 tileSize, out Vector2 origin)
        {
            coords = new Dictionary<UnityEngine.Terrain, Vector2Int>();
            gridSize = Vector2Int.zero;
            tileRes = 0;
            tileSize = Vector3.zero;
            origin = Vector2.zero;
            if (terrains == null || terrains.Count == 0)
                return false;
            var baseTerrain = terrains[0];
            if (baseTerrain == null || baseTerrain.terrainData == null)
                return false;
            tileRes = baseTerrain.terrainData.heightmapResolution;
            tileSize = baseTerrain.terrainData.size;
            // terrains[0] was checked to be non-null, so the filtered sequence has at least one
            // item and Min does not throw.
            float minX = terrains.Where(t => t != null).Min(t => t.transform.position.x);
            float minZ = terrains.Where(t => t != null).Min(t => t.transform.position.z);
            origin = new Vector2(minX, minZ);
            int maxX = 0;
            int maxZ = 0;
            foreach (var terrain in terrains)
            {
                if (terrain == null || terrain.terrainData == null)
                    return false;
                // Resolution must match exactly, while size matches per axis within 0.01.
                if (terrain.terrainData.heightmapResolution != tileRes || !ApproximatelyEqual(terrain.terrainData.size, tileSize, 0.01f))
                {
                    TicketProcessing.Logger.LogDetail("Biome Playground: All terrains must share the same size and heightmap resolution.");
                    return false;
                }
                Vector3 position = terrain.transform.position;
                // Example: with tileSize.x 1000 and minX -1000, a terrain at x 1000 gives
                // 2000/1000 = 2, so column 2. Rounding absorbs small offsets: an offset of 1400
                // gives 1.4, so column 1. A zero tile size puts every terrain in cell 0 on that
                // axis.
                float normalizedX = tileSize.x > 0 ? (position.x - minX) / tileSize.x : 0f;
                float normalizedZ = tileSize.z > 0 ? (position.z - minZ) / tileSize.z : 0f;
                int gridX = Mathf.RoundToInt(normalizedX);
                int gridZ = Mathf.RoundToInt(normalizedZ);
                // Terrains that round to the same cell both get that value here.
                coords[terrain] = new Vector2Int(gridX, gridZ);
                maxX = Mathf.Max(maxX, gridX);
                maxZ = Mathf.Max(maxZ, gridZ);
            }
            gridSize = new Vector2Int(maxX + 1, maxZ + 1);
            return true;
        }

        /// <summary>
        /// Inverse of StitchHeights: copies each tile's tileRes by tileRes window out of the
        /// combined map and writes it to the terrain. Neighbours read the same overlapping row or
        /// column, so their shared border samples come out identical. combined must cover the
        /// StitchHeights layout for these cells.
        /// </summary>
        internal static void ApplyCombinedHeightsToTerrains(float[,] combined, Dictionary<UnityEngine.Terrain, Vector2Int> coords, Vector2Int gridSize, int tileRes)
        {
            foreach (var kvp in coords)
            {
                var terrainInstance = kvp.Key;
                if (terrainInstance == null || terrainInstance.terrainData == null)
                    continue;
                Vector2Int coord = kvp.Value;
                int xBase = coord.x * (tileRes - 1);
                int yBase = coord.y * (tileRes - 1);
                var region = new float[tileRes, tileRes];
                for (int y = 0; y < tileRes; y++)
                {
                    for (int x = 0; x < tileRes; x++)
                    {
                        region[y, x] = combined[yBase + y, xBase + x];
                    }
                }
                terrainInstance.terrainData.SetHeights(0, 0, region);
                ObjectUtility.MarkDirty(terrainInstance.terrainData, false);
            }
        }

        /// <summary>
        /// Bilinear resample that maps corners to corners: destination index i lands at
        /// i/(dst-1)*(src-1) in the source. Example: resizing width 3 to width 5 puts x=1 at 0.5,
        /// halfway between source columns 0 and 1, and the last destination column lands on the
        /// last source column. Null, empty or non-positive sizes give a 0 by 0 array. A destination
        /// size of 1 on an axis samples only the first source row or column.
        /// </summary>
        internal static float[,] ResampleHeightArray(float[,] src, int dstWidth, int dstHeight)
        {
            if (src == null || src.Length == 0 || dstWidth <= 0 || dstHeight <= 0)
                return new float[0, 0];
            int srcHeight = src.GetLength(0);
            int srcWidth = src.GetLength(1);
            float sampleScaleX = srcWidth - 1;
            float sampleScaleY = srcHeight - 1;
            float targetScaleX = dstWidth - 1;
            float targetScaleY = dstHeight - 1;
            var dest = new float[dstHeight, dstWidth];
            for (int y = 0; y < dstHeight; y++)
            {
                float sampleY = (targetScaleY > 0f ? y / targetScaleY : 0f) * sampleScaleY;
                int y0 = Mathf.FloorToInt(sampleY);
                // The upper neighbour is clamped so the final row, where the fraction is 0, does
                // not read past the array.
                int y1 = Mathf.Min(y0 + 1, srcHeight - 1);
                float ty = sampleY - y0;
                for (int x = 0; x < dstWidth; x++)
                {
                    float sampleX = (targetScaleX > 0f ? x / targetScaleX : 0f) * sampleScaleX;
                    int x0 = Mathf.FloorToInt(sampleX);
                    int x1 = Mathf.Min(x0 + 1, srcWidth - 1);
                    float tx = sampleX - x0;
                    float h00 = src[y0, x0];
                    float h10 = src[y0, x1];
                    float h01 = src[y1, x0];
                    float h11 = src[y1, x1];
                    float h0 = Mathf.Lerp(h00, h10, tx);
                    float h1 = Mathf.Lerp(h01, h11, tx);
                    dest[y, x] = Mathf.Lerp(h0, h1, ty);
                }
            }
            return dest;
        }

        /// <summary>
        /// Square-only wrapper: reads the flat row-major array as srcResolution by srcResolution,
        /// resamples it to dstResolution squared and flattens it again. ExpandHeights pads short
        /// input with zeros and ignores extra values.
        /// </summary>
        internal static float[] ResampleHeightArray(float[] src, int srcResolution, int dstResolution)
        {
            var expanded = ExpandHeights(src, srcResolution, srcResolution);
            var resized = ResampleHeightArray(expanded, dstResolution, dstResolution);
            return FlattenHeights(resized);
        }

        /// <summary>
        /// Row-major order, index = y*width + x, which is the layout ExpandHeights reads back.
        /// </summary>
        internal static float[] FlattenHeights(float[,] heights)
        {
            int height = heights.GetLength(0);
            int width = heights.GetLength(1);
            var flat = new float[width * height];
            int index = 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    flat[index++] = heights[y, x];
                }
            }
            return flat;
        }

        /// <summary>
        /// Fills the array row by row from the flat row-major input. Positions past the end of
        /// heights become 0, and values beyond width*height are not read, so a length mismatch does
        /// not throw.
        /// </summary>
        internal static float[,] ExpandHeights(float[] heights, int width, int height)
        {
            var data = new float[height, width];
            int index = 0;
            int max = Mathf.Min(heights.Length, width * height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    data[y, x] = index < max ? heights[index] : 0f;
                    index++;
                }
            }
            return data;
        }

        /// <summary>
        /// Softens isolated peaks and pits. For each interior sample, the 3x3 mean (centre
        /// included) is compared with the centre, and if they differ by more than threshold the
        /// centre moves toward the mean by the fraction strength, clamped to 0..1. Edge rows and
        /// columns are copied unchanged. Example: a centre of 0.5 with eight neighbours at 0.1 has
        /// mean 1.3/9 ≈ 0.144 and delta ≈ 0.356, so strength 0.5 moves it to about 0.322.
        /// </summary>
        internal static float[,] SmoothSpikes(float[,] heights, int iterations, float threshold, float strength)
        {
            if (heights == null)
                return null;
            int height = heights.GetLength(0);
            int width = heights.GetLength(1);
            // Returns the same array untouched when an axis has fewer than 3 samples (no interior)
            // or there is nothing to apply.
            if (width < 3 || height < 3 || iterations <= 0 || strength <= 0f)
                return heights;
            // Two buffers alternate: each pass reads current, writes scratch, then the two swap.
            // From the second pass on, the caller's array is the scratch buffer and gets
            // overwritten, so its contents survive only when iterations is 1.
            float[,] current = heights;
            float[,] scratch = new float[height, width];
            for (int iteration = 0; iteration < iterations; iteration++)
            {
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Each pass writes every sample of scratch, borders included, so values
                        // from an older pass never carry through.
                        if (x == 0 || y == 0 || x == width - 1 || y == height - 1)
                        {
                            scratch[y, x] = current[y, x];
                            continue;
                        }
                        float sum = 0f;
                        // Interior cells always see nine samples, so count is 9 and the Max only
                        // guards the division.
                        int count = 0;
                        for (int yy = y - 1; yy <= y + 1; yy++)
                        {
                            for (int xx = x - 1; xx <= x + 1; xx++)
                            {
                                sum += current[yy, xx];
                                count++;
                            }
                        }
                        float average = sum / Mathf.Max(1, count);
                        float center = current[y, x];
                        float delta = center - average;
                        // The comparison is strict, so a threshold of 0 smooths every sample that
                        // differs from its mean at all.
                        if (Mathf.Abs(delta) > threshold)
                        {
                            float s = Mathf.Clamp01(strength);
                            scratch[y, x] = center - delta * s;
                        }
                        else
                        {
                            scratch[y, x] = center;
                        }
                    }
                }
                var swap = current;
                current = scratch;
                scratch = swap;
            }
            return current;
        }

        /// <summary>
        /// Runs hydraulic erosion with a compute shader through the WorldKit HeightMapBuilder,
        /// adding one HydraulicErosion layer per pass with identical parameters, and returns the
        /// builder's height map. On invalid input nothing runs: the input array itself comes back,
        /// or an empty array when it is null.
        /// </summary>
        internal static float[] RunWorldKitHydraulicErosion(float[] heights, int resolution, ComputeShader shader, HydraulicErosionSettings settings)
        {
            if (heights == null || heights.Length == 0 || shader == null || settings == null)
                return heights ?? System.Array.Empty<float>();
            // SanitizeErosionSettings edits and returns the same object, so the caller's settings
            // are clamped in place as well.
            settings = SanitizeErosionSettings(settings);
            // resolution is only used for this check. A length mismatch is logged and the array
            // still goes to the builder unchanged.
            if (heights.Length != resolution * resolution)
                TicketProcessing.Logger.LogDetail("Biome Playground: Height array size does not match sim resolution; proceeding with provided data.");
            var builder = new HeightMapBuilder(shader, heights);
            try
            {
                for (int pass = 0; pass < settings.Passes; pass++)
                {
                    builder.AddLayer<HeightMapBuilder>(new HydraulicErosion(
                        settings.ParticleCount,
                        settings.MaxLifetime,
                        settings.Inertia,
                        settings.SedimentCapacityFactor,
                        settings.MinSedimentCapacity,
                        settings.ErosionSpeed,
                        settings.EvaporateSpeed,
                        settings.DepositSpeed,
                        settings.StartSpeed,
                        settings.StartWater));
                }
                // The result is read before the finally block, which releases the builder even
                // when adding a layer or reading the map throws.
                return builder.HeightMap();
            }
            finally
            {
                builder.Release();
            }
        }

        /// <summary>
        /// Returns a copy with particle count, lifetime and start speed rescaled to the terrain's
        /// physical size; all other fields are copied unchanged. ParticleCount is read as particles
        /// per million square metres, MaxLifetime as a distance in metres turned into pixel steps,
        /// and StartSpeed is divided by metres per pixel. Example: 1000 by 1000 m at resolution 513
        /// is about 1.953 m per pixel, so 153600 particles stay 153600, lifetime 120 becomes 61 and
        /// start speed 2 becomes about 1.02. Nothing is clamped here.
        /// </summary>
        internal static HydraulicErosionSettings ScaleErosionToWorld(TerrainData terrainData, HydraulicErosionSettings source)
        {
            if (terrainData == null || source == null)
                return source;
            var scaled = CloneErosionSettings(source);
            int resolution = terrainData.heightmapResolution;
            // A resolution of 1 or less would divide by zero below, so the unscaled copy is
            // returned.
            if (resolution <= 1)
                return scaled;
            var size = terrainData.size;
            float metersPerPixelX = size.x / (resolution - 1);
            float metersPerPixelZ = size.z / (resolution - 1);
            float averageMetersPerPixel = (metersPerPixelX + metersPerPixelZ) * 0.5f;
            float basePerMillion = source.ParticleCount / 1000000f;
            float areaM2 = size.x * size.z;
            // At least one particle. Example: a 500 by 500 m terrain with 153600 particles gives
            // 0.1536 * 250000 = 38400.
            int scaledParticles = Mathf.Max(1, Mathf.RoundToInt(basePerMillion * areaM2));
            scaled.ParticleCount = scaledParticles;
            float baseLifetimeMeters = Mathf.Max(0.01f, source.MaxLifetime);
            int scaledLifetime = Mathf.Max(1, Mathf.RoundToInt(baseLifetimeMeters / averageMetersPerPixel));
            scaled.MaxLifetime = scaledLifetime;
            float baseStartSpeedPixels = Mathf.Max(0f, source.StartSpeed);
            scaled.StartSpeed = averageMetersPerPixel > 0f ? baseStartSpeedPixels / averageMetersPerPixel : source.StartSpeed;
            return scaled;
        }

        /// <summary>
        /// Builds heightmap generation input for one TerrainData, with resolution at least 33 and
        /// height at least 0.0001 so a flat terrain does not yield zero. The world origin comes
        /// from the terrain that uses this data. When that terrain plus the assignment's target
        /// terrains form a valid grid, the grid size, tile size and origin are attached; otherwise
        /// Grid stays a default TerrainGridInfo.
        /// </summary>
        internal static TerrainHeightApplier.HeightMapGenerationInput BuildGenerationInput(TerrainData terrainData, TerrainAssignment assignment, UnityEngine.Terrain explicitTerrain = null)
        {
            if (terrainData == null || assignment == null)
                return null;
            var input = new TerrainHeightApplier.HeightMapGenerationInput
            {
                Resolution = Mathf.Max(terrainData.heightmapResolution, 33),
                SizeX = terrainData.size.x,
                SizeZ = terrainData.size.z,
                HeightMeters = Mathf.Max(0.0001f, terrainData.size.y),
                WorldOrigin = Vector3.zero,
                Grid = new TerrainHeightApplier.TerrainGridInfo(),
            };
            // An explicit terrain wins, then the first active terrain using this data. If neither
            // exists, the origin stays zero.
            UnityEngine.Terrain sourceTerrain = explicitTerrain ?? FindActiveTerrainFor(terrainData);
            if (sourceTerrain != null)
            {
                input.WorldOrigin = sourceTerrain.transform.position;
            }
            // Duplicates are skipped so TryBuildTerrainGrid sees each terrain once. Targets
            // without a Terrain component are ignored.
            var gridTerrains = new List<UnityEngine.Terrain>();
            if (assignment?.Targets != null)
            {
                foreach (var op in assignment.Targets)
                {
                    var terrain = op?.targetObject ? op.targetObject.GetComponent<UnityEngine.Terrain>() : null;
                    if (terrain != null && !gridTerrains.Contains(terrain))
                        gridTerrains.Add(terrain);
                }
            }
            if (sourceTerrain != null && !gridTerrains.Contains(sourceTerrain))
            {
                gridTerrains.Add(sourceTerrain);
            }
            // This fails, leaving Grid at its default, when the list is empty or any collected
            // terrain differs from the first in size or resolution.
            if (TryBuildTerrainGrid(gridTerrains, out var coords, out var gridSize, out int tileRes, out var tileSize, out var origin))
            {
                input.Grid = new TerrainHeightApplier.TerrainGridInfo
                {
                    HasGrid = true,
                    GridSize = gridSize,
                    TileSize = tileSize,
                    Origin = origin,
                };
            }
            return input;
        }

        /// <summary>
        /// Linear scan of Unity's active terrains that returns the first one whose terrainData is
        /// this same object. When several terrains share one TerrainData, the first in the list
        /// wins. Returns null when none match.
        /// </summary>
        internal static UnityEngine.Terrain FindActiveTerrainFor(TerrainData data)
        {
            foreach (var terrain in UnityEngine.Terrain.activeTerrains)
            {
                if (terrain != null && terrain.terrainData == data)
                {
                    return terrain;
                }
            }
            return null;
        }

        /// <summary>
        /// Copies all sixteen fields one by one. A field added to HydraulicErosionSettings must be
        /// added here too, or clones fall back to its field initializer.
        /// </summary>
        internal static HydraulicErosionSettings CloneErosionSettings(HydraulicErosionSettings source)
        {
            if (source == null)
                return null;
            return new HydraulicErosionSettings
            {
                ParticleCount = source.ParticleCount,
                Passes = source.Passes,
                MaxLifetime = source.MaxLifetime,
                Inertia = source.Inertia,
                StartSpeed = source.StartSpeed,
                StartWater = source.StartWater,
                SedimentCapacityFactor = source.SedimentCapacityFactor,
                MinSedimentCapacity = source.MinSedimentCapacity,
                ErosionSpeed = source.ErosionSpeed,
                EvaporateSpeed = source.EvaporateSpeed,
                DepositSpeed = source.DepositSpeed,
                MacroDownscaleFactor = source.MacroDownscaleFactor,
                DetailBlend = source.DetailBlend,
                SpikeSmoothIterations = source.SpikeSmoothIterations,
                SpikeSmoothThreshold = source.SpikeSmoothThreshold,
                SpikeSmoothStrength = source.SpikeSmoothStrength,
            };
        }

        /// <summary>
        /// Seed is fixed at 1337, unlike the HeightPresetDto field default of 0.
        /// </summary>
        internal static HeightPresetDto BuildDefaultHeightPreset(string name)
        {
            return new HeightPresetDto
            {
                Name = name,
                FastNoise = FastNoiseSettings.CreateDefault(),
                HeightMultiplier = 1f,
                LakeStrength = 0f,
                Seed = 1337,
            };
        }

        /// <summary>
        /// The spike-smoothing fields are not set here, so they keep the class initializers: 2
        /// iterations, threshold 0.02, strength 0.5.
        /// </summary>
        internal static HydraulicErosionSettings BuildDefaultErosionSettings()
        {
            return new HydraulicErosionSettings
            {
                ParticleCount = 153600,
                Passes = 1,
                MaxLifetime = 120,
                Inertia = 0.03f,
                StartSpeed = 2f,
                StartWater = 1f,
                SedimentCapacityFactor = 6f,
                MinSedimentCapacity = 0f,
                ErosionSpeed = 0.3f,
                EvaporateSpeed = 0.02f,
                DepositSpeed = 0.3f,
                MacroDownscaleFactor = 4,
                DetailBlend = 0.5f,
            };
        }

        /// <summary>
        /// Clamps every field into a usable range by editing the given object and returning it, so
        /// anyone holding the same instance sees the clamped values. Null yields a new default set.
        /// </summary>
        internal static HydraulicErosionSettings SanitizeErosionSettings(HydraulicErosionSettings settings)
        {
            if (settings == null)
                settings = BuildDefaultErosionSettings();
            settings.ParticleCount = Mathf.Max(32, settings.ParticleCount);
            // Rounds up to a multiple of 32 after the minimum: 100 gives ceil(3.125) = 4, so 128.
            // The cap below is itself a multiple of 32, so the result stays a multiple.
            settings.ParticleCount = 32 * Mathf.CeilToInt(settings.ParticleCount / 32f);
            settings.ParticleCount = Mathf.Min(settings.ParticleCount, 2097120);
            // Passes are limited to 1 through 8, which bounds how many erosion layers
            // RunWorldKitHydraulicErosion adds.
            settings.Passes = Mathf.Clamp(settings.Passes, 1, 8);
            settings.MaxLifetime = Mathf.Max(1, settings.MaxLifetime);
            settings.Inertia = Mathf.Clamp01(settings.Inertia);
            settings.StartSpeed = Mathf.Max(0f, settings.StartSpeed);
            settings.StartWater = Mathf.Max(0f, settings.StartWater);
            settings.SedimentCapacityFactor = Mathf.Max(0.0001f, settings.SedimentCapacityFactor);
            settings.MinSedimentCapacity = Mathf.Max(0f, settings.MinSedimentCapacity);
            settings.ErosionSpeed = Mathf.Max(0f, settings.ErosionSpeed);
            settings.EvaporateSpeed = Mathf.Clamp01(Mathf.Max(0f, settings.EvaporateSpeed));
            settings.DepositSpeed = Mathf.Max(0f, settings.DepositSpeed);
            settings.MacroDownscaleFactor = Mathf.Clamp(settings.MacroDownscaleFactor, 1, 128);
            settings.DetailBlend = Mathf.Clamp01(settings.DetailBlend);
            settings.SpikeSmoothIterations = Mathf.Clamp(settings.SpikeSmoothIterations, 0, 20);
            settings.SpikeSmoothThreshold = Mathf.Clamp(settings.SpikeSmoothThreshold, 0f, 1f);
            settings.SpikeSmoothStrength = Mathf.Clamp01(settings.SpikeSmoothStrength);
            return settings;
        }
    }
}
