/*
 * Picks which index nodes to return from two key sets, then emits them in tree order. A node's key
 * is its asset path, or its Id when it has no path. Visible keys count only if they belong to the
 * given node list, and any ancestors they bring in are limited to that list too. Indexed keys
 * count if the index resolves them by path or Id, and their ancestors are not limited. The chosen
 * keys are collected by a depth-first walk from the index roots, so output follows the sorted tree
 * rather than input order.
 */
using System;
using System.Collections.Generic;

namespace App.Config
{
    internal static class FileSearchSelector
    {
        /// <summary>
        /// Returns empty for a null index. With includeAncestors false, only the matched keys
        /// themselves are selected.
        /// </summary>
        internal static List<ElvoLia.Interactors.Commands.FileSearchNode> SelectMatchingNodes(List<ElvoLia.Interactors.Commands.FileSearchNode> nodes, FileSearchIndex index, HashSet<string> visibleKeys, HashSet<string> indexedKeys, bool includeAncestors = false)
        {
            List<ElvoLia.Interactors.Commands.FileSearchNode> result;

            result = new List<ElvoLia.Interactors.Commands.FileSearchNode>();
            if (index == null)
            {
                return result;
            }

            HashSet<string> nodeKeys;
            // Keys of the caller's nodes. This set limits which visible keys count and which
            // ancestors AddAncestorsWithin may add.
            nodeKeys = new HashSet<string>(StringComparer.Ordinal);

            if (nodes != null)
            {
                int nodeIndex;

                for (nodeIndex = 0; nodeIndex < nodes.Count; nodeIndex++)
                {
                    ElvoLia.Interactors.Commands.FileSearchNode node;

                    node = nodes[nodeIndex];
                    if (node == null)
                    {
                        continue;
                    }

                    string key;
                    key = GetNodeKey(node);
                    if (!string.IsNullOrEmpty(key))
                    {
                        nodeKeys.Add(key);
                    }
                }
            }

            HashSet<string> matchedVisible;

            matchedVisible = new HashSet<string>(StringComparer.Ordinal);
            if (visibleKeys != null)
            {
                foreach (string visibleKey in visibleKeys)
                {
                    if (string.IsNullOrEmpty(visibleKey) || !nodeKeys.Contains(visibleKey))
                    {
                        continue;
                    }

                    matchedVisible.Add(visibleKey);
                }
            }

            HashSet<string> matchedIndexed;

            matchedIndexed = new HashSet<string>(StringComparer.Ordinal);
            if (indexedKeys != null)
            {
                foreach (string indexedKey in indexedKeys)
                {
                    ElvoLia.Interactors.Commands.FileSearchNode found;

                    if (string.IsNullOrEmpty(indexedKey) || !TryFindNode(index, indexedKey, out found))
                    {
                        continue;
                    }

                    // Stores the found node's key, so an indexed key given as an Id becomes that
                    // node's path when the node has one.
                    matchedIndexed.Add(GetNodeKey(found));
                }
            }

            HashSet<string> selectedKeys;

            selectedKeys = new HashSet<string>(StringComparer.Ordinal);

            foreach (string visibleKey in matchedVisible)
            {
                selectedKeys.Add(visibleKey);
                if (!includeAncestors)
                {
                    continue;
                }

                AddAncestorsWithin(selectedKeys, visibleKey, nodeKeys, index);
            }

            foreach (string indexedKey in matchedIndexed)
            {
                selectedKeys.Add(indexedKey);
                if (!includeAncestors)
                {
                    continue;
                }

                AddAncestors(selectedKeys, indexedKey, index);
            }

            HashSet<string> addedKeys;

            addedKeys = new HashSet<string>(StringComparer.Ordinal);

            // Only nodes reached from a root are emitted, so a selected key that names no node
            // under a root is left out.
            int rootIndex;

            for (rootIndex = 0; rootIndex < index.RootNodes.Count; rootIndex++)
            {
                CollectSelected(index.RootNodes[rootIndex], index, selectedKeys, addedKeys, result);
            }

            return result;
        }

        /// <summary>
        /// Climbs the ParentId links and adds each parent's key. It stops at a parent missing from
        /// the index, at the first parent outside allowedKeys, or at a key already in target.
        /// Example: for X/A/f with allowed keys {X/A/f, X/A}, it adds X/A and stops at X.
        /// </summary>
        private static void AddAncestorsWithin(HashSet<string> target, string key, HashSet<string> allowedKeys, FileSearchIndex index)
        {
            ElvoLia.Interactors.Commands.FileSearchNode node;

            if (!TryFindNode(index, key, out node))
            {
                return;
            }

            string parentKey = node.ParentId;
            while (!string.IsNullOrEmpty(parentKey))
            {
                ElvoLia.Interactors.Commands.FileSearchNode parent;
                if (!TryFindNode(index, parentKey, out parent))
                {
                    break;
                }

                string parentNodeKey = GetNodeKey(parent);
                if (!allowedKeys.Contains(parentNodeKey))
                {
                    break;
                }

                // Stopping at a key that is already present also ends any loop in the ParentId
                // chain.
                if (!target.Add(parentNodeKey))
                {
                    break;
                }

                parentKey = parent.ParentId;
            }
        }

        /// <summary>
        /// The same climb without the allowed-set limit. It adds ancestors up to a root, a parent
        /// missing from the index, or the first key already selected.
        /// </summary>
        private static void AddAncestors(HashSet<string> target, string key, FileSearchIndex index)
        {
            ElvoLia.Interactors.Commands.FileSearchNode node;

            if (!TryFindNode(index, key, out node))
            {
                return;
            }

            string parentKey = node.ParentId;
            while (!string.IsNullOrEmpty(parentKey))
            {
                ElvoLia.Interactors.Commands.FileSearchNode parent;
                if (!TryFindNode(index, parentKey, out parent))
                {
                    break;
                }

                if (!target.Add(GetNodeKey(parent)))
                {
                    break;
                }

                parentKey = parent.ParentId;
            }
        }

        /// <summary>
        /// Walks the whole subtree, even below unselected nodes, so a selected deep node is found
        /// whether or not its ancestors are selected. addedKeys keeps any node from being emitted
        /// twice.
        /// </summary>
        private static void CollectSelected(ElvoLia.Interactors.Commands.FileSearchNode node, FileSearchIndex index, HashSet<string> selectedKeys, HashSet<string> addedKeys, List<ElvoLia.Interactors.Commands.FileSearchNode> result)
        {
            if (node == null)
            {
                return;
            }

            string key;
            key = GetNodeKey(node);
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            if (selectedKeys.Contains(key) && addedKeys.Add(key))
            {
                result.Add(node);
            }

            List<ElvoLia.Interactors.Commands.FileSearchNode> children;

            if (!index.ChildrenByParentId.TryGetValue(node.Id, out children) || children == null)
            {
                return;
            }

            int childIndex;

            for (childIndex = 0; childIndex < children.Count; childIndex++)
            {
                CollectSelected(children[childIndex], index, selectedKeys, addedKeys, result);
            }
        }

        /// <summary>
        /// Path takes priority over Id, matching the order in which TryFindNode looks keys up.
        /// </summary>
        private static string GetNodeKey(ElvoLia.Interactors.Commands.FileSearchNode node)
        {
            if (node == null)
            {
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(node.AssetPath))
            {
                return node.AssetPath;
            }

            return node.Id ?? string.Empty;
        }

        /// <summary>
        /// Tries the path table first, ignoring case, then the Id table with ordinal comparison.
        /// </summary>
        private static bool TryFindNode(FileSearchIndex index, string key, out ElvoLia.Interactors.Commands.FileSearchNode node)
        {
            node = null;

            if (index == null || string.IsNullOrEmpty(key))
            {
                return false;
            }

            if (index.NodesByAssetPath.TryGetValue(key, out ElvoLia.Interactors.Commands.FileSearchNode byPath) && byPath != null)
            {
                node = byPath;
                return true;
            }

            return index.NodesById.TryGetValue(key, out node) && node != null;
        }
    }
}
