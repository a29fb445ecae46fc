/*
 * Post-processes a set of Unity terrain tiles: GPU hydraulic erosion, spike smoothing, and
 * per-TerrainData terracing. Erosion and smoothing both turn the tiles into a grid with
 * TryBuildTerrainGrid and stitch their heights into one array. They change that array and write it
 * back with ApplyCombinedHeightsToTerrains. Pure array work such as resampling and smoothing runs
 * through Task.Run. Reading and writing terrains and the compute-shader erosion run outside those
 * tasks. Both async methods log failures instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEditor;

namespace ElvoLia.Terrain.Core
{
    /// <summary>
    /// Handles post-processing enhancements for hydraulic erosion and procedural smoothing.
    /// </summary>
    internal static class TerrainPostProcessingApplier
    {
        /// <summary>
        /// Attempts to load the WorldKit compute shader from the path supplied by the asset path manager.
        /// </summary>
        private static ComputeShader LoadWorldKitComputeShader(App.AssetPaths.AssetPathManager fileUtils)
        {
            // A null manager gives a null path, so no shader is loaded and the log shows an empty
            // path between the quotes.
            string text = fileUtils?.ResolveFifthCandidate();
            ComputeShader computeShader = !string.IsNullOrWhiteSpace(text) 
                ? AssetDatabase.LoadAssetAtPath<ComputeShader>(text) 
                : null;
            
            if (computeShader == null)
            {
                TicketProcessing.Logger.LogDetail("Biome Playground: Could not find WorldKit compute shader at '" + text + "'.");
            }
            return computeShader;
        }

        /// <summary>
        /// Core low-frequency macro erosion implementation.
        /// Calculates erosion deltas at a lower resolution to preserve broad valleys and ridges,
        /// then extrapolates deltas to the high-resolution feature map to sharpen local details.
        /// </summary>
        internal static async System.Threading.Tasks.Task ApplyWorldKitErosionAsync(
            List<UnityEngine.Terrain> terrains, 
            TerrainTopologyUtils.HydraulicErosionSettings erosionSettings, 
            TerrainData referenceData, 
            App.AssetPaths.AssetPathManager fileUtils)
        {
            // A missing manager is replaced with one built from the configured root path, so the
            // shader lookup always gets a non-null manager from here.
            if (fileUtils == null)
            {
                fileUtils = new App.AssetPaths.AssetPathManager(App.Config.PathProvider.GetRootPath());
            }

            // Null settings are reported through LogSuccess and the method returns before any
            // terrain is read.
            if (erosionSettings == null)
            {
                TicketProcessing.Logger.LogSuccess("Erosion settings are null, skipping erosion.", 1);
                return;
            }

            // Load WorldKit compute shader
            ComputeShader shader = LoadWorldKitComputeShader(fileUtils);
            if (shader == null)
            {
                return;
            }

            // Get world-scaled parameters
            TerrainTopologyUtils.HydraulicErosionSettings settings = 
                TerrainTopologyUtils.ScaleErosionToWorld(referenceData, erosionSettings);
            // Erosion parameters are first scaled to the reference terrain's world size and then
            // sanitized. Smoothing, by contrast, only sanitizes a clone.
            settings = TerrainTopologyUtils.SanitizeErosionSettings(settings);

            // Build terrain grid
            if (!TerrainTopologyUtils.TryBuildTerrainGrid(
                    terrains, 
                    out Dictionary<UnityEngine.Terrain, Vector2Int> terrainCoords, 
                    out Vector2Int gridSize, 
                    out int tileRes, 
                    out _, 
                    out _))
            {
                return;
            }

            // Neighbouring tiles share their edge row, so each tile adds tileRes - 1 samples plus
            // one closing sample. For example, 2 tiles of 513 give 2 * 512 + 1 = 1025.
            int combinedWidth = gridSize.x * (tileRes - 1) + 1;
            int combinedHeight = gridSize.y * (tileRes - 1) + 1;

            // A tileRes of 1 or less gives a width or height of 1 or less, which cannot be
            // resampled.
            if (combinedWidth <= 1 || combinedHeight <= 1)
            {
                TicketProcessing.Logger.LogDetail("Biome Playground: Invalid combined terrain dimensions.");
                return;
            }

            try
            {
                // 1. Stitch terrain tiles and resample to a square
                float[,] combinedHeights = TerrainTopologyUtils.StitchHeights(terrainCoords, gridSize, tileRes);
                // The simulation grid is square, with a side equal to the larger dimension. A 3 x
                // 2 grid of 513-sample tiles gives 1537 x 1025, so simRes is 1537.
                int simRes = Mathf.Max(combinedWidth, combinedHeight);
                
                float[,] squareHeights = await System.Threading.Tasks.Task.Run(() => 
                    TerrainTopologyUtils.ResampleHeightArray(combinedHeights, simRes, simRes));

                // 2. Resample to low-resolution macro domain
                int macroRes = Mathf.Max(33, (simRes - 1) / Mathf.Max(1, settings.MacroDownscaleFactor) + 1);
                macroRes = Mathf.ClosestPowerOfTwo(macroRes - 1) + 1;

                float[,] macroInput2D = await System.Threading.Tasks.Task.Run(() => 
                    TerrainTopologyUtils.ResampleHeightArray(squareHeights, macroRes, macroRes));

                // Yield to prevent blocking UI during GPU setup
                await System.Threading.Tasks.Task.Yield();

                // 3. Execute hydraulic simulation on the low-resolution macro domain
                float[] macroErodedFlat = TerrainTopologyUtils.RunWorldKitHydraulicErosion(
                    TerrainTopologyUtils.FlattenHeights(macroInput2D),
                    macroRes,
                    shader,
                    settings);

                // Expand eroded macro result back to square 2D
                float[,] macroEroded2D = TerrainTopologyUtils.ExpandHeights(macroErodedFlat, macroRes, macroRes);

                // 4. Resample both original and eroded macro heightmaps back to square simRes
                float[,] macroErodedFull2D = await System.Threading.Tasks.Task.Run(() => 
                    TerrainTopologyUtils.ResampleHeightArray(macroEroded2D, simRes, simRes));

                // The original is passed through the same down-and-up resampling as the eroded
                // path. It then carries the same low-pass loss, so subtracting it from the
                // original keeps only the fine detail.
                float[,] macroOriginalFull2D = await System.Threading.Tasks.Task.Run(() => 
                    TerrainTopologyUtils.ResampleHeightArray(
                        TerrainTopologyUtils.ResampleHeightArray(squareHeights, macroRes, macroRes), 
                        simRes, 
                        simRes));

                // 5. Combine with high-frequency feature details
                float[] originalFlat = TerrainTopologyUtils.FlattenHeights(squareHeights);
                float[] macroErodedFlatResampled = TerrainTopologyUtils.FlattenHeights(macroErodedFull2D);
                float[] macroOriginalFlatResampled = TerrainTopologyUtils.FlattenHeights(macroOriginalFull2D);
                
                float[] combinedFlat = new float[originalFlat.Length];
                // Each sample is the eroded macro height plus the detail difference scaled by
                // DetailBlend. For example, original 0.52, macro original 0.50, eroded 0.45 and
                // blend 1 give 0.47; a blend of 0 gives exactly 0.45.
                for (int i = 0; i < combinedFlat.Length; i++)
                {
                    // High-frequency detail delta extracted from original detail map
                    float delta = originalFlat[i] - macroOriginalFlatResampled[i];
                    
                    // Extrapolate low-frequency macro erosion and blend it with high-freq detail
                    float blended = macroErodedFlatResampled[i] + (delta * settings.DetailBlend);
                    // Clamping keeps every result in the 0..1 range that terrain heights use, even
                    // when the added detail overshoots.
                    combinedFlat[i] = Mathf.Clamp01(blended);
                }

                // Expanding back to a square and then resampling to combinedWidth x combinedHeight
                // undoes the squaring done for the simulation.
                float[,] combinedSquare2D = await System.Threading.Tasks.Task.Run(() => 
                    TerrainTopologyUtils.ExpandHeights(combinedFlat, simRes, simRes));

                // 6. Downscale back to the original combined dimensions and apply to terrain tiles
                float[,] finalHeights = await System.Threading.Tasks.Task.Run(() => 
                    TerrainTopologyUtils.ResampleHeightArray(combinedSquare2D, combinedWidth, combinedHeight));

                // No terrain is written before this call, so a failure in any earlier step leaves
                // the tiles as they were.
                TerrainTopologyUtils.ApplyCombinedHeightsToTerrains(finalHeights, terrainCoords, gridSize, tileRes);
            }
            catch (Exception ex)
            {
                // Only the message is logged and nothing is rethrown, so an awaiting caller sees
                // the task complete normally.
                TicketProcessing.Logger.LogDetail("Biome Playground: Failed to apply erosion: " + ex.Message);
            }
        }

        /// <summary>
        /// Applies spike smoothing to multi-terrain tile arrays.
        /// </summary>
        internal static async System.Threading.Tasks.Task ApplyWorldKitSmoothingAsync(
            List<UnityEngine.Terrain> terrains, 
            TerrainTopologyUtils.HydraulicErosionSettings erosionSettings)
        {
            if (terrains == null || terrains.Count == 0 || erosionSettings == null)
            {
                return;
            }

            // Sanitizing works on a clone rather than the caller's object. Unlike erosion, the
            // settings are not scaled to world size.
            TerrainTopologyUtils.HydraulicErosionSettings settings = 
                TerrainTopologyUtils.SanitizeErosionSettings(
                    TerrainTopologyUtils.CloneErosionSettings(erosionSettings));

            // Zero or negative iterations left after sanitizing mean there is nothing to smooth.
            if (settings.SpikeSmoothIterations <= 0)
            {
                return;
            }

            if (!TerrainTopologyUtils.TryBuildTerrainGrid(
                    terrains, 
                    out Dictionary<UnityEngine.Terrain, Vector2Int> terrainCoords, 
                    out Vector2Int gridSize, 
                    out int tileRes, 
                    out _, 
                    out _))
            {
                TicketProcessing.Logger.LogDetail("TerrainPostProcessingApplier: Failed to build terrain grid for smoothing.");
                return;
            }

            try
            {
                // Smoothing works on the stitched grid at its native combined size, so no
                // resampling happens on this path.
                float[,] combinedHeights = TerrainTopologyUtils.StitchHeights(terrainCoords, gridSize, tileRes);
                
                // Only SmoothSpikes runs on the thread pool; stitching and writing stay on the
                // calling context.
                float[,] smoothed = await System.Threading.Tasks.Task.Run(() => 
                    TerrainTopologyUtils.SmoothSpikes(
                        combinedHeights, 
                        settings.SpikeSmoothIterations, 
                        settings.SpikeSmoothThreshold, 
                        settings.SpikeSmoothStrength));
            
                TerrainTopologyUtils.ApplyCombinedHeightsToTerrains(smoothed, terrainCoords, gridSize, tileRes);
            }
            catch (Exception ex)
            {
                TicketProcessing.Logger.LogDetail("TerrainPostProcessingApplier: Smoothing failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Applies heightmap terracing/quantization to terrain data.
        /// </summary>
        internal static void ApplyTerraces(TerrainData terrainData, int terraceSteps)
        {
            // Step counts of 1 or less leave the heightmap untouched.
            if (terrainData == null || terraceSteps <= 1)
            {
                return;
            }

            int resolution = terrainData.heightmapResolution;
            if (resolution <= 0)
            {
                return;
            }

            // Steps are held as a float so the division below is not integer division.
            float steps = Mathf.Max(1, terraceSteps);
            // The whole square heightmap, resolution by resolution samples from the origin, is
            // read and later written back.
            float[,] heights = terrainData.GetHeights(0, 0, resolution, resolution);
            
            for (int z = 0; z < resolution; z++)
            {
                for (int x = 0; x < resolution; x++)
                {
                    float h = heights[z, x];
                    // Round to nearest terrace step
                    heights[z, x] = Mathf.Clamp01(Mathf.Round(h * steps) / steps);
                }
            }

            // Writing at offset (0, 0) with the full array replaces every height of this
            // TerrainData in one call.
            terrainData.SetHeights(0, 0, heights);
        }
    }
}
