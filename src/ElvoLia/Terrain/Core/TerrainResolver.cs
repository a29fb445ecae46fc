/*
 * Binds each terrain target operation to a scene GameObject, then makes sure that object has a
 * Terrain with TerrainData according to the target's saved state. Lookup tries three sources in
 * order: the registry by the stored object id, the registry by Identifier or DisplayName, then the
 * active terrains by case-insensitive name. Targets that stay unresolved are skipped and keep
 * their previous targetObject. In edit mode, outside batch mode, with more than one target, a
 * progress bar is shown and cleared in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Factories;
using Execution;
using ElvoLia.Tickets;
using ElvoLia.NimbleModifications;
using UnityEditor;
using UnityEngine;

namespace ElvoLia.Terrain.Core
{
    using Terrain = UnityEngine.Terrain;

    internal static class TerrainResolver
    {
        /// <summary>
        /// True only in the editor's edit mode outside batch mode, when a modal progress bar can be
        /// shown.
        /// </summary>
        internal static bool CanShowEditorProgress =>
            !Application.isPlaying &&
            !Application.isBatchMode;

        internal static void ResolveTargets(ExecutionContext modParams, List<TerrainTargetOperation> targets)
        {
            if (targets == null || targets.Count == 0)
                return;

            // Either link may be null, which leaves registry null and skips both registry lookups.
            var registry = modParams?.OwnerTicket?.registry;
            var activeTerrains = Terrain.activeTerrains ?? Array.Empty<Terrain>();
            var showProgress = CanShowEditorProgress && targets.Count > 1;
            var totalTargets = targets.Count;
            var currentIndex = 0;

            try
            {
                foreach (var target in targets)
                {
                    if (showProgress)
                    {
                        // Computed before currentIndex is incremented, so four targets report 0,
                        // 0.25, 0.5 and 0.75 and the bar never reaches 1.
                        var normalized = totalTargets > 0 ? (float)currentIndex / totalTargets : 0f;
                        var info = string.IsNullOrWhiteSpace(target?.DisplayName)
                            ? (!string.IsNullOrWhiteSpace(target?.Identifier) ? target.Identifier : "Terrain target")
                            : target.DisplayName;
                        EditorUtility.DisplayProgressBar("Generating terrains", info, normalized);
                    }

                    // Incremented before the null check, so null targets still take up a progress
                    // step.
                    currentIndex++;

                    if (target == null)
                        continue;

                    // A missing state is created and kept on the target, so later passes see the
                    // same object.
                    target.State ??= new TerrainTargetState();

                    string targetId = target.State.TerrainObjectId;
                    GameObject resolved = null;

                    if (registry != null && !string.IsNullOrWhiteSpace(targetId))
                        resolved = registry.FindGameObject(targetId, Direction.Neutral);

                    // If Identifier is blank the DisplayName is used instead, even when that is
                    // blank too.
                    if (resolved == null && registry != null)
                    {
                        var fallbackId = !string.IsNullOrWhiteSpace(target.Identifier)
                            ? target.Identifier
                            : target.DisplayName;
                        resolved = registry.FindGameObject(fallbackId, Direction.Neutral);
                    }

                    // Scene fallback, used only when both registry lookups failed or there is no
                    // registry.
                    if (resolved == null && activeTerrains.Length > 0)
                    {
                        var matchName = !string.IsNullOrWhiteSpace(target.Identifier)
                            ? target.Identifier
                            : target.DisplayName;
                        if (!string.IsNullOrWhiteSpace(matchName))
                        {
                            var terrain = activeTerrains.FirstOrDefault(t =>
                                t != null && string.Equals(t.name, matchName, StringComparison.OrdinalIgnoreCase));
                            // The first active terrain whose name matches ignoring case wins; with
                            // no match, resolved stays null and the target is skipped.
                            resolved = terrain != null ? terrain.gameObject : resolved;
                        }
                    }

                    if (resolved == null)
                        continue;

                    target.targetObject = resolved;
                    ApplyState(resolved, target.State);
                }
            }
            finally
            {
                if (showProgress)
                    EditorUtility.ClearProgressBar();
            }
        }

        /// <summary>
        /// Adds a Terrain component only when the state records that one was newly added. It
        /// restores data only if the terrain has no TerrainData and an original state exists.
        /// </summary>
        private static void ApplyState(GameObject target, TerrainTargetState state)
        {
            if (target == null || state == null)
                return;

            var terrain = target.GetComponent<Terrain>();
            if (terrain == null && state.NewComponentAdded)
                terrain = ObjectUtility.AddNimbleComponent<Terrain>(target);

            if (terrain == null)
                return;

            if (terrain.terrainData == null && state.OriginalState != null)
            {
                var restored = state.OriginalState.LoadTerrainData();
                // Uses the restored data when it is not null, then any existing data, and
                // otherwise a new empty TerrainData, so terrainData ends up non-null.
                terrain.terrainData = restored ?? terrain.terrainData ?? new TerrainData();
            }
        }
    }
}
