/*
 * Editor-side helpers for lists of GameObjects. They turn identifier strings into distinct objects
 * through a caller-supplied lookup, check that a set of objects are instances of one prefab asset,
 * and unload prefab contents that were loaded into preview scenes. The lookup passed to
 * ResolveGameObjects decides what an identifier means, and these methods keep no state between
 * calls.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEditor;
using UnityEditor.SceneManagement;

namespace App.Factories
{
    internal static class GameObjectResolver
    {
        /// <summary>
        /// Order of first appearance is kept and duplicates are removed by instance id, so
        /// identifiers that resolve to the same object add it once. For example, ["Cube", " Cube ",
        /// ""] calls resolve twice with "Cube" and, if both calls return one object, yields a
        /// single entry.
        /// </summary>
        internal static List<GameObject> ResolveGameObjects(List<string> identifiers, Func<string, GameObject> resolve)
        {
            List<GameObject> resolved = new List<GameObject>();
            if (identifiers == null || resolve == null)
            {
                return resolved;
            }
            var seenIds = new HashSet<int>();
            for (int index = 0; index < identifiers.Count; index++)
            {
                string identifier;
                if (!string.IsNullOrWhiteSpace(identifiers[index]))
                {
                    identifier = identifiers[index].Trim();
                }
                else
                {
                    identifier = string.Empty;
                }
                if (string.IsNullOrEmpty(identifier))
                {
                    continue;
                }
                // A null from resolve means the identifier is unknown, and it is skipped without
                // error.
                GameObject gameObject = resolve(identifier);
                if (gameObject == null)
                {
                    continue;
                }
                int instanceId = gameObject.GetInstanceID();
                if (seenIds.Add(instanceId))
                {
                    resolved.Add(gameObject);
                }
            }
            return resolved;
        }

        /// <summary>
        /// True only when every non-null object sits under a prefab instance whose nearest instance
        /// root comes from the same asset path, compared ordinally. One non-prefab object makes it
        /// false, and an empty or all-null list is false because no path is ever recorded.
        /// </summary>
        internal static bool AllSamePrefab(List<GameObject> gameObjects)
        {
            if (gameObjects == null)
            {
                return false;
            }
            string sharedPath = string.Empty;
            for (int index = 0; index < gameObjects.Count; index++)
            {
                GameObject gameObject = gameObjects[index];
                if (gameObject == null)
                {
                    continue;
                }
                string prefabPath = PrefabUtility.GetPrefabAssetPathOfNearestInstanceRoot(gameObject);
                if (string.IsNullOrEmpty(prefabPath))
                {
                    return false;
                }
                if (string.IsNullOrEmpty(sharedPath))
                {
                    sharedPath = prefabPath;
                    continue;
                }
                if (!string.Equals(sharedPath, prefabPath, StringComparison.Ordinal))
                {
                    return false;
                }
            }
            return !string.IsNullOrEmpty(sharedPath);
        }

        /// <summary>
        /// Each distinct root loaded into a preview scene is unloaded once; scene objects stay.
        /// Errors are swallowed so one bad root does not stop the others from being unloaded.
        /// </summary>
        internal static void UnloadPrefabRoots(List<GameObject> gameObjects)
        {
            if (gameObjects == null)
            {
                return;
            }
            var unloadedIds = new HashSet<int>();
            for (int index = 0; index < gameObjects.Count; index++)
            {
                GameObject gameObject = gameObjects[index];
                if (gameObject == null)
                {
                    continue;
                }
                // PrefabUtility.UnloadPrefabContents works on the loaded contents root, so the
                // object's hierarchy root is passed rather than the object itself.
                Transform rootTransform = gameObject.transform.root;
                if (rootTransform == null)
                {
                    continue;
                }
                GameObject root = rootTransform.gameObject;
                int instanceId = root.GetInstanceID();
                if (EditorSceneManager.IsPreviewSceneObject(root) && unloadedIds.Add(instanceId))
                {
                    try
                    {
                        PrefabUtility.UnloadPrefabContents(root);
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
