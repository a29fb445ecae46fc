/*
 * Looks up, loads and checks prefab data for Unity editor tooling, working over lists of
 * PrefabObjectData and a GameObjectRegistry with its GameObjectRegistryCache. Id lookups match a
 * GameObject to a PrefabObjectData either by root transform or by the asset path
 * GetPrefabAssetPath derives, and return the first entry of that data's ObjectIDs.
 * LoadPrefabAtPath and IsValidForContext both branch on Direction: Forward works with the prefab
 * asset itself, Neutral with contents loaded into a preview scene. ValidateRegistry cross-checks
 * the registry's parallel lists against the cache and reports the first mismatch as a reason
 * string.
 */
using System;
using System.Collections.Generic;
using App.AssetPaths;
using Localization;
using ElvoLia.Tickets;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;
using Logger = TicketProcessing.Logger;

namespace App.Factories
{
    internal static class PrefabHelpers
    {
        /// <summary>
        /// Builds a new list in a fixed order: existing ids, created ids, then every ObjectIDs
        /// entry of loadedPrefabDatas and then of loadedCreatedPrefabDatas. A null id list counts
        /// as empty and a null prefab list adds nothing. Duplicates and null or empty ids are kept.
        /// </summary>
        internal static List<string> CombineObjectIds(List<string> loadedExistingGameObjectIds,
            List<string> loadedCreatedGameObjectIds,
            List<PrefabObjectData> loadedPrefabDatas,
            List<PrefabObjectData> loadedCreatedPrefabDatas)
        {
            if (loadedExistingGameObjectIds == null)
            {
                loadedExistingGameObjectIds = new List<string>();
            }

            if (loadedCreatedGameObjectIds == null)
            {
                loadedCreatedGameObjectIds = new List<string>();
            }

            // Capacity covers only the two plain id lists, and the prefab ids grow the list past
            // it. Example: 3 existing and 2 created ids give capacity 5, and one prefab data with
            // 4 ObjectIDs brings Count to 9.
            var knownIds = new List<string>(loadedExistingGameObjectIds.Count + loadedCreatedGameObjectIds.Count);
            knownIds.AddRange(loadedExistingGameObjectIds);
            knownIds.AddRange(loadedCreatedGameObjectIds);
            AddPrefabObjectIds(knownIds, loadedPrefabDatas);
            AddPrefabObjectIds(knownIds, loadedCreatedPrefabDatas);

            return knownIds;
        }

        /// <summary>
        /// Succeeds only for a root object that is the rootTransform's GameObject of some data, and
        /// the out value receives that data's first ObjectIDs entry. The first matching data
        /// decides: if its ObjectIDs is null or empty the result is false and later datas are not
        /// searched.
        /// </summary>
        internal static bool TryGetPrefabIdForRoot(GameObject go, List<PrefabObjectData> datas, out string relativeFilePath)
        {
            relativeFilePath = string.Empty;
            if (go == null || datas == null)
            {
                return false;
            }

            if (go.transform.root.gameObject != go)
            {
                return false;
            }

            for (int i = 0; i < datas.Count; i++)
            {
                var data = datas[i];
                // Unity's overloaded == treats a destroyed rootTransform as null, so such entries
                // are skipped.
                if (data?.rootTransform == null || data.rootTransform.gameObject != go)
                {
                    continue;
                }

                if (data.ObjectIDs == null || data.ObjectIDs.Count == 0)
                {
                    return false;
                }

                relativeFilePath = data.ObjectIDs[0] ?? string.Empty;
                return !string.IsNullOrEmpty(relativeFilePath);
            }

            return false;
        }

        /// <summary>
        /// Matches by asset path instead of by root. GetPrefabAssetPath returns an empty string for
        /// plain scene objects, which fail at once. Unlike TryGetPrefabIdForRoot, a matching data
        /// without ObjectIDs is skipped and the search goes on.
        /// </summary>
        internal static bool TryGetPrefabIdByPath(GameObject go, List<PrefabObjectData> datas, out string relativeFilePath)
        {
            relativeFilePath = string.Empty;

            string assetPath = GetPrefabAssetPath(go);
            if (string.IsNullOrEmpty(assetPath))
            {
                return false;
            }

            if (datas == null)
            {
                return false;
            }

            for (int i = 0; i < datas.Count; i++)
            {
                var data = datas[i];
                if (data == null || string.IsNullOrEmpty(data.RelativeFilePath))
                {
                    continue;
                }

                // The comparison ignores case, so a stored "Assets/Props/Crate.prefab" matches the
                // asset path "assets/props/crate.prefab".
                if (!string.Equals(AssetPathManager.NormalizeSlashes(data.RelativeFilePath), assetPath, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (data.ObjectIDs == null || data.ObjectIDs.Count == 0)
                {
                    continue;
                }

                relativeFilePath = data.ObjectIDs[0] ?? string.Empty;
                return !string.IsNullOrEmpty(relativeFilePath);
            }

            return false;
        }

        /// <summary>
        /// True when any data's HasObjectAsset accepts originalId. An empty id or a null list gives
        /// false.
        /// </summary>
        internal static bool HasPrefabId(string originalId, List<PrefabObjectData> datas)
        {
            if (string.IsNullOrEmpty(originalId) || datas == null)
            {
                return false;
            }

            for (int i = 0; i < datas.Count; i++)
            {
                if (datas[i].HasObjectAsset(originalId))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null, after logging, for an empty path, a missing asset, a failed load or any
        /// Direction other than Forward and Neutral.
        /// </summary>
        internal static GameObject LoadPrefabAtPath(string relativeFilePath, Direction kind)
        {
            relativeFilePath = AssetPathManager.NormalizeSlashes(relativeFilePath);
            if (string.IsNullOrEmpty(relativeFilePath))
            {
                Logger.LogDetail(StringTable.WP());
                return null;
            }

            GameObject originalPrefab = AssetDatabase.LoadAssetAtPath<GameObject>(relativeFilePath);
            if (originalPrefab == null)
            {
                Logger.LogDetail(StringTable.Wp() + relativeFilePath);
                return null;
            }

            // Forward returns the loaded prefab asset object itself rather than an instance of it.
            if (kind == Direction.Forward)
            {
                return originalPrefab;
            }

            if (kind == Direction.Neutral)
            {
                try
                {
                    // PrefabUtility.LoadPrefabContents loads the prefab into an isolated preview
                    // scene, and Unity expects that root to be released with
                    // PrefabUtility.UnloadPrefabContents.
                    GameObject content = PrefabUtility.LoadPrefabContents(relativeFilePath);
                    if (content == null)
                    {
                        Logger.LogDetail(StringTable.WQ() + relativeFilePath);
                    }

                    return content;
                }
                catch (Exception exception)
                {
                    // A load exception is logged together with the path and becomes a null result
                    // rather than propagating.
                    Logger.LogNote(string.Format(StringTable.Wq(), relativeFilePath, exception));
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Searches PrefabDatas first and falls back to CreatedPrefabDatas, so the first list wins
        /// when both hold instanceId. A match whose path normalizes to empty counts as a miss, and
        /// the second list is still searched.
        /// </summary>
        internal static bool TryGetPrefabPathById(GameObjectRegistry registry, string instanceId, out string prefabPath)
        {
            prefabPath = string.Empty;
            if (registry == null || string.IsNullOrEmpty(instanceId))
            {
                return false;
            }

            if (TryGetPrefabPathFromDatas(registry.PrefabDatas, instanceId, out prefabPath))
            {
                return true;
            }

            return TryGetPrefabPathFromDatas(registry.CreatedPrefabDatas, instanceId, out prefabPath);
        }

        /// <summary>
        /// The first data whose HasObjectAsset accepts instanceId ends the search, and its
        /// RelativeFilePath is returned normalized.
        /// </summary>
        private static bool TryGetPrefabPathFromDatas(List<PrefabObjectData> datas, string instanceId, out string prefabPath)
        {
            prefabPath = string.Empty;
            if (datas == null || string.IsNullOrEmpty(instanceId))
            {
                return false;
            }

            for (int i = 0; i < datas.Count; i++)
            {
                var data = datas[i];
                if (data == null || !data.HasObjectAsset(instanceId))
                {
                    continue;
                }

                prefabPath = AssetPathManager.NormalizeSlashes(data.RelativeFilePath);
                return !string.IsNullOrEmpty(prefabPath);
            }

            return false;
        }

        internal static void NormalizeRelativePaths(List<PrefabObjectData> datas, AssetPathManager assetPaths)
        {
            if (datas == null)
            {
                return;
            }

            for (int i = 0; i < datas.Count; i++)
            {
                datas[i].SaveTo(assetPaths);
            }
        }

        internal static void UnloadAll(List<PrefabObjectData> datas)
        {
            if (datas == null)
            {
                return;
            }

            for (int i = 0; i < datas.Count; i++)
            {
                datas[i]?.Unload();
            }
        }

        /// <summary>
        /// Names from all objects go into one shared set, so a class found on several objects
        /// appears once. A null list gives an empty set.
        /// </summary>
        internal static HashSet<string> CollectComponentTypeNames(List<GameObject> createdGameObjects)
        {
            var idSet = new HashSet<string>();
            if (createdGameObjects == null)
            {
                return idSet;
            }

            for (int i = 0; i < createdGameObjects.Count; i++)
            {
                CollectComponentTypeNamesInto(createdGameObjects[i], idSet);
            }

            return idSet;
        }

        internal static HashSet<string> CollectComponentTypeNamesOf(GameObject go)
        {
            var idSet = new HashSet<string>();
            CollectComponentTypeNamesInto(go, idSet);
            return idSet;
        }

        /// <summary>
        /// Checks run in this order: a null registry, a null cache, null lists, unequal id and
        /// object counts per side, per-side integrity, and finally all ids against cache.KnownIds.
        /// The first failure returns false with a reason; success leaves the reason empty.
        /// </summary>
        internal static bool ValidateRegistry(
            GameObjectRegistry registry,
            GameObjectRegistryCache cache,
            out string reason)
        {
            reason = string.Empty;
            if (registry == null)
            {
                reason = StringTable.WR();
                return false;
            }

            if (cache == null)
            {
                reason = StringTable.Wr();
                return false;
            }

            if (registry.ExistingGameObjectIds == null ||
                registry.existingGameObjects == null ||
                registry.CreatedGameObjectIds == null ||
                registry.createdGameObjects == null)
            {
                reason = StringTable.WS();
                return false;
            }

            // Ids and objects are parallel lists, with index i of one paired with index i of the
            // other.
            if (registry.ExistingGameObjectIds.Count != registry.existingGameObjects.Count)
            {
                reason = string.Format(
                    StringTable.Ws(),
                    registry.ExistingGameObjectIds.Count,
                    registry.existingGameObjects.Count);
                return false;
            }

            if (registry.CreatedGameObjectIds.Count != registry.createdGameObjects.Count)
            {
                reason = string.Format(
                    StringTable.WT(),
                    registry.CreatedGameObjectIds.Count,
                    registry.createdGameObjects.Count);
                return false;
            }

            // Both sides share one ordinal set, so an id used by an existing object and again by a
            // created object fails on the created pass.
            var expectedKnownIds = new HashSet<string>(StringComparer.Ordinal);
            if (!ValidateGameObjectSideRegistryIntegrity(
                    registry.ExistingGameObjectIds,
                    registry.existingGameObjects,
                    cache.ExistingById,
                    cache.ExistingIdByInstanceId,
                    expectedKnownIds,
                    StringTable.Wt(),
                    out reason))
            {
                return false;
            }

            if (!ValidateGameObjectSideRegistryIntegrity(
                    registry.CreatedGameObjectIds,
                    registry.createdGameObjects,
                    cache.CreatedById,
                    cache.CreatedIdByInstanceId,
                    expectedKnownIds,
                    StringTable.WU(),
                    out reason))
            {
                return false;
            }

            // Prefab ids are added after the side checks, so they may repeat each other or a side
            // id without failing.
            AddPrefabObjectIdsToKnownIdSet(registry.PrefabDatas, expectedKnownIds);
            AddPrefabObjectIdsToKnownIdSet(registry.CreatedPrefabDatas, expectedKnownIds);

            // Example: expected {a, b, p1} against a cache holding {a, b} fails with counts 3 and
            // 2, and {a, b} against {a, c} fails with counts 2 and 2.
            if (!expectedKnownIds.SetEquals(cache.KnownIds))
            {
                reason = string.Format(
                    StringTable.Wu(),
                    expectedKnownIds.Count,
                    cache.KnownIds.Count);
                return false;
            }

            return true;
        }

        /// <summary>
        /// For each index it checks that the id is non-empty and not yet seen, that the cache holds
        /// the very same object reference for that id, and, for a non-null object, that the
        /// instance-id map points back to that id. Each accepted id stays in expectedKnownIds for
        /// the caller's later checks.
        /// </summary>
        private static bool ValidateGameObjectSideRegistryIntegrity(
            List<string> ids,
            List<GameObject> gameObjects,
            Dictionary<string, GameObject> objectsById,
            Dictionary<int, string> idsByInstanceId,
            HashSet<string> expectedKnownIds,
            string sideLabel,
            out string reason)
        {
            if (objectsById == null || idsByInstanceId == null)
            {
                reason = sideLabel + StringTable.WV();
                return false;
            }

            // A repeated id collapses into one dictionary key, so it usually fails here first.
            // Example: ids [a, a] against a cache holding only a gives 2 against 1.
            if (ids.Count != objectsById.Count)
            {
                reason = string.Format(
                    StringTable.Wv(),
                    sideLabel,
                    ids.Count,
                    objectsById.Count);
                return false;
            }

            for (int i = 0; i < ids.Count; i++)
            {
                string id = ids[i];
                if (string.IsNullOrEmpty(id))
                {
                    reason = string.Format(StringTable.WW(), sideLabel, i);
                    return false;
                }

                if (!expectedKnownIds.Add(id))
                {
                    reason = StringTable.Ww() + id + StringTable.WX();
                    return false;
                }

                var go = gameObjects[i];
                GameObject cachedGo;
                // ReferenceEquals bypasses Unity's overloaded ==, so a destroyed object matches
                // only itself and a null slot matches only a null cache value.
                if (!objectsById.TryGetValue(id, out cachedGo) || !ReferenceEquals(go, cachedGo))
                {
                    reason = sideLabel + StringTable.Wx() + id + StringTable.bH();
                    return false;
                }

                if (go == null)
                {
                    continue;
                }

                int instanceId = go.GetInstanceID();
                string cachedId;
                if (!idsByInstanceId.TryGetValue(instanceId, out cachedId) ||
                    !string.Equals(cachedId, id, StringComparison.Ordinal))
                {
                    reason = sideLabel + StringTable.WY() + id + StringTable.bH();
                    return false;
                }
            }

            reason = string.Empty;
            return true;
        }

        private static void AddPrefabObjectIds(List<string> ids, List<PrefabObjectData> datas)
        {
            if (ids == null || datas == null)
            {
                return;
            }

            for (int i = 0; i < datas.Count; i++)
            {
                var objectIds = datas[i]?.ObjectIDs;
                if (objectIds != null)
                {
                    ids.AddRange(objectIds);
                }
            }
        }

        /// <summary>
        /// Unlike AddPrefabObjectIds, this drops null and empty ids, and the set absorbs repeats.
        /// </summary>
        private static void AddPrefabObjectIdsToKnownIdSet(List<PrefabObjectData> datas, HashSet<string> knownIds)
        {
            if (datas == null)
            {
                return;
            }

            for (int i = 0; i < datas.Count; i++)
            {
                var ids = datas[i]?.ObjectIDs;
                if (ids == null)
                {
                    continue;
                }

                for (int j = 0; j < ids.Count; j++)
                {
                    if (!string.IsNullOrEmpty(ids[j]))
                    {
                        knownIds.Add(ids[j]);
                    }
                }
            }
        }

        private static void CollectComponentTypeNamesInto(GameObject go, HashSet<string> idSet)
        {
            if (go == null || idSet == null)
            {
                return;
            }

            // Passing true includes inactive children. Type.Name carries no namespace, so
            // same-named classes from different namespaces give a single entry.
            var components = go.GetComponentsInChildren<MonoBehaviour>(true);
            for (int i = 0; i < components.Length; i++)
            {
                if (components[i] != null)
                {
                    idSet.Add(components[i].GetType().Name);
                }
            }
        }

        /// <summary>
        /// Neutral accepts any object that is not part of a prefab asset, and Forward any object
        /// outside a preview scene. Every other Direction, and a null go, gives false.
        /// </summary>
        internal static bool IsValidForContext(GameObject go, Direction kind)
        {
            if (go == null)
            {
                return false;
            }

            switch (kind)
            {
                case Direction.Neutral:
                    return !PrefabUtility.IsPartOfPrefabAsset(go);
                case Direction.Forward:
                    return !EditorSceneManager.IsPreviewSceneObject(go);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns an empty string for a prefab instance in an ordinary scene; otherwise returns
        /// what GetPrefabAssetPath finds, so prefab assets and preview-scene objects still yield a
        /// path.
        /// </summary>
        internal static string GetSafePrefabPath(GameObject go)
        {
            if (go == null)
            {
                return string.Empty;
            }

            if (PrefabUtility.IsPartOfPrefabInstance(go) && !EditorSceneManager.IsPreviewSceneObject(go))
            {
                return string.Empty;
            }

            return GetPrefabAssetPath(go);
        }

        /// <summary>
        /// Takes the first case that applies: a prefab asset gives its own path, a prefab instance
        /// gives its nearest instance root's asset path, and a preview-scene object gives the path
        /// found from its scene root. Plain scene objects and null give an empty string.
        /// </summary>
        internal static string GetPrefabAssetPath(GameObject go)
        {
            if (go == null)
            {
                return string.Empty;
            }

            string path = null;

            if (PrefabUtility.IsPartOfPrefabAsset(go))
            {
                path = AssetDatabase.GetAssetPath(go);
            }
            else if (PrefabUtility.IsPartOfPrefabInstance(go))
            {
                path = PrefabUtility.GetPrefabAssetPathOfNearestInstanceRoot(go);
            }
            else if (EditorSceneManager.IsPreviewSceneObject(go))
            {
                // The lookup goes through the root, so every object under one root gives the same
                // path.
                path = PrefabUtility.GetPrefabAssetPathOfNearestInstanceRoot(go.transform.root.gameObject);
            }

            return string.IsNullOrEmpty(path) ? string.Empty : AssetPathManager.NormalizeSlashes(path);
        }
    }
}
