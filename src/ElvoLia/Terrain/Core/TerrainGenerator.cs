/*
 * Runs the editor-side terrain generation in two phases: ApplyBaseTerrainChanges writes base
 * heights into one terrain, and ApplyLaterSteps then runs features, erosion, property rules,
 * optional smoothing and the material template over a set of terrains. Both methods show an editor
 * progress bar and clear it in a finally block, so it is removed on success, early return,
 * exception or cancellation. Cancellation is checked between stages with
 * ThrowIfCancellationRequested, which raises OperationCanceledException rather than returning
 * quietly. Between stages the TerrainCollider is re-pointed at the terrain's current terrainData.
 */
using System;
using AnimatorExport;
using App.AssetPaths;
using App.Config;
using Execution;
using ElvoLia.NimbleModifications;
using UnityEditor;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ExecutionContext = Execution.ExecutionContext;

namespace ElvoLia.Terrain.Core
{
    using Terrain = UnityEngine.Terrain;

    internal static class TerrainGenerator
    {
        /// <summary>
        /// Phase one, for a single terrain; does nothing when terrain or assignment is null.
        /// </summary>
        internal static async Task ApplyBaseTerrainChanges(
            Terrain terrain,
            TerrainAssignment assignment,
            bool ensureCollider,
            CancellationToken ct)
        {
            if (terrain == null || assignment == null)
                return;

            // Height work below needs a TerrainData, so an empty one is created when the terrain
            // has none.
            terrain.terrainData ??= new TerrainData();
            SyncTerrainCollider(terrain, ensureCollider);

            bool progressShown = false;

            try
            {
                ct.ThrowIfCancellationRequested();
                ShowProgress("Preparing the elements...", 0.25f, ref progressShown);
                // Hands control back to the caller once, so the progress bar shown above can be
                // drawn before the synchronous height pass.
                await Task.Yield();

                ct.ThrowIfCancellationRequested();
                // Checked again after the yield, because other editor code may have run while this
                // method was suspended.
                if (terrain.terrainData == null)
                    return;

                SyncTerrainCollider(terrain, ensureCollider);

                ShowProgress("Generating rugged shapes...", 0.45f, ref progressShown);
                TerrainHeightApplier.ApplyToTerrain(terrain.terrainData, assignment, terrain);

                if (terrain.terrainData != null)
                    ObjectUtility.MarkDirty(terrain.terrainData, false);
            }
            finally
            {
                // The flag is set only by ShowProgress, so the bar is cleared only if this method
                // opened it.
                if (progressShown)
                    EditorUtility.ClearProgressBar();
            }
        }

        /// <summary>
        /// Phase two, for one or more terrains; returns without work if any argument is null or the
        /// list is empty.
        /// </summary>
        internal static async Task ApplyLaterSteps(
            List<Terrain> terrains,
            TerrainAssignment assignment, ExecutionContext modParams,
            bool ensureCollider,
            CancellationToken ct)
        {

            if (terrains == null || terrains.Count == 0 || assignment == null || modParams == null)
                return;

            // Drops null and destroyed terrains (Unity's overloaded null check) and duplicates, so
            // each terrain is processed once.
            var validTerrains = terrains
                .Where(t => t != null)
                .Distinct()
                .ToList();

            if (validTerrains.Count == 0)
                return;

            foreach (var t in validTerrains)
                SyncTerrainCollider(t, ensureCollider);

            bool progressShown = false;

            try
            {
                ct.ThrowIfCancellationRequested();
                ShowProgress("Crafting landscape...", 0.65f, ref progressShown);

                // With more than one target, every valid terrain goes through the multi-terrain
                // path; otherwise only the first valid terrain gets features. For example, one
                // target with three valid terrains affects only validTerrains[0].
                if (assignment.Targets.Count > 1)
                {
                    TerrainFeatureGenerator.ApplyToTerrains(validTerrains, assignment);
                }
                else
                {
                    TerrainFeatureGenerator.ApplyToTerrainData(validTerrains[0].terrainData, assignment, validTerrains[0]);
                }

                ct.ThrowIfCancellationRequested();
                ShowProgress("Finalizing intricate details...", 0.85f, ref progressShown);

                // The settings are null when the assignment's erosion strength is None; the first
                // terrain's data is passed alongside the whole list.
                await TerrainPostProcessingApplier.ApplyWorldKitErosionAsync(
                    validTerrains,
                    TerrainPresetDefaults.GetHydraulicErosionSettings(assignment),
                    validTerrains[0].terrainData,
                    modParams.Registry);

                ct.ThrowIfCancellationRequested();

                // Re-binds colliders after erosion, before the property rules run.
                foreach (var t in validTerrains)
                    SyncTerrainCollider(t, ensureCollider);

                ShowProgress("Painting vivid textures...", 0.95f, ref progressShown);

                foreach (var t in validTerrains)
                {
                    PropertyNameRules.Apply(assignment, t, t.terrainData, modParams);
                }

                // Smoothing runs only when the PostProcessing and Smoothing objects both exist and
                // Enabled is true.
                if (assignment.PostProcessing?.Smoothing?.Enabled == true)
                {
                    ShowProgress("Final touches...", 0.98f, ref progressShown);
                    await TerrainPostProcessingApplier.ApplyWorldKitSmoothingAsync(
                        validTerrains,
                        TerrainPresetDefaults.GetHydraulicErosionSettings(assignment));
                    
                }
                // The material template is applied after all height changes, to every valid
                // terrain.
                foreach (var t in validTerrains)
                    MaterialResolver.ApplyTemplate(t);

                foreach (var t in validTerrains)
                    SyncTerrainCollider(t, ensureCollider);

                foreach (var terrain in validTerrains)
                {
                    if (terrain.terrainData != null)
                    {
                        ObjectUtility.MarkDirty(terrain.terrainData, false);
                    }
                }
            }
            finally
            {
                if (progressShown)
                    EditorUtility.ClearProgressBar();
            }
        }




        /// <summary>
        /// Makes sure the terrain has TerrainData and that any TerrainCollider on it references
        /// that same data. A collider is added only when addIfMissing is true.
        /// </summary>
        private static void SyncTerrainCollider(Terrain terrain, bool addIfMissing)
        {
            if (terrain == null)
                return;

            terrain.terrainData ??= new TerrainData();

            var collider = terrain.GetComponent<TerrainCollider>();
            if (collider == null && addIfMissing)
                collider = ObjectUtility.AddNimbleComponent<TerrainCollider>(terrain.gameObject);

            // Assigned only when the data differs, so an already-correct collider is left
            // untouched.
            if (collider != null && collider.terrainData != terrain.terrainData)
                collider.terrainData = terrain.terrainData;
        }

        /// <summary>
        /// Every call replaces the bar's text and fraction and marks the bar as shown, so the
        /// caller's finally block knows to clear it.
        /// </summary>
        private static void ShowProgress(string info, float progress, ref bool progressShown)
        {
            EditorUtility.DisplayProgressBar("Generating terrain...", info, progress);
            progressShown = true;
        }
    }
}
