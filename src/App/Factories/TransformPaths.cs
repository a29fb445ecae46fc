/*
 * Gives each transform under a root an index path of child positions, and builds lookups keyed by
 * those paths joined into strings. EnumerateIndexedDescendants is the shared walk: BuildIntPaths
 * wraps each path in an IntPath, and MapObjectIdsByPath pairs each path with an id from a
 * resolver. BuildObjectIdLookup rebuilds the same kind of map from stored ids and IntPaths. The
 * root has the empty path, which joins to the empty-string key.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using ElvoLia.Tickets;

namespace App.Factories
{
    internal static class TransformPaths
    {
        internal static string JoinIndexPath(IReadOnlyList<int> indexPath)
        {
            // Null and empty paths both give the empty string, the key used for the root.
            if (indexPath == null || indexPath.Count == 0)
            {
                return string.Empty;
            }

            return string.Join(Localization.StringTable.n(), indexPath);
        }

        /// <summary>
        /// This is a lazy depth-first walk on an explicit stack. Children are pushed in index order
        /// and popped in reverse. For a root with children A (0) and B (1), where A has child C,
        /// the order is root [], B [1], A [0], C [0,0].
        /// </summary>
        internal static IEnumerable<(Transform Transform, List<int> IndexPath)> EnumerateIndexedDescendants(Transform root)
        {
            if (root == null)
            {
                yield break;
            }

            yield return (root, new List<int>());

            var stack = new Stack<(Transform Transform, List<int> IndexPath)>();
            for (int i = 0; i < root.childCount; i++)
            {
                stack.Push((root.GetChild(i), new List<int> { i }));
            }

            while (stack.Count > 0)
            {
                var current = stack.Pop();
                var currentTransform = current.Transform;
                var indexPath = current.IndexPath;
                // Destroyed children compare equal to null in Unity and are skipped together with
                // their subtrees.
                if (currentTransform == null)
                {
                    continue;
                }

                yield return (currentTransform, indexPath);

                for (int i = 0; i < currentTransform.childCount; i++)
                {
                    // Each child gets its own copy of the path, so lists already yielded are never
                    // changed later.
                    var childPath = new List<int>(indexPath) { i };
                    stack.Push((currentTransform.GetChild(i), childPath));
                }
            }
        }

        internal static List<IntPath> BuildIntPaths(Transform root)
        {
            var paths = new List<IntPath>();
            foreach (var entry in EnumerateIndexedDescendants(root))
            {
                var indexPath = entry.IndexPath;
                paths.Add(new IntPath(indexPath));
            }

            return paths;
        }

        /// <summary>
        /// Builds a map of child object index path to object id.
        /// </summary>
        /// <param name="root"> The root of the object hierarchy. </param>
        /// <param name="resolveId"> Resolves the tracked id for a GameObject. </param>
        /// <returns> A dictionary of child object index path to object id. </returns>
        internal static Dictionary<string, string> MapObjectIdsByPath(Transform root, Func<GameObject, string> resolveId)
        {
            var map = new Dictionary<string, string>();
            if (root == null || resolveId == null)
            {
                return map;
            }

            foreach (var entry in EnumerateIndexedDescendants(root))
            {
                var transform = entry.Transform;
                var indexPath = entry.IndexPath;
                if (transform == null)
                {
                    continue;
                }

                var id = resolveId.Invoke(transform.gameObject);
                if (!string.IsNullOrEmpty(id))
                {
                    // Objects that resolve to no id are left out, so the map can hold fewer
                    // entries than the hierarchy has objects.
                    map[JoinIndexPath(indexPath)] = id;
                }
            }

            return map;
        }

        /// <summary>
        /// Builds a map of child object index path to tracked object id.
        /// </summary>
        /// <param name="data"> The prefab object data containing root and child ids. </param>
        /// <returns> A dictionary of child object index path to object id. </returns>
        internal static Dictionary<string, string> BuildObjectIdLookup(PrefabObjectData data)
        {
            var map = new Dictionary<string, string>(StringComparer.Ordinal);
            if (data?.ObjectIDs == null || data.ObjectIDs.Count == 0)
            {
                return map;
            }

            // The first id belongs to the root and is stored under the empty key before any path
            // is read.
            if (!string.IsNullOrEmpty(data.ObjectIDs[0]))
            {
                map[string.Empty] = data.ObjectIDs[0];
            }

            if (data.IndexPaths == null)
            {
                return map;
            }

            var count = Math.Min(data.ObjectIDs.Count, data.IndexPaths.Count);
            for (var index = 0; index < count; index++)
            {
                var id = data.ObjectIDs[index];
                var path = data.IndexPaths[index];
                if (string.IsNullOrEmpty(id) || path == null)
                {
                    continue;
                }

                var key = JoinIndexPath(path.Items);
                // The first entry for each key wins. An empty path at index 0 therefore does not
                // replace the root id, and later duplicates are ignored.
                if (!map.ContainsKey(key))
                {
                    map.Add(key, id);
                }
            }

            return map;
        }
    }
}
