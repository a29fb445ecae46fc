/*
 * Stores terrain generation settings as a serializable modification and, through the
 * IModificationHandler methods, either applies them to terrain objects or rolls those objects
 * back. Each entry in Targets pairs a target GameObject with a TerrainTargetState. When Targets is
 * empty, Execute and Revert build one operation from the assignment's own Identifier, DisplayName
 * and TargetState, aimed at context.SourceObject. Revert adds or clones TerrainData, takes a
 * snapshot the first time, applies properties, and starts generation tasks that finish in an async
 * continuation. Execute uses those snapshots and flags to destroy created objects or restore
 * terrain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AnimatorExport;
using App.Config;
using App.Factories;
using Execution;
using Newtonsoft.Json;
using ElvoLia.Terrain.Core;
using UnityEngine;
using ExecutionContext = Execution.ExecutionContext;

namespace ElvoLia.NimbleModifications
{
    /// <summary>
    /// Json.NET reads and writes this class through the _TA property keys, and Unity serializes it
    /// through the SerializeField fields. Every constructor leaves each reference field non-null.
    /// </summary>
    [Serializable]
    internal class TerrainAssignment : IModificationHandler
    {
        [JsonProperty("Identifier_TA")] [SerializeField]
        internal string Identifier;

        /// <summary>
        /// Single height map setting kept as a legacy fallback. NormalizeHeightMaps puts this same
        /// instance into HeightMaps whenever that list would otherwise be empty.
        /// </summary>
        [JsonProperty("Height_TA")] [SerializeField]
        internal HeightMapInstanceSettings Height;

        /// <summary>
        /// Ordered height maps. Entry 0 is what GetPrimaryHeightMap returns, and CanApply checks
        /// it.
        /// </summary>
        [JsonProperty("HeightMaps_TA")] [SerializeField]
        internal List<HeightMapInstanceSettings> HeightMaps;

        [JsonProperty("Features_TA")] [SerializeField]
        internal List<FeatureInstanceSettings> Features;

        [JsonProperty("PostProcessing_TA")] [SerializeField]
        internal TerrainPostProcessingSettings PostProcessing;

        [JsonProperty("Textures_TA")] [SerializeField]
        internal List<NimbleTexture> Textures;

        [JsonProperty("Properties_TA")] [SerializeField]
        internal TerrainPropertySettings PropertiesInfo;

        [JsonProperty("Target_TA")] [SerializeField]
        internal TerrainTargetState TargetState;

        /// <summary>
        /// Per-object operations. Their State objects record snapshots, created-object flags and
        /// ids, which CanRevert and Execute read later.
        /// </summary>
        [JsonProperty("Targets_TA")] [SerializeField]
        internal List<TerrainTargetOperation> Targets;

        /// <summary>
        /// Whitespace-only identifiers count as missing, so an Identifier of "  " shows the
        /// localized "no-name" text.
        /// </summary>
        internal string DisplayName =>
            !string.IsNullOrWhiteSpace(Identifier)
                ? Identifier
                : Lean.Localization.LeanLocalization.GetTranslationText("no-name");

        /// <summary>
        /// Every field starts as null here, so the normalizers do the allocating.
        /// </summary>
        internal TerrainAssignment()
        {
            Identifier = string.Empty;
            Height = NormalizeHeight(Height);
            // Worked case: Height was just created and HeightMaps is null, so HeightMaps becomes a
            // one-element list holding that same Height object.
            HeightMaps = NormalizeHeightMaps(HeightMaps, Height);
            Features ??= new List<FeatureInstanceSettings>();
            PostProcessing ??= new TerrainPostProcessingSettings();
            Textures ??= new List<NimbleTexture>();
            PropertiesInfo ??= new TerrainPropertySettings();
            TargetState ??= new TerrainTargetState();
            Targets ??= new List<TerrainTargetOperation>();
        }

        /// <summary>
        /// Builds a deep copy: this() sets defaults, then each field is replaced with copies made
        /// through the element types' copy constructors, so edits to the copy do not reach the
        /// source.
        /// </summary>
        internal TerrainAssignment(TerrainAssignment source) : this()
        {
            if (source == null) return;

            Identifier = source.Identifier;

            Height = NormalizeHeight(new HeightMapInstanceSettings(source.Height));
            // Null height map entries in the source become fresh default settings once
            // NormalizeHeightMaps runs. Null entries in Features, Textures and Targets stay null.
            HeightMaps = NormalizeHeightMaps(
                source.HeightMaps
                    ?.Select(h => h == null ? null : new HeightMapInstanceSettings(h))
                    .ToList(),
                Height);

            Features = source.Features
                ?.Select(f => f == null ? null : new FeatureInstanceSettings(f))
                .ToList() ?? new List<FeatureInstanceSettings>();

            PostProcessing = source.PostProcessing != null
                ? new TerrainPostProcessingSettings(source.PostProcessing)
                : new TerrainPostProcessingSettings();

            Textures = source.Textures
                ?.Select(t => t == null ? null : new NimbleTexture(t))
                .ToList() ?? new List<NimbleTexture>();

            PropertiesInfo = source.PropertiesInfo != null
                ? new TerrainPropertySettings(source.PropertiesInfo)
                : new TerrainPropertySettings();

            TargetState = source.TargetState != null
                ? new TerrainTargetState(source.TargetState)
                : new TerrainTargetState();

            Targets = source.Targets
                ?.Select(t => t != null ? new TerrainTargetOperation(t) : null)
                .ToList() ?? new List<TerrainTargetOperation>();
        }

        /// <summary>
        /// Json.NET uses this constructor. Each incoming object is copied again, and missing parts
        /// fall back to defaults, with Identifier becoming an empty string.
        /// </summary>
        [JsonConstructor]
        internal TerrainAssignment(
            [JsonProperty("Identifier_TA")] string identifier,
            [JsonProperty("Height_TA")] HeightMapInstanceSettings height,
            [JsonProperty("HeightMaps_TA")] List<HeightMapInstanceSettings> heightMaps,
            [JsonProperty("Features_TA")] List<FeatureInstanceSettings> features,
            [JsonProperty("PostProcessing_TA")] TerrainPostProcessingSettings postProcessing,
            [JsonProperty("Textures_TA")] List<NimbleTexture> textures,
            [JsonProperty("Properties_TA")] TerrainPropertySettings properties,
            [JsonProperty("Target_TA")] TerrainTargetState targetState,
            [JsonProperty("Targets_TA")] List<TerrainTargetOperation> targets)
        {
            Identifier = identifier ?? string.Empty;
            Height = NormalizeHeight(height != null ? new HeightMapInstanceSettings(height) : null);
            HeightMaps = NormalizeHeightMaps(
                heightMaps?.Select(h => h == null ? null : new HeightMapInstanceSettings(h)).ToList(),
                Height);
            Features = features?.Select(f => f == null ? null : new FeatureInstanceSettings(f)).ToList()
                       ?? new List<FeatureInstanceSettings>();
            PostProcessing = postProcessing != null
                ? new TerrainPostProcessingSettings(postProcessing)
                : new TerrainPostProcessingSettings();
            Textures = textures?.Select(t => t == null ? null : new NimbleTexture(t)).ToList()
                       ?? new List<NimbleTexture>();
            PropertiesInfo = properties != null
                ? new TerrainPropertySettings(properties)
                : new TerrainPropertySettings();
            TargetState = targetState != null
                ? new TerrainTargetState(targetState)
                : new TerrainTargetState();
            Targets = targets?.Select(t => t != null ? new TerrainTargetOperation(t) : null).ToList()
                      ?? new List<TerrainTargetOperation>();
        }

        /// <summary>
        /// Rolls targets back using the recorded states. It returns OBJECT_MODIFIED only if at
        /// least one object was destroyed or one snapshot reported a successful restore.
        /// </summary>
        ModificationResult IModificationHandler.Execute(ExecutionContext context)
        {
            if (context == null) return ModificationResult.NOTHING_CHANGED;
            
            Targets ??= new List<TerrainTargetOperation>();
            TargetState ??= new TerrainTargetState();

            // With no explicit targets, a single synthetic operation shares the assignment's
            // TargetState instance, so it reads the state that Revert recorded through the same
            // fallback.
            var defaultOperations = Targets.Count <= 0
                ? new List<TerrainTargetOperation>
                {
                    new TerrainTargetOperation
                    {
                        Identifier = Identifier,
                        DisplayName = DisplayName,
                        State = TargetState,
                        targetObject = context.SourceObject
                    }
                }
                : Targets;

            var operations = defaultOperations;
            if (operations.Count == 0)
                return ModificationResult.NOTHING_CHANGED;

            // Only operations that do not yet have a targetObject go to the resolver, and this
            // happens before the loop reads targetObject.
            var resolvedOperations = operations.Where(target => target != null && target.targetObject == null).ToList();
            ElvoLia.Terrain.Core.TerrainResolver.ResolveTargets(context, resolvedOperations);
            var revertedAny = false;
            // The editor progress bar appears only when the resolver allows it and there are at
            // least two operations.
            var progressEnabled = ElvoLia.Terrain.Core.TerrainResolver.CanShowEditorProgress &&
                                  operations.Count > 1;
            var total = operations.Count;
            var current = 0;

            try
            {
                foreach (var operation in operations)
                {
                    if (progressEnabled)
                    {
                        // The fraction is taken before the increment. With 3 operations the bar
                        // shows 0, 1/3 and 2/3.
                        var progress = total > 0 ? (float)current / total : 0f;
                        var label = !string.IsNullOrWhiteSpace(operation?.DisplayName)
                            ? operation.DisplayName
                            : !string.IsNullOrWhiteSpace(operation?.Identifier)
                                ? operation.Identifier
                                : Lean.Localization.LeanLocalization.GetTranslationText("task");
                        UnityEditor.EditorUtility.DisplayProgressBar(
                            Lean.Localization.LeanLocalization.GetTranslationText("terrain-reverting"),
                            label,
                            progress);
                    }

                    // The counter also advances for operations that get skipped below, so the bar
                    // keeps the same spacing.
                    current++;

                    var operationState = operation?.State;
                    if (operationState == null)
                        continue;

                    // For an object that this modification created, rollback means deleting it.
                    // The snapshot branch is skipped even if a snapshot exists.
                    if (operationState.NewObjectCreated &&
                        !string.IsNullOrWhiteSpace(operationState.TerrainObjectId))
                    {
                        var target = operation.targetObject;
                        var registry = context.OwnerTicket?.registry;
                        // When the operation has no live object, it is looked up in the ticket
                        // registry by its stored id.
                        if (target == null && registry != null)
                            target = registry.FindGameObject(operationState.TerrainObjectId, Direction.Neutral);

                        if (target != null)
                        {
                            UnityEngine.Object.DestroyImmediate(target);
                            revertedAny = true;
                        }
                        continue;
                    }

                    // Operations with no snapshot have nothing to restore and do not count toward
                    // the result.
                    if (operationState.OriginalState == null)
                        continue;

                    var targetObj = operation.targetObject;
                    if (targetObj == null)
                        continue;

                    var terrain = targetObj.GetComponent<UnityEngine.Terrain>();
                    // A Terrain component that was added during apply and has since gone missing
                    // is added back so that the snapshot has something to be applied to.
                    if (terrain == null && operationState.NewComponentAdded)
                        terrain = ObjectUtility.GetOrAddComponent<UnityEngine.Terrain>(targetObj);
                    if (terrain == null)
                        continue;

                    ProgressBarGuard.UpdateProgress(terrain, true);
                    var reverted = operationState.OriginalState.ApplyToTerrain(terrain);
                    ProgressBarGuard.UpdateProgress(terrain, false);

                    // The snapshot may assign a different TerrainData, so the collider is pointed
                    // at the terrain's current data to keep collisions in step with the restored
                    // heights.
                    if (reverted)
                    {
                        var collider = terrain.GetComponent<TerrainCollider>();
                        if (collider != null && collider.terrainData != terrain.terrainData)
                            collider.terrainData = terrain.terrainData;
                    }

                    revertedAny |= reverted;
                }
            }
            finally
            {
                // Runs even if an operation throws, so the modal editor progress bar is never left
                // on screen.
                if (progressEnabled)
                    UnityEditor.EditorUtility.ClearProgressBar();
            }

            return revertedAny ? ModificationResult.OBJECT_MODIFIED : ModificationResult.NOTHING_CHANGED;
        }
        
        /// <summary>
        /// True when any target has a snapshot, or was created and has a non-blank object id. These
        /// are the two cases that Execute can act on. Only explicit Targets are checked, not
        /// TargetState.
        /// </summary>
        bool IModificationHandler.CanRevert(ExecutionContext context)
        {
            if (Targets == null)
                Targets = new List<TerrainTargetOperation>();

            return Targets.Any(target =>
                target?.State?.OriginalState != null ||
                (target?.State?.NewObjectCreated == true && !string.IsNullOrWhiteSpace(target.State.TerrainObjectId)));
        }

        /// <summary>
        /// Settings are worth applying when property names and values are both present, when the
        /// primary height map's template has presets or a name, or when there is at least one
        /// feature.
        /// </summary>
        bool IModificationHandler.CanApply(ExecutionContext context)
        {
            var template = GetPrimaryHeightMap();
            if ((PropertiesInfo?.PropertyNames?.Count > 0 &&
                 PropertiesInfo?.PropertyValues?.Count > 0) ||
                template?.Template?.Presets?.Count > 0 ||
                !string.IsNullOrWhiteSpace(template?.Template?.TemplateName) ||
                Features?.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ignores the context and always reports NOTHING_CHANGED.
        /// </summary>
        ModificationResult IModificationHandler.Apply(ExecutionContext context)
        {
            return ModificationResult.NOTHING_CHANGED;
        }

        /// <summary>
        /// Applies this assignment to the targets. It prepares each terrain synchronously, starts
        /// the base generation tasks, and returns OBJECT_MODIFIED before the async later steps have
        /// finished.
        /// </summary>
        ModificationResult IModificationHandler.Revert(ExecutionContext context)
        {
            if (context == null)
                return ModificationResult.NOTHING_CHANGED;
            if (Targets == null)
                Targets = new List<TerrainTargetOperation>();
            if (TargetState == null)
                TargetState = new TerrainTargetState();
            if (PropertiesInfo == null)
                PropertiesInfo = new TerrainPropertySettings();

            // Same fallback as Execute. Because State is the shared TargetState, the snapshot and
            // id written below persist on this assignment even though the synthetic operation is
            // not stored.
            var defaultOperations = Targets.Count <= 0
                ? new List<TerrainTargetOperation>
                {
                    new TerrainTargetOperation
                    {
                        Identifier = Identifier,
                        DisplayName = DisplayName,
                        State = TargetState,
                        targetObject = context.SourceObject
                    }
                }
                : Targets;
            var operations = defaultOperations;
            if (operations.Count == 0)
                return ModificationResult.NOTHING_CHANGED;

            var explicitTargets = operations.Where(target => target != null && target.targetObject == null).ToList();
            ElvoLia.Terrain.Core.TerrainResolver.ResolveTargets(context, explicitTargets);
            // The ticket registry is used for property application, GetGameObjectId, and the
            // object lookups that Execute does later.
            var registry = context.OwnerTicket?.registry;

            var seenTerrainDatas = new HashSet<TerrainData>(); // for unique instancing
            var appliedTerrains = new List<UnityEngine.Terrain>(operations.Count);
            var tasks = new List<Task>(operations.Count);

            var anyApplied = false;

            // The progress flag is turned on once for the whole batch. It is turned off by the
            // finally below if nothing started, and otherwise by RunApplyAsync when it finishes.
            ProgressBarGuard.UpdateProgress(true);
            try
            {
                foreach (var target in operations)
                {
                var targetObject = target?.targetObject;
                if (targetObject == null) continue;

                var terrainState = target.State ?? (target.State = new TerrainTargetState());

                var terrain = targetObject.GetComponent<UnityEngine.Terrain>();
                if (terrain == null)
                {
                    terrain = ObjectUtility.GetOrAddComponent<UnityEngine.Terrain>(targetObject);
                    // This flag lets Execute re-add the component if it is missing when a snapshot
                    // is restored.
                    terrainState.NewComponentAdded = true;
                }

                // Ensure terrain data exists and is unique per object
                var terrainData = terrain.terrainData;
                // If two targets share one TerrainData asset, the second one gets an Instantiate
                // clone so that generating one terrain does not overwrite the other. A terrain
                // with no data gets a new, empty TerrainData.
                if (terrainData == null || seenTerrainDatas.Contains(terrainData))
                {
                    terrainData = terrainData != null
                        ? UnityEngine.Object.Instantiate(terrainData)
                        : new TerrainData();
                    terrain.terrainData = terrainData;
                }

                seenTerrainDatas.Add(terrainData);

                // The snapshot is taken only the first time, after the data has been set up but
                // before any properties are applied. Repeated applies therefore keep the earliest
                // state for rollback.
                if (terrainState.OriginalState == null)
                    terrainState.OriginalState = TerrainSnapshot.CaptureFromTerrain(terrain, context.Registry);

                TerrainPropertyApplier.ApplyProperties(registry, this, terrain);

                // If the registry returns no id, the previously stored id is kept.
                terrainState.TerrainObjectId = registry.GetGameObjectId(targetObject) ?? terrainState.TerrainObjectId;

                appliedTerrains.Add(terrain);

                // Single task: only base terrain changes
                var baseTask = TerrainGenerator.ApplyBaseTerrainChanges(
                    terrain,
                    this,
                    true,
                    CancellationToken.None
                );

                // The base tasks are collected so they can be awaited together, because border
                // smoothing needs every terrain's heights to be finished.
                tasks.Add(baseTask);
            }
            // Returning from inside the try leaves anyApplied false, so the finally turns the
            // progress flag off.
            if (tasks.Count == 0 || appliedTerrains.Count == 0)
                return ModificationResult.NOTHING_CHANGED;

            // Starts the work without awaiting it. Setting anyApplied afterwards passes
            // responsibility for the progress flag to RunApplyAsync.
            RunApplyAsync();
            anyApplied = true;
            }
            finally
            {
                if (!anyApplied)
                    ProgressBarGuard.UpdateProgress(false);
            }

            // Only clear undo on things we actually modified
            var clearedObjects = new HashSet<GameObject>();

            foreach (var target in operations)
            {
                var obj = target?.targetObject;
                if (obj != null && clearedObjects.Add(obj))
                    ClearUndoForTerrain(obj);
            }

            // Also clear root if different
            if (context.SourceObject != null && clearedObjects.Add(context.SourceObject))
                ClearUndoForTerrain(context.SourceObject);

            // This result is returned even though generation may still be running.
            return ModificationResult.OBJECT_MODIFIED;

            // Continuation that runs after the method has returned. It waits for all base tasks,
            // smooths heights across neighbouring terrains, then runs the later steps over the
            // whole set.
            async void RunApplyAsync()
            {
                try
                {
                    await Task.WhenAll(tasks);

                    TerrainTopologyUtils.SmoothHeightsAcrossBorders(appliedTerrains);

                    await TerrainGenerator.ApplyLaterSteps(
                        appliedTerrains,
                        this,
                        context,
                        true,
                        System.Threading.CancellationToken.None
                    );
                }
                catch (Exception e)
                {
                    // Exceptions stay inside this async void method. Only the base exception's
                    // message is logged, after the localized prefix.
                    TicketProcessing.Logger.LogDetail(Lean.Localization.LeanLocalization.GetTranslationText("terrain-debug") + e.GetBaseException().Message);
                }
                finally
                {
                    // Clears the progress flag on both success and failure, which ends the batch
                    // that was started before the loop.
                    ProgressBarGuard.UpdateProgress(false);
                }
            }
        }

        ModificationResult IModificationHandler.Preview(ExecutionContext context)
        {
            return ModificationResult.NOTHING_CHANGED;
        }
        
        public override string ToString()
        {
            return NimbleModificationService.ModificationToString(this);
        }

        /// <summary>
        /// Fills in a missing settings object or template in place and returns the same instance,
        /// or a new one if the input was null.
        /// </summary>
        private static HeightMapInstanceSettings NormalizeHeight(HeightMapInstanceSettings height)
        {
            height ??= new HeightMapInstanceSettings();
            height.Template ??= new HeightMapTemplateSettings();
            return height;
        }

        /// <summary>
        /// Normalizes the list in place, replacing null entries with defaults. It falls back to the
        /// legacy height only when no entries exist at all.
        /// </summary>
        private static List<HeightMapInstanceSettings> NormalizeHeightMaps(
            List<HeightMapInstanceSettings> heightMaps,
            HeightMapInstanceSettings legacyHeight)
        {
            heightMaps ??= new List<HeightMapInstanceSettings>();

            for (var i = 0; i < heightMaps.Count; i++)
                heightMaps[i] = NormalizeHeight(heightMaps[i]);

            if (heightMaps.Count == 0 && legacyHeight != null)
                heightMaps.Add(NormalizeHeight(legacyHeight));

            return heightMaps;
        }

        /// <summary>
        /// Writes the normalized list back into HeightMaps before returning it, so callers and the
        /// field refer to the same list.
        /// </summary>
        internal List<HeightMapInstanceSettings> RefreshHeightMaps()
        {
            HeightMaps = NormalizeHeightMaps(HeightMaps, Height);
            return HeightMaps;
        }

        /// <summary>
        /// If Height is not null the refreshed list is never empty, so entry 0 is returned. The
        /// NormalizeHeight path only runs when both the list and Height are empty.
        /// </summary>
        internal HeightMapInstanceSettings GetPrimaryHeightMap()
        {
            var heightMaps = RefreshHeightMaps();
            return heightMaps.Count > 0 ? heightMaps[0] : NormalizeHeight(Height);
        }

        /// <summary>
        /// Removes undo history for the Terrain component and its TerrainData. Objects without a
        /// Terrain component are ignored.
        /// </summary>
        private static void ClearUndoForTerrain(GameObject go)
        {
            if (go == null) return;
            var t = go.GetComponent<UnityEngine.Terrain>();
            if (t == null) return;
            if (t.terrainData != null)
                UnityEditor.Undo.ClearUndo(t.terrainData);
            UnityEditor.Undo.ClearUndo(t);
        }
    }
}
