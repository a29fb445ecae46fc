/*
 * Applies requested settings to a GameObject in the editor (name, tag, layer, active state,
 * placement, rotation and selection focus) and can turn a scene object into a saved prefab asset.
 * ApplyObjectSettings makes the direct property changes first, then hands placement, rotation and
 * focus to private helpers. Those helpers share a processed set, so each GameObject is handled
 * once per pass. When placement or yaw alignment cannot finish right away, it is retried once on
 * EditorApplication.delayCall. Missing tags and layers are added by editing the tag manager asset
 * through SerializedObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Factories;
using Execution;
using Localization;
using ElvoLia;
using ElvoLia.Tickets;
using TicketProcessing;
using UnityEditor;
using UnityEngine;
using Logger = TicketProcessing.Logger;

namespace App.AssetPaths
{
    internal static class ObjectModificationHelpers
    {
        /// <summary>
        /// Tolerance in degrees for treating a rotation or yaw as already aligned; at or below it
        /// no undo is recorded and nothing is written.
        /// </summary>
        private const float RotationAlignEpsilon = 0.0001f;
        /// <summary>
        /// Unity reserves layer slots 0 to 7 as built-in, so new layer names are only written at
        /// index 8 and above.
        /// </summary>
        private const int BuiltInLayerCount = 8;

        /// <summary>
        /// Returns 1999 without changing anything when the target is null, otherwise 2000 after
        /// trying every requested change. A tag or layer that cannot be created is only logged and
        /// does not change the return code. The out list is created empty here and passed to the
        /// placement, rotation and focus helpers, which also walk its entries.
        /// </summary>
        internal static int ApplyObjectSettings(ObjectModificationExe exe, GameObject targetGameObject, NimbleRegistry registry, AssetPathManager assetPathManager, out List<GameObject> prefabRootObjects)
        {
            prefabRootObjects = new List<GameObject>();

            if (targetGameObject == null)
            {
                return 1999;
            }

            // Set only by the name, tag, layer and active-state edits, so MarkDirty at the end
            // runs only after a real change there; the rotation helpers mark their own transforms.
            var mutationStarted = false;

            // A null, empty or whitespace-only name means no rename, and a name equal to the
            // current one is skipped so no undo step is recorded.
            var renameRequested = !string.IsNullOrWhiteSpace(exe.ObjectSettings.Name);
            if (renameRequested && targetGameObject.name != exe.ObjectSettings.Name)
            {
                ObjectUtility.RecordUndo(targetGameObject, StringTable.renameFileMarker());
                targetGameObject.name = exe.ObjectSettings.Name;
                mutationStarted = true;
            }

            if (!string.IsNullOrWhiteSpace(exe.ObjectSettings.Tag))
            {
                var normalizedTag = exe.ObjectSettings.Tag.Trim();

                // A tag the project lacks is added first; success and failure are both only
                // logged.
                if (!UnityEditorInternal.InternalEditorUtility.tags.Contains(normalizedTag))
                {
                    if (EnsureTagExists(normalizedTag))
                    {
                        Logger.LogFlagged(StringTable.tagCreatedPrefix() + normalizedTag + StringTable.tagCreatedInProjectSuffix(), false);
                    }
                    else
                    {
                        Logger.LogFlagged(StringTable.tagCreateFailedPrefix() + normalizedTag + StringTable.failureMarkerSuffix(), false);
                    }
                }

                // The live tag list is checked again instead of relying on EnsureTagExists, so the
                // tag is assigned only when the project really defines it; Unity throws when an
                // undefined tag is assigned.
                if (UnityEditorInternal.InternalEditorUtility.tags.Contains(normalizedTag) && normalizedTag != targetGameObject.tag)
                {
                    ObjectUtility.RecordUndo(targetGameObject, StringTable.tagLayerFileMarker());
                    targetGameObject.tag = normalizedTag;
                    mutationStarted = true;
                }
            }

            if (!string.IsNullOrWhiteSpace(exe.ObjectSettings.Layer))
            {
                var normalizedLayer = exe.ObjectSettings.Layer.Trim();
                // The layer may be given as a name or as a number; the invariant culture makes
                // "12" parse the same on every machine.
                var explicitLayerIndex = int.TryParse(
                    normalizedLayer,
                    System.Globalization.NumberStyles.Integer,
                    System.Globalization.CultureInfo.InvariantCulture,
                    out var parsedLayerIndex);

                // A layer name always wins, and NameToLayer returns -1 when no layer has that
                // name. For "5" with no layer named "5" the parsed 5 is used, while "40" is
                // outside Unity's 0 to 31 range and stays -1.
                var resolvedLayerIndex = LayerMask.NameToLayer(normalizedLayer);
                if (resolvedLayerIndex == -1 && explicitLayerIndex) {
                    resolvedLayerIndex = (parsedLayerIndex >= 0 && parsedLayerIndex <= 31) ? parsedLayerIndex : -1;
                }
                // Only non-numeric names are created as new layers, so an out-of-range number such
                // as "40" leaves the layer unchanged.
                if (resolvedLayerIndex == -1 && !explicitLayerIndex)
                {
                    if (EnsureLayerExists(normalizedLayer, out resolvedLayerIndex))
                    {
                        Logger.LogFlagged(string.Format(StringTable.layerCreatedFormat(), normalizedLayer, resolvedLayerIndex), false);
                    }
                    else
                    {
                        Logger.LogFlagged(StringTable.layerCreateFailedPrefix() + normalizedLayer + StringTable.failureMarkerSuffix(), false);
                    }
                }

                if (resolvedLayerIndex != -1 && targetGameObject.layer != resolvedLayerIndex)
                {
                    ObjectUtility.RecordUndo(targetGameObject, StringTable.layerFileMarker());
                    targetGameObject.layer = resolvedLayerIndex;
                    mutationStarted = true;
                }
            }

            // Undefined leaves the active state alone; True activates the object and any other
            // value deactivates it.
            if (exe.ObjectSettings.Active != BooleanSetState.Undefined)
            {
                var nextActive = exe.ObjectSettings.Active == BooleanSetState.True;
                if (targetGameObject.activeSelf != nextActive)
                {
                    ObjectUtility.RecordUndo(targetGameObject, StringTable.activeStateFileMarker());
                    targetGameObject.SetActive(nextActive);
                    mutationStarted = true;
                }
            }

            // Placement runs before rotation, so when placement applies immediately, a look-at yaw
            // is measured from the object's new position.
            ApplyPlacementIfRequested(exe, targetGameObject, prefabRootObjects, registry);
            ApplyRotationIfRequested(exe, targetGameObject, prefabRootObjects, registry);
            TryFocusTargetIfRequested(exe, targetGameObject, prefabRootObjects);

            if (mutationStarted)
            {
                ObjectUtility.MarkDirty(targetGameObject, false);
            }

            return 2000;
        }

        /// <summary>
        /// Reparents the target under the registry object named by ParentID. Returns true only when
        /// the parent actually changed; a blank ID, an unresolved parent or an unchanged parent
        /// return false. The local position, rotation and scale are captured before the change and
        /// written back afterwards, so the object keeps its values relative to the new parent
        /// rather than its world pose.
        /// </summary>
        internal static bool ApplyParentSettings(ObjectModificationExe exe, GameObject targetGameObject, NimbleRegistry registry)
        {
            var hierarchyChanged = false;

            if (!string.IsNullOrWhiteSpace(exe.ObjectSettings.ParentID))
            {
                var parentGameObject = registry.FindGameObject(exe.ObjectSettings.ParentID, Direction.Neutral);
                if (parentGameObject != null && targetGameObject.transform.parent != parentGameObject.transform)
                {
                    var previousLocalPosition = new Vector3(targetGameObject.transform.localPosition.x, targetGameObject.transform.localPosition.y, targetGameObject.transform.localPosition.z);
                    var previousLocalRotation = new Quaternion(targetGameObject.transform.localRotation.x, targetGameObject.transform.localRotation.y, targetGameObject.transform.localRotation.z, targetGameObject.transform.localRotation.w);
                    var previousLocalScale = new Vector3(targetGameObject.transform.localScale.x, targetGameObject.transform.localScale.y, targetGameObject.transform.localScale.z);

                    ObjectUtility.Deprecated_BeginObjectMutation(targetGameObject.transform, parentGameObject.transform, StringTable.hierarchyParentFileMarker());
                    ObjectUtility.RecordUndo(targetGameObject.transform, StringTable.transformFileMarker());

                    // Written back after the parent change and after the transform undo record,
                    // replacing whatever local values the reparent produced with the earlier ones.
                    targetGameObject.transform.localPosition = previousLocalPosition;
                    targetGameObject.transform.localRotation = previousLocalRotation;
                    targetGameObject.transform.localScale = previousLocalScale;

                    hierarchyChanged = true;
                }
            }

            return hierarchyChanged;
        }

        /// <summary>
        /// Walks the hierarchy depth-first and maps each node's child-index path to its registry
        /// ID; the root gets the scene ID passed in rather than its own registry ID. For a root
        /// whose second child has one child, entries are keyed by the paths [], [0], [1] and [1,0].
        /// Nodes without an ID are skipped but their children are still walked. With a null
        /// registry only the root gets an entry.
        /// </summary>
        private static void CollectPrefabPaths(Transform node, List<int> path, string rootSceneId, Transform prefabRoot, Dictionary<string, string> prefabObjectData, HashSet<string> seenPath, NimbleRegistry registry)
        {
            if (node == null) {
                return;
            }

                var scenePath = node == prefabRoot
                    ? rootSceneId
                    : registry?.GetGameObjectId(node.gameObject);
            if (!string.IsNullOrEmpty(scenePath))
            {
                prefabObjectData[PrefabObjectData.IndexPathKey(path)] = scenePath;
                // Non-root IDs that differ from the root ID are collected so their old bindings
                // can be removed once the scene objects are gone.
                if (node != prefabRoot && scenePath != rootSceneId)
                {
                    seenPath.Add(scenePath);
                }
            }

            for (var i = 0; i < node.childCount; i++)
            {
                // Each child gets its own copy of the path, so sibling recursions never share one
                // list.
                var childPath = new List<int>(path) { i };
                CollectPrefabPaths(node.GetChild(i), childPath, rootSceneId, prefabRoot, prefabObjectData, seenPath, registry);
            }
        }

        /// <summary>
        /// Converts a scene object into a saved prefab asset and moves its registry identity onto
        /// that asset. Returns null with the registry bindings untouched when the object is null,
        /// IsPrefab is not True, saving fails or the asset has no path. IDs are gathered before the
        /// scene hierarchy is destroyed, old bindings are removed before the asset is registered
        /// under the same scene ID, and the created path is recorded last.
        /// </summary>
        internal static GameObject CreatePrefabFromObject(ObjectModificationExe exe, GameObject sceneGameObject, NimbleRegistry registry, Ticket ticket, AssetPathManager assetPathManager)
        {
            var sceneObjectId = exe.TargetObjectId;

            if (sceneGameObject == null || exe.ObjectSettings.IsPrefab != BooleanSetState.True)
            {
                return null;
            }

            var sourceRoot = sceneGameObject;
            // Inside a prefab instance, the whole outermost instance becomes the source. It is
            // passed to Deprecated_BreakPrefabInstanceInHierarchy while it is still part of an
            // instance, so the saved prefab is built from the full instance rather than a nested
            // piece.
            if (PrefabUtility.IsPartOfPrefabInstance(sourceRoot))
            {
                var instanceRoot = PrefabUtility.GetOutermostPrefabInstanceRoot(sourceRoot);
                if (instanceRoot != null)
                {
                    sourceRoot = instanceRoot;
                }

                if (PrefabUtility.IsPartOfPrefabInstance(sourceRoot))
                {
                    ObjectUtility.Deprecated_BreakPrefabInstanceInHierarchy(sourceRoot);
                }
            }

            var prefabObjectData = new Dictionary<string, string>();
            var seenPath = new HashSet<string>();

            CollectPrefabPaths(sourceRoot.transform, new List<int>(), sceneObjectId, sourceRoot.transform, prefabObjectData, seenPath, registry);

            var prefabAsset = assetPathManager.SavePrefab(exe.ObjectSettings.Name, sourceRoot);
            if (prefabAsset == null)
            {
                Logger.LogNote(StringTable.prefabCreationFailed());
                return null;
            }

            UnityObjectHelper.Validate(prefabAsset);
            var prefabPath = AssetDatabase.GetAssetPath(prefabAsset);
            if (string.IsNullOrEmpty(prefabPath))
            {
                Logger.LogNote(StringTable.prefabAssetPathMissing());
                return null;
            }

            var pathKey = (sceneObjectId);
            // The root's scene ID and every collected descendant ID are unbound before the scene
            // objects are destroyed, so no binding is left pointing at a destroyed object.
            registry.GameObjectRegistry.RemoveBindingsById(pathKey);
            foreach (var seen in seenPath)
            {
                registry.GameObjectRegistry.RemoveBindingsById(seen);
            }

            ObjectUtility.DestroyGameObject(sourceRoot);

            // Registers the asset under the original scene ID together with the index-path map
            // gathered before saving.
            registry.RegisterGameObjectWithMap(prefabPath, prefabAsset.transform, sceneObjectId, prefabObjectData, out _);
            ticket.FileUndoManager.AddCreatedAssetPath(sceneObjectId, prefabPath);
            return prefabAsset;
        }

        /// <summary>
        /// Resolves the optional relative target once, then places the target and each extra root.
        /// The shared processed set means an object listed twice is placed once. A blank
        /// TargetObjectId or a null registry means there is no relative target.
        /// </summary>
        private static void ApplyPlacementIfRequested(ObjectModificationExe exe, GameObject targetGameObject, List<GameObject> prefabRootObjects, NimbleRegistry registry)
        {
            var placement = exe.ObjectSettings.Placement;
            if (placement == null)
            {
                return;
            }

            var processed = new HashSet<GameObject>();
            var placementRelativeTarget = string.IsNullOrWhiteSpace(placement.TargetObjectId) || registry == null
                ? null
                : registry.FindGameObject(placement.TargetObjectId.Trim(), Direction.Neutral);

            ApplyPlacementIfRequested(targetGameObject, processed, placement, registry, placementRelativeTarget);

            if (prefabRootObjects == null)
            {
                return;
            }

            foreach (var prefabGameObject in prefabRootObjects)
            {
                ApplyPlacementIfRequested(prefabGameObject, processed, placement, registry, placementRelativeTarget);
            }
        }

        /// <summary>
        /// Tries placement now. When ObjectPlacementApplier reports false, the same call is
        /// repeated once on the next delayCall with the relative target resolved earlier, not
        /// looked up again.
        /// </summary>
        private static void ApplyPlacementIfRequested(GameObject gameObject, HashSet<GameObject> processed, ObjectPlacementSettings placement, NimbleRegistry registry, GameObject placementRelativeTarget)
        {
            if (gameObject == null)
            {
                return;
            }

            // processed may be null, in which case no deduplication happens.
            if (processed != null && processed.Contains(gameObject))
            {
                return;
            }

            processed?.Add(gameObject);

            if (ObjectPlacementApplier.Deprecated_ApplyPlacement(gameObject, placement, registry, placementRelativeTarget))
            {
                return;
            }

            EditorApplication.delayCall += () =>
            {
                // Unity's overloaded == makes a destroyed object compare equal to null, so a
                // deferred call on an object deleted meanwhile is skipped.
                if (gameObject == null)
                {
                    return;
                }

                ObjectPlacementApplier.Deprecated_ApplyPlacement(gameObject, placement, registry, placementRelativeTarget);
            };
        }

        /// <summary>
        /// Focus is always deferred to delayCall. It selects the target, or the last non-null extra
        /// root when the target is null, and frames it in the last active Scene View, opening one
        /// when none exists.
        /// </summary>
        private static void TryFocusTargetIfRequested(ObjectModificationExe exe, GameObject targetGameObject, List<GameObject> prefabRootObjects)
        {
            if (!exe.ObjectSettings.Focus)
            {
                return;
            }

            var focusTarget = targetGameObject != null
                ? targetGameObject
                : prefabRootObjects?.LastOrDefault(prefabGameObject => prefabGameObject != null);

            if (focusTarget == null)
            {
                return;
            }

            EditorApplication.delayCall += () =>
            {
                if (focusTarget == null)
                {
                    return;
                }

                Selection.activeGameObject = focusTarget;
                var sceneView = SceneView.lastActiveSceneView ?? EditorWindow.GetWindow<SceneView>();
                // Exceptions from framing are caught so they do not escape the delayed callback.
                try
                {
                    sceneView.FrameSelected();
                    SceneView.RepaintAll();
                }
                catch
                {

                }
            };
        }

        /// <summary>
        /// A world rotation override takes precedence and ends the method. Otherwise the
        /// LookAtTargetXZ value is first tried as a compass letter (n, e, s or w) and, only if it
        /// is not one, used as a registry ID to face.
        /// </summary>
        private static void ApplyRotationIfRequested(ObjectModificationExe exe, GameObject targetGameObject, List<GameObject> prefabRootObjects, NimbleRegistry registry)
        {
            var rotation = exe.ObjectSettings.Rotation;

            if (rotation.WorldRotationOverride.Enabled)
            {
                ApplyWorldRotationOverrideIfRequested(targetGameObject, prefabRootObjects, rotation.WorldRotationOverride);
                return;
            }

            if (!rotation.LookAtTargetXZ.Enabled || string.IsNullOrWhiteSpace(rotation.LookAtTargetXZ.Value))
            {
                return;
            }

            var lookAtToken = rotation.LookAtTargetXZ.Value.Trim();
            if (TryApplyTopDownRotationPreset(targetGameObject, prefabRootObjects, lookAtToken))
            {
                return;
            }

            var processed = new HashSet<GameObject>();
            var lookAtTargetGameObject = registry == null ? null : registry.FindGameObject(lookAtToken, Direction.Neutral);

            ApplyRotationIfRequested(targetGameObject, processed, lookAtToken, registry, lookAtTargetGameObject);

            if (prefabRootObjects == null)
            {
                return;
            }

            foreach (var prefabGameObject in prefabRootObjects)
            {
                ApplyRotationIfRequested(prefabGameObject, processed, lookAtToken, registry, lookAtTargetGameObject);
            }
        }

        /// <summary>
        /// Sets an absolute world rotation from Euler degrees on the target and each extra root.
        /// Unlike the preset path there is no tolerance check, so every listed object is written
        /// and marked.
        /// </summary>
        private static void ApplyWorldRotationOverrideIfRequested(GameObject targetGameObject, List<GameObject> prefabRootObjects, Vector3C rotationOverride)
        {
            if (!rotationOverride.Enabled)
            {
                return;
            }

            var processed = new HashSet<GameObject>();
            var roots = new List<GameObject> { targetGameObject };
            if (prefabRootObjects != null)
            {
                roots.AddRange(prefabRootObjects);
            }

            foreach (var root in roots)
            {
                // HashSet.Add returns false for a duplicate, so a root listed twice is rotated
                // once.
                if (root == null || !processed.Add(root))
                {
                    continue;
                }

                ObjectUtility.RecordUndo(root.transform, StringTable.hierarchyRotationFileMarker());
                root.transform.rotation = Quaternion.Euler(rotationOverride.Value);
                ObjectUtility.MarkDirty(root.transform, false);
            }
        }

        // world yaw (Y-up) in degrees; N/E/S/W map to 0/90/180/270.
        private static bool TryApplyTopDownRotationPreset(GameObject rootGameObject, List<GameObject> prefabRootObjects, string token)
        {
            if (!TryParseRotationPreset(token, out var yawDegrees))
            {
                return false;
            }

            ApplyTopDownRotationPresetIfRequested(rootGameObject, prefabRootObjects, yawDegrees);
            return true;
        }

        private static void ApplyTopDownRotationPresetIfRequested(GameObject rootGameObject, List<GameObject> prefabRootObjects, float yawDegrees)
        {
            var processed = new HashSet<GameObject>();
            var targetsInLocalHierarchy = new List<GameObject> { rootGameObject };
            if (prefabRootObjects != null)
            {
                targetsInLocalHierarchy.AddRange(prefabRootObjects);
            }

            foreach (var go in targetsInLocalHierarchy)
            {
                ApplyTopDownRotationPresetIfRequested(go, yawDegrees, processed);
            }
        }

        /// <summary>
        /// Compares whole rotations, not just yaw, so a tilted object already at the right yaw is
        /// still reset to level. For example, Euler(10, 90, 0) with preset E becomes Euler(0, 90,
        /// 0).
        /// </summary>
        private static void ApplyTopDownRotationPresetIfRequested(GameObject gameObject, float yawDegrees, HashSet<GameObject> processed)
        {
            if (gameObject == null || processed.Contains(gameObject))
            {
                return;
            }

            processed.Add(gameObject);

            var targetRotation = Quaternion.Euler(0f, yawDegrees, 0f);
            if (Quaternion.Angle(gameObject.transform.rotation, targetRotation) <= RotationAlignEpsilon)
            {
                return;
            }

            ObjectUtility.RecordUndo(gameObject.transform, StringTable.hierarchyRotationFileMarker());
            gameObject.transform.rotation = targetRotation;
            ObjectUtility.MarkDirty(gameObject.transform, false);
        }

        /// <summary>
        /// Matching is case-insensitive after trimming, so " E " gives 90. Anything other than a
        /// single n, e, s or w returns false with yaw 0.
        /// </summary>
        private static bool TryParseRotationPreset(string token, out float yawDegrees)
        {
            yawDegrees = 0f;

            if (string.IsNullOrWhiteSpace(token))
            {
                return false;
            }

            var normalized = token.Trim().ToLowerInvariant();
            switch (normalized)
            {
                case "n":
                    yawDegrees = 0f;
                    return true;
                case "e":
                    yawDegrees = 90f;
                    return true;
                case "s":
                    yawDegrees = 180f;
                    return true;
                case "w":
                    yawDegrees = 270f;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Aligns now if the look-at target resolved. Otherwise it retries once on delayCall with a
        /// fresh registry lookup by the token, so a target that appears after this call can still
        /// be found.
        /// </summary>
        private static void ApplyRotationIfRequested(GameObject gameObject, HashSet<GameObject> processed, string lookAtToken, NimbleRegistry registry, GameObject lookAtTargetGameObject)
        {
            if (gameObject == null)
            {
                return;
            }

            if (processed.Contains(gameObject))
            {
                return;
            }

            processed.Add(gameObject);

            if (TryAlignYawTowards(gameObject, lookAtTargetGameObject))
            {
                return;
            }

            EditorApplication.delayCall += () =>
            {
                if (gameObject == null)
                {
                    return;
                }

                var refreshedLookAtTarget = registry == null ? null : registry.FindGameObject(lookAtToken, Direction.Neutral);
                TryAlignYawTowards(gameObject, refreshedLookAtTarget);
            };
        }

        /// <summary>
        /// Turns the object about world Y to face the target on the XZ plane while keeping its
        /// current X and Z Euler angles. Returns false only when either object is missing. A target
        /// at the same XZ spot (squared distance ≤ 1e-6) or a yaw already within tolerance counts
        /// as done. For example, an object at (0,0,0) with a target at (1,5,1) flattens to (1,0,1),
        /// giving yaw 45.
        /// </summary>
        private static bool TryAlignYawTowards(GameObject gameObject, GameObject lookAtTargetGameObject)
        {
            if (gameObject == null || lookAtTargetGameObject == null)
            {
                return false;
            }

            var flatDirection = lookAtTargetGameObject.transform.position - gameObject.transform.position;
            flatDirection.y = 0f;
            if (flatDirection.sqrMagnitude <= 1e-06f)
            {
                return true;
            }

            var lookRotation = Quaternion.LookRotation(flatDirection, Vector3.up);
            var currentEuler = gameObject.transform.rotation.eulerAngles;
            var targetYaw = lookRotation.eulerAngles.y;
            // DeltaAngle handles wraparound, so 359.99999 and 0 count as aligned.
            if (Mathf.Abs(Mathf.DeltaAngle(currentEuler.y, targetYaw)) <= RotationAlignEpsilon)
            {
                return true;
            }

            ObjectUtility.RecordUndo(gameObject.transform, StringTable.hierarchyRotationFileMarker());
            gameObject.transform.rotation = Quaternion.Euler(currentEuler.x, targetYaw, currentEuler.z);
            ObjectUtility.MarkDirty(gameObject.transform, false);
            return true;
        }

        /// <summary>
        /// Writes the name into the first empty user layer slot, from index 8 upward, and saves the
        /// assets. Fails with index -1 when the asset or its layer array cannot be found or every
        /// user slot is taken. The name is not checked for existing use, because its caller reaches
        /// it only after NameToLayer failed.
        /// </summary>
        private static bool EnsureLayerExists(string layerName, out int layerIndex)
        {
            layerIndex = -1;

            var tagManagerAssets = AssetDatabase.LoadAllAssetsAtPath(StringTable.ProjectSettings_TagsAndLayersFileName());
            if (tagManagerAssets == null || tagManagerAssets.Length == 0)
            {
                return false;
            }

            // Only the first object loaded from the settings file is edited.
            var tagManager = new SerializedObject(tagManagerAssets[0]);
            var layersProperty = tagManager.FindProperty(StringTable.TagManager_LayersPropertyName());
            if (layersProperty == null)
            {
                return false;
            }

            for (var index = BuiltInLayerCount; index < layersProperty.arraySize; index++)
            {
                var layerProperty = layersProperty.GetArrayElementAtIndex(index);
                if (!string.IsNullOrEmpty(layerProperty.stringValue)) {
                    continue;
                }

                layerProperty.stringValue = layerName;
                tagManager.ApplyModifiedProperties();
                AssetDatabase.SaveAssets();
                layerIndex = index;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true at once for an existing tag; otherwise appends it to the tag array and
        /// saves the assets. Returns false only when the tag manager asset or its tags property
        /// cannot be loaded.
        /// </summary>
        private static bool EnsureTagExists(string tagName)
        {
            if (UnityEditorInternal.InternalEditorUtility.tags.Contains(tagName))
            {
                return true;
            }

            var tagManagerAssets = AssetDatabase.LoadAllAssetsAtPath(StringTable.ProjectSettings_TagsAndLayersFileName());
            if (tagManagerAssets == null || tagManagerAssets.Length == 0)
            {
                return false;
            }

            var tagManager = new SerializedObject(tagManagerAssets[0]);
            var tagsProperty = tagManager.FindProperty(StringTable.TagManager_TagsPropertyName());
            if (tagsProperty == null)
            {
                return false;
            }

            tagsProperty.InsertArrayElementAtIndex(tagsProperty.arraySize);
            // After the insert at arraySize, the last element is the new one and receives the
            // name.
            tagsProperty.GetArrayElementAtIndex(tagsProperty.arraySize - 1).stringValue = tagName;
            tagManager.ApplyModifiedProperties();
            AssetDatabase.SaveAssets();
            return true;
        }

    }
}
