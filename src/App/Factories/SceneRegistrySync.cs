/*
 * Re-registers every GameObject in the loaded scenes with the registry's GameObject section,
 * keeping IDs for objects that were registered before. SyncSceneObjects snapshots each instance ID
 * with its registry ID and then clears the existing-object list. It then walks the root
 * hierarchies of each loaded scene, registering every object with its remembered ID or null. The
 * key is GetInstanceID, so an ID carries over only when the object is the same live instance as
 * before.
 */
using System;
using System.Collections.Generic;
using ElvoLia.Tickets;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace App.Factories
{
    internal static class SceneRegistrySync
    {
        internal static void SyncSceneObjects(NimbleRegistry importedRegistry)
        {
            if (importedRegistry == null || importedRegistry.GameObjectRegistry == null)
            {
                return;
            }

            // InstanceId -> ID snapshot before reset, so we can keep IDs stable across rebuilds.
            Dictionary<int, string> existingIdsByInstance = BuildExistingIdMap(importedRegistry.GameObjectRegistry);

            importedRegistry.GameObjectRegistry.ClearExistingObjects();
            int sceneCount = SceneManager.sceneCount;

            for (int sceneIndex = 0; sceneIndex < sceneCount; sceneIndex++)
            {
                Scene loadedScene = SceneManager.GetSceneAt(sceneIndex);
                // Only valid, fully loaded scenes contribute objects.
                if (!loadedScene.IsValid() || !loadedScene.isLoaded)
                {
                    continue;
                }

                GameObject[] rootObjects = loadedScene.GetRootGameObjects();
                for (int rootIndex = 0; rootIndex < rootObjects.Length; rootIndex++)
                {
                    RegisterGameObjectHierarchy(importedRegistry.GameObjectRegistry, rootObjects[rootIndex], existingIdsByInstance);
                }
            }
        }

        /// <summary>
        /// Treats ExistingGameObjectIds and existingGameObjects as parallel lists, pairing index i
        /// of each and stopping at the end of the shorter one. Pairs with an empty ID, or with a
        /// null or destroyed object (Unity's == null), are skipped. The first ID seen for an
        /// instance wins.
        /// </summary>
        private static Dictionary<int, string> BuildExistingIdMap(GameObjectRegistry gameObjectRegistry)
        {
            Dictionary<int, string> idsByInstance = new Dictionary<int, string>();
            if (gameObjectRegistry == null ||
                gameObjectRegistry.ExistingGameObjectIds == null ||
                gameObjectRegistry.existingGameObjects == null)
            {
                return idsByInstance;
            }

            int entryCount = gameObjectRegistry.ExistingGameObjectIds.Count;
            for (int i = 0; i < entryCount; i++)
            {
                if (i >= gameObjectRegistry.existingGameObjects.Count)
                {
                    break;
                }

                string existingId = gameObjectRegistry.ExistingGameObjectIds[i];
                GameObject existingGameObject = gameObjectRegistry.existingGameObjects[i];
                if (string.IsNullOrEmpty(existingId) || existingGameObject == null)
                {
                    continue;
                }

                int instanceId = existingGameObject.GetInstanceID();
                if (!idsByInstance.ContainsKey(instanceId))
                {
                    idsByInstance.Add(instanceId, existingId);
                }
            }

            return idsByInstance;
        }

        private static void RegisterGameObjectHierarchy(
            GameObjectRegistry gameObjectRegistry,
            GameObject rootObject,
            Dictionary<int, string> existingIdsByInstance)
        {
            if (gameObjectRegistry == null || rootObject == null)
            {
                return;
            }

            // Iterative pre-order walk: each object is registered before its children.
            Stack<Transform> pendingTransforms = new Stack<Transform>();
            pendingTransforms.Push(rootObject.transform);

            while (pendingTransforms.Count > 0)
            {
                Transform currentTransform = pendingTransforms.Pop();
                if (currentTransform == null)
                {
                    continue;
                }

                GameObject currentGameObject = currentTransform.gameObject;
                int instanceId = currentGameObject.GetInstanceID();
                string existingId;
                // existingIdsByInstance may be null here, and then every object is registered with
                // a null ID.
                if (existingIdsByInstance != null &&
                    existingIdsByInstance.TryGetValue(instanceId, out existingId) &&
                    !string.IsNullOrEmpty(existingId))
                {
                    gameObjectRegistry.RegisterExistingObject(currentGameObject, existingId);
                }
                else
                {
                    gameObjectRegistry.RegisterExistingObject(currentGameObject, null);
                }

                int childCount = currentTransform.childCount;
                // Children are pushed last to first so they pop in sibling order. With children A
                // and B, B is pushed first and A is registered first.
                for (int childIndex = childCount - 1; childIndex >= 0; childIndex--)
                {
                    pendingTransforms.Push(currentTransform.GetChild(childIndex));
                }
            }
        }
    }
}
