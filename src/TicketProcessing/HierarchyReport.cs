/*
 * Turns GameObjects into text lines for reports. Each object is described by its name, registry
 * id, instance id, hierarchy path, scene and prefab source, and AppendObjectList writes these into
 * a StringBuilder together with the object's parent and any of its children that were created
 * earlier. BuildCreatedObjectMap supplies the created-object ids that AppendObjectList looks up,
 * and DescribeObject draws on GetHierarchyPath and DescribePrefabSource. Missing objects, ids and
 * paths are written as the StringTable.Ec() placeholder instead of failing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using App.AssetPaths;
using Execution;
using Localization;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ElvoLia;
using ElvoLia.Tickets;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;

namespace TicketProcessing
{
    internal static class HierarchyReport
    {
        internal static void ApplyModification(TicketTracker handle, ObjectModificationExe command, GameObject selected, string path, GameObject prefabRoot)
        {
        }
        /// <summary>
        /// Pairs CreatedGameObjectIds with createdGameObjects by index, so the two lists must stay
        /// aligned; a null registry or a null list yields an empty map.
        /// </summary>
        private static Dictionary<GameObject, string> BuildCreatedObjectMap(GameObjectRegistry registry)
        {
            Dictionary<GameObject, string> dictionary = new Dictionary<GameObject, string>();
            if (registry == null || registry.CreatedGameObjectIds == null || registry.createdGameObjects == null)
            {
                return dictionary;
            }

            // Only the shorter length is used: with 3 ids and 2 objects, the third id is ignored.
            int count = Math.Min(registry.CreatedGameObjectIds.Count, registry.createdGameObjects.Count);
            for (int i = 0; i < count; i++)
            {
                GameObject key = registry.createdGameObjects[i];
                // Unity's == treats destroyed objects as null, so they are skipped. When one
                // object appears twice, the first id seen is kept.
                if (!(key == null) && !dictionary.ContainsKey(key))
                {
                    dictionary[key] = registry.CreatedGameObjectIds[i];
                }
            }

            return dictionary;
        }
        private static void AppendObjectList(StringBuilder sb, string label, List<string> names, List<GameObject> objects, NimbleRegistry registry, Dictionary<GameObject, string> createdGameObjectIds)
        {
            if (names == null || names.Count == 0)
            {
                sb.AppendLine(label + StringTable.EA());
                return;
            }
            // Runs to the longer list so that no entry is dropped: with 2 names and 3 objects,
            // index 2 gets the StringTable.Ea() name together with the third object.
            int count = Math.Max(names.Count, (objects != null) ? objects.Count : 0);
            for (int i = 0; i < count; i++)
            {
                string text = ((i < names.Count) ? names[i] : StringTable.Ea());
                GameObject go = ((objects != null && i < objects.Count) ? objects[i] : null);
                sb.AppendLine(string.Format(StringTable.EB(), i, text, DescribeObject(go, registry, true)));
                if (!(go == null))
                {
                    Transform parent = ((go.transform != null) ? go.transform.parent : null);
                    GameObject parentObject = ((parent != null) ? parent.gameObject : null);
                    // An object with no parent shows the Ec placeholder both for the parent and
                    // for its id.
                    string parentId = ((parentObject != null) ? registry.GetGameObjectId(parentObject) : string.Empty);
                    sb.AppendLine(StringTable.Eb() + DescribeObject(parentObject, registry, false) + StringTable.EC() + (string.IsNullOrEmpty(parentId) ? StringTable.Ec() : parentId) + StringTable.Ci());
                    string value;
                    if (createdGameObjectIds != null && !(parentObject == null) && createdGameObjectIds.TryGetValue(parentObject, out value))
                    {
                        sb.AppendLine(StringTable.ED() + value + StringTable.Ci());
                    }
                    // Listing children needs both the map and at least one child; otherwise the
                    // loop moves on to the next index.
                    if (createdGameObjectIds == null || go.transform == null || go.transform.childCount <= 0)
                    {
                        continue;
                    }
                    List<string> list = new List<string>();
                    // Only direct children found in the created-object map are listed; other
                    // children are left out.
                    foreach (Transform item in go.transform)
                    {
                        string childId;
                        if (item != null && createdGameObjectIds.TryGetValue(item.gameObject, out childId))
                        {
                            list.Add(childId + StringTable.Ed() + item.gameObject.name + StringTable.EE());
                        }
                    }
                    if (list.Count > 0)
                    {
                        sb.AppendLine(StringTable.Ee() + string.Join(StringTable.CI(), (IEnumerable<string>)list));
                    }
                }
            }
        }
        /// <summary>
        /// With no registry, or for an object the registry has no id for, the id slot shows the Ec
        /// placeholder; the instance id is always included.
        /// </summary>
        private static string DescribeObject(GameObject go, NimbleRegistry registry, bool includeHierarchyPath = true)
        {
            if (go == null)
            {
                return StringTable.Ec();
            }
            string id = ((registry != null) ? registry.GetGameObjectId(go) : string.Empty);
            // When includeHierarchyPath is false, only the object's own name is used, as for
            // parent lines.
            string hierarchyPath = (includeHierarchyPath ? GetHierarchyPath(go) : go.name);
            // An object whose scene is not valid gets StringTable.EF() as its scene name.
            string sceneName = (go.scene.IsValid() ? go.scene.name : StringTable.EF());
            string prefabSource = DescribePrefabSource(go);
            return string.Format(StringTable.Ef(), go.name, string.IsNullOrEmpty(id) ? StringTable.Ec() : id, go.GetInstanceID(), hierarchyPath, sceneName, prefabSource);
        }
        /// <summary>
        /// Walks from the object up through each parent, then reverses the list, so Root &gt; Arm
        /// &gt; Hand gives the names Root, Arm, Hand joined with StringTable.n().
        /// </summary>
        private static string GetHierarchyPath(GameObject go)
        {
            if (go == null || go.transform == null)
            {
                return StringTable.Ec();
            }
            List<string> list = new List<string>();
            for (Transform current = go.transform; current != null; current = current.parent)
            {
                list.Add(current.name);
            }
            list.Reverse();
            return string.Join(StringTable.n(), (IEnumerable<string>)list);
        }
        /// <summary>
        /// Checks for a prefab asset before a prefab instance, and returns StringTable.BS() for an
        /// object that is neither. An empty asset path is kept empty rather than normalized.
        /// </summary>
        private static string DescribePrefabSource(GameObject go)
        {
            if (go == null)
            {
                return StringTable.Ec();
            }
            if (PrefabUtility.IsPartOfPrefabAsset(go))
            {
                string assetPath = AssetDatabase.GetAssetPath(go);
                if (!string.IsNullOrEmpty(assetPath))
                {
                    assetPath = AssetPathManager.NormalizeSlashes(assetPath);
                }
                return StringTable.EG() + assetPath;
            }
            if (PrefabUtility.IsPartOfPrefabInstance(go))
            {
                // For a nested instance, this is the asset path of the nearest instance root's
                // prefab.
                string prefabAssetPathOfNearestInstanceRoot = PrefabUtility.GetPrefabAssetPathOfNearestInstanceRoot(go);
                if (!string.IsNullOrEmpty(prefabAssetPathOfNearestInstanceRoot))
                {
                    prefabAssetPathOfNearestInstanceRoot = AssetPathManager.NormalizeSlashes(prefabAssetPathOfNearestInstanceRoot);
                }
                return StringTable.Eg() + prefabAssetPathOfNearestInstanceRoot;
            }
            return StringTable.BS();
        }
        /// <summary>
        /// Each number is a child index at the next depth, so [1, 0] means
        /// root.GetChild(1).GetChild(0). A null path, or one with no items, returns root itself.
        /// </summary>
        private static Transform ResolveChildPath(Transform root, IntPath path)
        {
            if (root == null)
            {
                return null;
            }
            if (path == null || path.Items == null || path.Items.Count == 0)
            {
                return root;
            }
            Transform current = root;
            foreach (int item in path.Items)
            {
                if (current == null)
                {
                    return null;
                }
                // A negative or too-large index at any depth returns null rather than throwing: a
                // root with one child and the path [1] gives null.
                if (item < 0 || item >= current.childCount)
                {
                    return null;
                }
                current = current.GetChild(item);
            }
            return current;
        }
        /// <summary>
        /// Null or whitespace input returns the Ec placeholder. Otherwise, each character that
        /// Path.GetInvalidFileNameChars reports for the platform becomes an underscore and the ends
        /// are trimmed, so "a/b " becomes "a_b".
        /// </summary>
        private static string SanitizeFileName(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return StringTable.Ec();
            }
            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            foreach (char oldChar in invalidFileNameChars)
            {
                value = value.Replace(oldChar, '_');
            }
            return value.Trim();
        }
    }
}
