/*
 * Builds lookup tables and a parent-child tree over a list of search nodes. CreateIndex copies
 * each node and keeps the first copy for each non-empty Id. It then links every kept node to its
 * parent through ParentId and sorts the root and child lists with FileNodeComparer. The tables are
 * filled only during CreateIndex, and the private constructor only creates them empty.
 */
using System;
using System.Collections.Generic;
using ElvoLia.Interactors.Commands;

namespace App.Config
{
    internal sealed class FileSearchIndex
    {
        /// <summary>
        /// Kept node copies in input order.
        /// </summary>
        internal readonly List<FileSearchNode> AllNodes;
        internal readonly Dictionary<string, FileSearchNode> NodesById;
        /// <summary>
        /// Case-insensitive. When two nodes share a path, the first one added keeps the entry.
        /// </summary>
        internal readonly Dictionary<string, FileSearchNode> NodesByAssetPath;
        /// <summary>
        /// Keyed by parent Id. Only parents that have at least one child appear.
        /// </summary>
        internal readonly Dictionary<string, List<FileSearchNode>> ChildrenByParentId;
        /// <summary>
        /// Nodes with an empty ParentId, with a ParentId not found in the index, or with themselves
        /// as parent.
        /// </summary>
        internal readonly List<FileSearchNode> RootNodes;

        private FileSearchIndex()
        {
            AllNodes = new List<FileSearchNode>();
            NodesById = new Dictionary<string, FileSearchNode>(StringComparer.Ordinal);
            NodesByAssetPath = new Dictionary<string, FileSearchNode>(StringComparer.OrdinalIgnoreCase);
            ChildrenByParentId = new Dictionary<string, List<FileSearchNode>>(StringComparer.Ordinal);
            RootNodes = new List<FileSearchNode>();
        }

        internal static FileSearchIndex CreateIndex(List<FileSearchNode> nodes)
        {
            FileSearchIndex index;
            index = new FileSearchIndex();
            if (nodes == null)
            {
                return index;
            }

            int nodeIndex;

            for (nodeIndex = 0; nodeIndex < nodes.Count; nodeIndex++)
            {
                FileSearchNode source;

                source = nodes[nodeIndex];
                if (source == null)
                {
                    continue;
                }

                FileSearchNode copy;

                // The copy runs Normalize, so the Id check and the tables see trimmed ids and
                // normalized paths.
                copy = new FileSearchNode(source);
                // Nodes with an empty id are dropped, and so are repeated ids, so the first node
                // with a given id wins.
                if (string.IsNullOrEmpty(copy.Id) || index.NodesById.ContainsKey(copy.Id))
                {
                    continue;
                }

                index.AllNodes.Add(copy);
                index.NodesById.Add(copy.Id, copy);
                if (!string.IsNullOrEmpty(copy.AssetPath) && !index.NodesByAssetPath.ContainsKey(copy.AssetPath))
                {
                    index.NodesByAssetPath.Add(copy.AssetPath, copy);
                }
            }

            int linkIndex;

            // Linking runs after every node is added, so a child may come before its parent in the
            // input list.
            for (linkIndex = 0; linkIndex < index.AllNodes.Count; linkIndex++)
            {
                FileSearchNode node;

                node = index.AllNodes[linkIndex];
                // Example: a node whose ParentId names a node absent from the list becomes a root
                // rather than being lost.
                if (string.IsNullOrEmpty(node.ParentId) || !index.NodesById.ContainsKey(node.ParentId) || string.Equals(node.ParentId, node.Id, StringComparison.Ordinal))
                {
                    index.RootNodes.Add(node);
                    continue;
                }

                List<FileSearchNode> children;

                if (!index.ChildrenByParentId.TryGetValue(node.ParentId, out children))
                {
                    children = new List<FileSearchNode>();
                    index.ChildrenByParentId.Add(node.ParentId, children);
                }

                children.Add(node);
            }
            FileNodeComparer.SortNodes(index.RootNodes);
            foreach (List<FileSearchNode> children in index.ChildrenByParentId.Values)
            {
                FileNodeComparer.SortNodes(children);
            }

            return index;
        }
    }
}
