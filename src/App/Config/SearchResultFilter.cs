/*
 * Narrows search results to files with requested extensions, in two forms: one over an unordered
 * path set and one over a ranked list, which preserves ranking order. Both look each path up in
 * the index, by asset path first and then by id, and drop paths that resolve to no node. Folders
 * are kept only when includeDirectories is set, and files only when their extension is in the
 * requested set, ignoring case; other node kinds are dropped. When normalization leaves no file
 * types, the input is returned unfiltered, folders included.
 */
using System;
using System.Collections.Generic;
using ElvoLia.Interactors.Commands;

namespace App.Config
{
    internal static class SearchResultFilter
    {
        internal static HashSet<string> FilterPathSet(
            FileSearchIndex state,
            HashSet<string> results,
            List<string> fileTypes,
            bool includeDirectories)
        {
            var filtered = new HashSet<string>(StringComparer.Ordinal);
            if (results == null || results.Count == 0)
            {
                return filtered;
            }

            var extensions = ArgumentNormalizer.NormalizeResourcePaths(fileTypes);
            if (extensions.Count == 0)
            {
                foreach (string path in results)
                {
                    filtered.Add(path);
                }

                return filtered;
            }

            var extensionSet = new HashSet<string>(
                extensions,
                StringComparer.OrdinalIgnoreCase);

            foreach (string path in results)
            {
                FileSearchNode node;
                // Once extensions are given, a null index drops every path, since nothing can be
                // looked up.
                if (string.IsNullOrEmpty(path)
                    || state == null
                    || !TryGetNode(state, path, out node)
                    || node == null)
                {
                    continue;
                }

                if (node.Kind == FileNodeKind.Folder)
                {
                    if (includeDirectories)
                    {
                        filtered.Add(path);
                    }
                    continue;
                }

                if (node.Kind != FileNodeKind.File)
                {
                    continue;
                }

                // Compared against Path.GetExtension output, so a requested type matches only if
                // its normalized form equals that output apart from case.
                string nodeExtension = System.IO.Path.GetExtension(node.AssetPath ?? string.Empty);
                if (!string.IsNullOrEmpty(nodeExtension)
                    && extensionSet.Contains(nodeExtension))
                {
                    filtered.Add(path);
                }
            }

            return filtered;
        }

        internal static List<ScoredPath> FilterScoredPaths(
            FileSearchIndex state,
            List<ScoredPath> scoredResults,
            List<string> fileTypes,
            bool includeDirectories)
        {
            var filtered = new List<ScoredPath>();
            if (scoredResults == null || scoredResults.Count == 0)
            {
                return filtered;
            }

            var extensions = ArgumentNormalizer.NormalizeResourcePaths(fileTypes);
            if (extensions.Count == 0)
            {
                filtered.AddRange(scoredResults);
                return filtered;
            }

            var extensionSet = new HashSet<string>(
                extensions,
                StringComparer.OrdinalIgnoreCase);

            // Walks the list in order and adds the original ScoredPath objects, so ranking and
            // scores survive filtering.
            for (int i = 0; i < scoredResults.Count; i++)
            {
                var scored = scoredResults[i];
                FileSearchNode node;
                if (scored == null
                    || string.IsNullOrEmpty(scored.Path)
                    || state == null
                    || !TryGetNode(state, scored.Path, out node)
                    || node == null)
                {
                    continue;
                }

                if (node.Kind == FileNodeKind.Folder)
                {
                    if (includeDirectories)
                    {
                        filtered.Add(scored);
                    }
                    continue;
                }

                if (node.Kind != FileNodeKind.File)
                {
                    continue;
                }

                string nodeExtension = System.IO.Path.GetExtension(node.AssetPath ?? string.Empty);
                if (!string.IsNullOrEmpty(nodeExtension)
                    && extensionSet.Contains(nodeExtension))
                {
                    filtered.Add(scored);
                }
            }

            return filtered;
        }

        /// <summary>
        /// A lookup by asset path wins. A null stored under that asset path falls through to the id
        /// lookup, whose result is returned as-is, so a null found there still reports true;
        /// callers check the node for null for this reason.
        /// </summary>
        private static bool TryGetNode(
            FileSearchIndex state,
            string path,
            out FileSearchNode node)
        {
            if (!string.IsNullOrEmpty(path)
                && state.NodesByAssetPath.TryGetValue(path, out node)
                && node != null)
            {
                return true;
            }

            return state.NodesById.TryGetValue(path, out node);
        }
    }
}
