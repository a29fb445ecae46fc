/*
 * Creates single ObjectKnowledge and FileKnowledge entries whose IDs come from a NimbleRegistry,
 * registering objects and files the registry does not know yet. A scene object reuses its existing
 * ID or is registered. A prefab asset object is found through the PrefabObjectData for its asset
 * path: its sibling-index path from the prefab root is matched against the stored index paths, and
 * the ID at the same position is used. If no match is found, the registry's GetIdForObject
 * supplies the ID.
 */
using System;
using System.Collections.Generic;
using ElvoLia;
using ElvoLia.Tickets;
using ElvoLia.Interactors.Commands;
using UnityEngine;
using Localization;
using Logger = TicketProcessing.Logger;
using GameObject = UnityEngine.GameObject;

namespace App.Factories
{
    internal static class KnowledgeFactory
    {
        /// <summary>
        /// Logs a note and returns a default ObjectKnowledge when the target or registry is null;
        /// otherwise it fills only the ID and name, with the parent flagged false, empty settings
        /// and components, and null for the last two arguments.
        /// </summary>
        internal static ObjectKnowledge CreateObjectKnowledge(GameObject? target, NimbleRegistry? registry)
        {
            if (target == null)
            {
                Logger.LogNote(StringTable.TargetCannotBeEmpty()); return new ObjectKnowledge();
            }

            if (registry == null)
            {
                Logger.LogNote(StringTable.GivenRegistryMustNotBeNull()); return new ObjectKnowledge();
            }

            string targetName = target.name;
            return new ObjectKnowledge(
                GetObjectRegistryId(target, registry),
                targetName,
                new StringC(false, string.Empty),
                new ObjectSettingsKnowledge(),
                new List<ComponentKnowledge>(),
                null,
                null);
        }

        /// <summary>
        /// A blank path returns a default FileKnowledge; otherwise the trimmed path gives the file
        /// name via Path.GetFileName, and only the ID and name are flagged as set.
        /// </summary>
        internal static FileKnowledge CreateFileKnowledge(string? sourcePath, NimbleRegistry? registry)
        {
            if (string.IsNullOrWhiteSpace(sourcePath))
            {
                return new FileKnowledge();
            }

            string trimmed = sourcePath.Trim();
            string name = System.IO.Path.GetFileName(trimmed);
            string goId = GetFileRegistryId(trimmed, registry);
            return new FileKnowledge(
                new StringC(true, goId),
                new StringC(true, name),
                new StringC(false, string.Empty),
                new StringC(false, string.Empty),
                new IntValue(false, 0),
                new LongC(false, 0),
                new IntValue(false, 0));
        }

        internal static string GetObjectRegistryId(GameObject go, NimbleRegistry registry)
        {
            // Prefab assets must resolve by semantic ObjectID, not by scene/instance identity.
            if (UnityEditor.PrefabUtility.IsPartOfPrefabAsset(go))
            {
                return ResolvePrefabAssetObjectId(go, registry);
            }

            // An ID already held for the object is reused; otherwise the object is registered and
            // the ID from RegisterExistingObject is returned.
            string scenedId = registry.GameObjectRegistry.GetExistingIdForObject(go);
            if (!string.IsNullOrEmpty(scenedId))
            {
                return scenedId;
            }

            string preservedScenedId = registry.GameObjectRegistry.RegisterExistingObject(go, null);
            return preservedScenedId;
        }

        /// <summary>
        /// The trimmed path is used both for lookup and for registration, so " a/b " and "a/b"
        /// share one entry.
        /// </summary>
        internal static string GetFileRegistryId(string path, NimbleRegistry registry)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }

            string normalized = path.Trim();
            NimbleRegistryEntry? serializedFile = registry.FileRegistry.GetByPath(normalized);
            if (serializedFile == null)
            {
                return registry.RegisterFile(normalized, null);
            }

            return serializedFile.Id;
        }

        private static string ResolvePrefabAssetObjectId(GameObject assetGo, NimbleRegistry registry)
        {
            string relativePath = UnityEditor.AssetDatabase.GetAssetPath(assetGo);

            // Created prefabs are searched before the main prefab list.
            PrefabObjectData? targetPrefab =
                FindPrefabByPath(registry.GameObjectRegistry.CreatedPrefabDatas, relativePath)
                ?? FindPrefabByPath(registry.GameObjectRegistry.PrefabDatas, relativePath);

            if (targetPrefab == null)
            {
                // After registering, only the main list is searched again; if it is still null,
                // the index lookup returns empty and the object-ID fallback below applies.
                registry.GameObjectRegistry.RegisterExistingPrefab(relativePath, assetGo.transform.root, null);
                targetPrefab = FindPrefabByPath(registry.GameObjectRegistry.PrefabDatas, relativePath);
            }

            string resolvedPrefabObjectId = TryResolvePrefabObjectIdByPathIndex(assetGo.transform, targetPrefab);
            if (string.IsNullOrEmpty(resolvedPrefabObjectId))
            {
                return registry.GameObjectRegistry.GetIdForObject(assetGo);
            }

            return resolvedPrefabObjectId;
        }

        /// <summary>
        /// Searches from the end, so the last entry with a case-insensitively equal path wins.
        /// </summary>
        private static PrefabObjectData? FindPrefabByPath(List<PrefabObjectData> source, string relativePath)
        {
            for (int i = source.Count - 1; i >= 0; i--)
            {
                PrefabObjectData candidate = source[i];
                if (string.Equals(candidate.RelativeFilePath, relativePath, StringComparison.OrdinalIgnoreCase))
                {
                    return candidate;
                }
            }

            return null;
        }

        /// <summary>
        /// IndexPaths and ObjectIDs are paired by position and compared only up to the shorter
        /// count; a null stored ID becomes empty, which also triggers the fallback.
        /// </summary>
        private static string TryResolvePrefabObjectIdByPathIndex(Transform target, PrefabObjectData? prefab)
        {
            if (prefab == null || prefab.IndexPaths == null || prefab.ObjectIDs == null)
            {
                return string.Empty;
            }

            List<int> prefabRelativePath = BuildRelativePrefabIndexPath(target, target.root);
            int comparableCount = Math.Min(prefab.IndexPaths.Count, prefab.ObjectIDs.Count);
            for (int i = 0; i < comparableCount; i++)
            {
                if (IntPathEqualsList(prefab.IndexPaths[i], prefabRelativePath))
                {
                    return prefab.ObjectIDs[i] ?? string.Empty;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Collects sibling indices walking up to the root, then reverses them, e.g. child 2 of
        /// child 0 of the root gives [0, 2], while the root itself gives an empty list.
        /// </summary>
        private static List<int> BuildRelativePrefabIndexPath(Transform target, Transform prefabRoot)
        {
            List<int> reversed = new List<int>();
            Transform cursor = target;
            while (cursor != prefabRoot)
            {
                reversed.Add(cursor.GetSiblingIndex());
                cursor = cursor.parent;
            }

            reversed.Reverse();
            return reversed;
        }

        /// <summary>
        /// Compares the lengths first, then each element in order.
        /// </summary>
        private static bool IntPathEqualsList(IntPath path, List<int> expected)
        {
            List<int> actual = path.Items;
            if (actual.Count != expected.Count)
            {
                return false;
            }

            for (int i = 0; i < actual.Count; i++)
            {
                if (actual[i] != expected[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
