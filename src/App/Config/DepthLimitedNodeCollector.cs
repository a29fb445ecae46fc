/*
 * Gathers the given start nodes and their descendants down to a depth limit, using the index's
 * ChildrenByParentId map. Each start node gets its own recursive walk with its own visited set.
 * The separate results are then merged in start order, and duplicate Ids are dropped so the first
 * occurrence stays.
 */
using System;
using System.Collections.Generic;
using ElvoLia.Interactors.Commands;

namespace App.Config
{
    internal static class DepthLimitedNodeCollector
    {
        /// <summary>
        /// A negative maxDepth means no limit, and 0 returns only the start nodes themselves.
        /// Within each walk the order is depth-first, following the sorted child lists. Null inputs
        /// give an empty list.
        /// </summary>
        internal static List<FileSearchNode> CollectWithinDepth(List<FileSearchNode> startNodes, FileSearchIndex index, int maxDepth)
        {
            List<FileSearchNode> result;
            result = new List<FileSearchNode>();
            if (startNodes == null || index == null)
            {
                return result;
            }

            HashSet<string> visited;
            visited = new HashSet<string>(StringComparer.Ordinal);

            int startIndex;
            for (startIndex = 0; startIndex < startNodes.Count; startIndex++)
            {
                // Each start node is walked on its own, so an earlier, shallower visit does not
                // cut short its descendants.
                List<FileSearchNode> found;
                found = new List<FileSearchNode>();
                Collect(startNodes[startIndex], 0, maxDepth, index, new HashSet<string>(StringComparer.Ordinal), found);

                int foundIndex;
                for (foundIndex = 0; foundIndex < found.Count; foundIndex++)
                {
                    if (visited.Add(found[foundIndex].Id))
                    {
                        result.Add(found[foundIndex]);
                    }
                }
            }

            return result;
        }

        private static void Collect(FileSearchNode node, int depth, int maxDepth, FileSearchIndex index, HashSet<string> visited, List<FileSearchNode> result)
        {
            if (node == null || string.IsNullOrEmpty(node.Id))
            {
                return;
            }

            // Prevents a node from being visited twice within one walk, which also ends any loop
            // in the parent links.
            if (!visited.Add(node.Id))
            {
                return;
            }

            result.Add(node);
            // Example: with maxDepth 1, the start node is added at depth 0 and its children at
            // depth 1, and the walk stops there.
            if (maxDepth >= 0 && depth >= maxDepth)
            {
                return;
            }

            List<FileSearchNode> children;

            if (!index.ChildrenByParentId.TryGetValue(node.Id, out children) || children == null)
            {
                return;
            }

            int childIndex;

            for (childIndex = 0; childIndex < children.Count; childIndex++)
            {
                Collect(children[childIndex], depth + 1, maxDepth, index, visited, result);
            }
        }
    }
}
