/*
 * Runs a file search command from start to finish and stores the outcome on the command.
 * ExecuteSearch resolves the requested search areas in the index from AssetSearchCache and
 * collects nodes down to the maximum depth. It ranks and filters those nodes against the queries
 * and extensions, trims the list, and then selects the visible nodes along with any explicitly
 * named targets. The selected nodes get registry ids and then parent ids before they become a
 * FileContextGroup. That group can be merged with an earlier group and topped up with targets it
 * does not already hold.
 */
using System;
using System.Collections.Generic;
using AnimatorExport;
using App.AssetPaths;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;

namespace App.Config
{
    internal static class FileSearchExecutor
    {
        /// <summary>
        /// Returns false and leaves ContextGroup alone when the command or its arguments are null.
        /// Returns false with ErrorMessage set when area resolution fails. Otherwise returns true
        /// with ContextGroup replaced by the newly built group.
        /// </summary>
        internal static bool ExecuteSearch(SearchFiles command, NimbleRegistry registry, FileContextGroup mergeTarget = null)
        {
            if (command == null || command.Arguments == null)
            {
                return false;
            }

            command.ClearErrorState();

            if (mergeTarget != null)
            {
                mergeTarget.Key();
            }

            // This is set before any step that can fail, so a failed area resolution leaves an
            // empty group instead of the group from a previous run.
            command.ContextGroup = new FileContextGroup();

            FileSearchIndex searchIndex = AssetSearchCache.GetIndex();
            FileSearchResult resolvedAreas = FileSearchResolver.ResolveSelectionList(searchIndex, registry, command.Arguments.SearchAreas);
            if (!resolvedAreas.IsSuccess)
            {
                command.ErrorMessage = resolvedAreas.ErrorMessage;
                return false;
            }

            List<FileSearchNode> searchNodes = DepthLimitedNodeCollector.CollectWithinDepth(
                resolvedAreas.MatchedNodes,
                searchIndex,
                command.Arguments.MaxDepth);

            // This flag drives three later choices: whether the result limit applies, how
            // filtering treats the candidates, and whether ancestors are included.
            bool hasSearchQueries = command.Arguments.SearchQueries.Count > 0;

            List<ScoredPath> rawCandidates = SearchRanker.Instance.BuildScoredPaths(
                searchIndex,
                searchNodes,
                command.Arguments.SearchQueries);

            List<ScoredPath> filteredCandidates = SearchResultFilter.FilterScoredPaths(
                searchIndex,
                rawCandidates,
                command.Arguments.Extensions,
                hasSearchQueries);

            // Trims the list in place, so the path set built next holds only the kept candidates.
            ApplyResultLimit(filteredCandidates, command.Arguments, hasSearchQueries);

            HashSet<string> matchedNodeIds = ScoredPath.ToPathSet(filteredCandidates);
            HashSet<string> explicitTargetNodeIds = RegistryPathCollector.CollectRegistryPaths(
                searchIndex,
                registry,
                command.Arguments.Targets);

            // A search with no queries that names targets drops the area-wide matches, so only the
            // explicit target set feeds the selection.
            if (!hasSearchQueries && command.Arguments.Targets.Count > 0)
            {
                matchedNodeIds.Clear();
            }

            // Without queries, or when search areas are given, the matches come with their
            // ancestor folders.
            bool includeAncestors = !hasSearchQueries || command.Arguments.SearchAreas.Count > 0;
            List<FileSearchNode> visibleNodes = FileSearchSelector.SelectMatchingNodes(
                searchNodes,
                searchIndex,
                matchedNodeIds,
                explicitTargetNodeIds,
                includeAncestors);

            // Ids must be assigned before ResolveParentIds, which reads node.Id to link each path
            // to its parent.
            AssignRegistryIds(visibleNodes, registry);
            ResolveParentIds(visibleNodes);

            FileContextGroup outputGroup = FileKnowledgeBuilder.BuildFileContextGroup(visibleNodes, command.Arguments, FileMetricsProvider.Instance);
            if (mergeTarget != null)
            {
                // Explicit targets are added only after the merge, and only those whose id the
                // merged group does not already contain.
                outputGroup.Merge(mergeTarget, null);
                MergeExplicitTargets(outputGroup, searchIndex, explicitTargetNodeIds, command.Arguments, registry);
            }

            command.ContextGroup = outputGroup;
            return true;
        }
        
        /// <summary>
        /// Builds file knowledge for the explicit targets the same way as the main path, then
        /// appends each entry whose Id.Value is not yet present, compared ordinally. Ids that
        /// resolve to no node are skipped, and so is knowledge with a null or empty id.
        /// </summary>
        private static void MergeExplicitTargets(FileContextGroup outputGroup, FileSearchIndex searchIndex, HashSet<string> explicitTargetNodeIds, FilesSearchArguments args, NimbleRegistry registry)
        {
            if (outputGroup == null || searchIndex == null || explicitTargetNodeIds == null || explicitTargetNodeIds.Count == 0)
            {
                return;
            }

            List<FileSearchNode> selectedNodes = new List<FileSearchNode>();
            foreach (string nodeID in explicitTargetNodeIds)
            {
                FileSearchNode selectedNode = ResolveSelectedNode(searchIndex, nodeID);
                if (selectedNode == null)
                {
                    continue;
                }
                selectedNodes.Add(selectedNode);
            }

            AssignRegistryIds(selectedNodes, registry);
            ResolveParentIds(selectedNodes);
            FileContextGroup selectedFiles = FileKnowledgeBuilder.BuildFileContextGroup(selectedNodes, args, FileMetricsProvider.Instance);

            HashSet<string> existingIds = new HashSet<string>(StringComparer.Ordinal);
            for (int i = 0; i < outputGroup.FileKnowledges.Count; i++)
            {
                FileKnowledge knowledge = outputGroup.FileKnowledges[i];
                if (knowledge == null || knowledge.Id == null || string.IsNullOrEmpty(knowledge.Id.Value))
                {
                    continue;
                }

                existingIds.Add(knowledge.Id.Value);
            }

            for (int i = 0; i < selectedFiles.FileKnowledges.Count; i++)
            {
                FileKnowledge knowledge = selectedFiles.FileKnowledges[i];
                if (knowledge == null || knowledge.Id == null || string.IsNullOrEmpty(knowledge.Id.Value))
                {
                    continue;
                }

                // Add returns false for an id already seen, which also drops a target repeated
                // within selectedFiles.
                if (!existingIds.Add(knowledge.Id.Value))
                {
                    continue;
                }

                outputGroup.FileKnowledges.Add(new FileKnowledge(knowledge));
            }
        }

        /// <summary>
        /// Treats the string first as an asset path and then as a node id. If it matches both, the
        /// path lookup wins.
        /// </summary>
        private static FileSearchNode ResolveSelectedNode(FileSearchIndex searchIndex, string nodeID)
        {
            if (searchIndex == null || string.IsNullOrEmpty(nodeID))
            {
                return null;
            }

            if (searchIndex.NodesByAssetPath.TryGetValue(nodeID, out FileSearchNode nodeByPath) && nodeByPath != null)
            {
                return nodeByPath;
            }

            if (searchIndex.NodesById.TryGetValue(nodeID, out FileSearchNode nodeById) && nodeById != null)
            {
                return nodeById;
            }

            return null;
        }

        /// <summary>
        /// Gives each node the id its registry already holds for the node's full path, or registers
        /// the path and uses the new id, so this call can add registry entries. File nodes use
        /// FileRegistry and every other kind uses DirectoryRegistry.
        /// </summary>
        internal static void AssignRegistryIds(List<FileSearchNode> nodes, NimbleRegistry registry)
        {
            foreach (FileSearchNode node in nodes)
            {
                string normalizedPath = AssetPathManager.ResolveFullPath(node.AssetPath);
                if (node.Kind == FileNodeKind.File)
                {
                    NimbleRegistryEntry registryEntry = registry.FileRegistry.GetByPath(normalizedPath);
                    node.Id = registryEntry != null ? registryEntry.Id : registry.FileRegistry.AddFile(normalizedPath, null);
                }
                else
                {
                    NimbleRegistryEntry registryEntry = registry.DirectoryRegistry.FindByPath(normalizedPath);
                    node.Id = registryEntry != null ? registryEntry.Id : registry.DirectoryRegistry.AddDirectory(normalizedPath);
                }
            }
        }

        /// <summary>
        /// Points each node's ParentId at another node in the same list, or sets it to an empty
        /// string when the parent is not in the list. A node whose parent was not selected
        /// therefore becomes a root.
        /// </summary>
        private static void ResolveParentIds(List<FileSearchNode> nodes)
        {
            if (nodes == null || nodes.Count == 0)
            {
                return;
            }

            // Paths match ignoring case and ids match exactly. When two nodes share a path, the
            // later node's id is kept.
            Dictionary<string, string> idsByAssetPath = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            HashSet<string> knownIds = new HashSet<string>(StringComparer.Ordinal);
            for (int i = 0; i < nodes.Count; i++)
            {
                FileSearchNode node = nodes[i];
                if (node == null || string.IsNullOrEmpty(node.Id))
                {
                    continue;
                }

                knownIds.Add(node.Id);
                if (!string.IsNullOrEmpty(node.AssetPath))
                {
                    idsByAssetPath[node.AssetPath] = node.Id;
                }
            }

            for (int i = 0; i < nodes.Count; i++)
            {
                FileSearchNode node = nodes[i];
                if (node == null)
                {
                    continue;
                }

                // An existing ParentId is kept only when it names a node in this list.
                if (!string.IsNullOrEmpty(node.ParentId) && knownIds.Contains(node.ParentId))
                {
                    continue;
                }

                if (string.IsNullOrEmpty(node.ParentAssetPath))
                {
                    node.ParentId = string.Empty;
                    continue;
                }

                // The raw parent path is tried first, then its ResolveFullPath form, which only
                // hits if some node's AssetPath is stored in that form. Example: a file with
                // ParentAssetPath "Assets/A" and a folder node at "assets/a" with id d1 gets
                // ParentId d1.
                if (!idsByAssetPath.TryGetValue(node.ParentAssetPath, out string parentId))
                {
                    string normalizedParentPath = AssetPathManager.ResolveFullPath(node.ParentAssetPath);
                    idsByAssetPath.TryGetValue(normalizedParentPath, out parentId);
                }

                node.ParentId = parentId ?? string.Empty;
            }
        }

        /// <summary>
        /// Applies only when there are queries. A MaxResults of -1 disables the limit, a positive
        /// value replaces the default of 75, and zero or any other negative value keeps 75.
        /// </summary>
        private static void ApplyResultLimit(List<ScoredPath> candidates, FilesSearchArguments args, bool hasSearchQueries)
        {
            if (!hasSearchQueries || candidates == null || candidates.Count == 0)
            {
                return;
            }

            int maxResults = 75;
            if (args != null)
            {
                if (args.MaxResults == -1)
                {
                    return;
                }

                if (args.MaxResults > 0)
                {
                    maxResults = args.MaxResults;
                }
            }

            if (candidates.Count <= maxResults)
            {
                return;
            }

            // Keeps the first maxResults entries in the order they arrived. Example: with the
            // default, 100 candidates lose 25 entries starting at index 75, leaving indices 0 to
            // 74.
            candidates.RemoveRange(maxResults, candidates.Count - maxResults);
        }
    }
}
