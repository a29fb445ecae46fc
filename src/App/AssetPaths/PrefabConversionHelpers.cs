/*
 * Chooses which GameObject an object modification should act on, based on the requested prefab
 * state, and converts between scene objects and prefabs as needed. Undefined leaves the object
 * alone. True turns a scene object into a prefab asset through ObjectModificationHelpers. Any
 * other value brings a prefab instance or asset back into the scene and moves the target ID's
 * registry binding onto the returned root.
 */
using Execution;
using Localization;
using ElvoLia;
using ElvoLia.Tickets;
using UnityEditor;
using UnityEngine;

namespace App.AssetPaths
{
    internal static class PrefabConversionHelpers
    {
        internal static GameObject ResolvePrefabTarget(ObjectModificationExe exe, GameObject targetGameObject, NimbleRegistry registry, Ticket ticket, AssetPathManager assetPathManager, out bool wasSuccessful)
        {
            if (targetGameObject == null)
            {
                wasSuccessful = false;
                return null;
            }

            if (exe.ObjectSettings.IsPrefab == BooleanSetState.Undefined)
            {
                wasSuccessful = true;
                return targetGameObject;
            }

            // Reached only when a prefab state was requested, before any conversion replaces the
            // target.
            ticket.FileUndoManager.RegisterTarget(exe.TargetObjectId, registry.GameObjectRegistry);

            if (exe.ObjectSettings.IsPrefab == BooleanSetState.True)
            {
                return ApplyPrefabWorkflow(exe, targetGameObject, registry, ticket, assetPathManager, out wasSuccessful);
            }

            return ResolveNonPrefabWorkflow(exe, targetGameObject, registry, out wasSuccessful);
        }

        /// <summary>
        /// An object already part of a prefab asset is returned as is; on conversion failure the
        /// original object is returned with success false.
        /// </summary>
        private static GameObject ApplyPrefabWorkflow(ObjectModificationExe exe, GameObject targetGameObject, NimbleRegistry registry, Ticket ticket, AssetPathManager assetPathManager, out bool success)
        {
            if (PrefabUtility.IsPartOfPrefabAsset(targetGameObject))
            {
                success = true;
                return targetGameObject;
            }

            var converted = ObjectModificationHelpers.CreatePrefabFromObject(exe, targetGameObject, registry, ticket, assetPathManager);
            success = converted != null;
            return success ? converted : targetGameObject;
        }

        private static GameObject ResolveNonPrefabWorkflow(ObjectModificationExe exe, GameObject targetGameObject, NimbleRegistry registry, out bool success)
        {
            var isAsset = PrefabUtility.IsPartOfPrefabAsset(targetGameObject);
            var isSceneInstance = PrefabUtility.IsPartOfPrefabInstance(targetGameObject);

            if (!isAsset && !isSceneInstance)
            {
                success = true;
                return targetGameObject;
            }

            if (isSceneInstance)
            {
                var rootInstance = PrefabUtility.GetOutermostPrefabInstanceRoot(targetGameObject) ?? targetGameObject;
                if (PrefabUtility.IsPartOfPrefabInstance(rootInstance))
                {
                    ObjectUtility.Deprecated_BreakPrefabInstanceInHierarchy(rootInstance);
                }
                ReRegisterPrefabRootToScene(exe.TargetObjectId, rootInstance, registry);

                success = true;
                return rootInstance;
            }

            // For a prefab asset, the outermost prefab is cloned into the scene and renamed with
            // the clone prefix and suffix.
            var instance = ObjectUtility.Deprecated_CloneOutermostToScene(targetGameObject);
            if (instance == null)
            {
                success = false;
                return targetGameObject;
            }

            ObjectUtility.Deprecated_RenameObject(instance, StringTable.cloneNamePrefix() + instance.name + StringTable.cloneHierarchySuffix());

            if (PrefabUtility.IsPartOfPrefabInstance(instance))
            {
                ObjectUtility.Deprecated_BreakPrefabInstanceInHierarchy(instance);
            }
            ReRegisterPrefabRootToScene(exe.TargetObjectId, instance, registry);

            success = true;
            return instance;
        }

        /// <summary>
        /// Reads the earlier prefab ID mapping for the scene ID before RemoveBindingsById runs. It
        /// then binds the new root to the same scene ID and applies those earlier IDs across its
        /// hierarchy.
        /// </summary>
        private static void ReRegisterPrefabRootToScene(string sceneObjectId, GameObject prefabInstanceRoot, NimbleRegistry registry)
        {
            var registryForProxy = registry.GameObjectRegistry;
            registryForProxy.TryGetPrefabIds(sceneObjectId, out var prior);
            registryForProxy.RemoveBindingsById(sceneObjectId);
            registryForProxy.RegisterCreatedObject(prefabInstanceRoot, sceneObjectId);
            registryForProxy.ApplyIdsToHierarchy(prefabInstanceRoot.transform, prior, null, true);
        }
    }
}
