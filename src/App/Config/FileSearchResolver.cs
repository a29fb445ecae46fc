/*
 * Turns user selections into matched nodes of a FileSearchIndex. Each selection is tried first as
 * a registry file id, then as a registry directory id, and a hit is resolved to a node through the
 * entry's path. Failing those, the selection must name a folder node by Id or by normalized path.
 * With no selection the result holds all root nodes. A single selection that resolves to nothing
 * fails the whole call with an error and an empty match list.
 */
using System.Collections.Generic;
using Localization;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;

namespace App.Config
{
    internal static class FileSearchResolver
    {
        /// <summary>
        /// A blank selection becomes an empty list, which resolves to the root nodes.
        /// </summary>
        internal static FileSearchResult ResolveSelection(FileSearchIndex index, NimbleRegistry registry, string selection)
        {
            List<string> selections;
            if (!string.IsNullOrWhiteSpace(selection))
            {
                selections = new List<string> { selection };
            }
            else
            {
                selections = new List<string>();
            }

            return ResolveSelectionList(index, registry, selections);
        }

        internal static FileSearchResult ResolveSelectionList(FileSearchIndex index, NimbleRegistry registry, List<string> selections)
        {
            FileSearchResult result;
            result = new FileSearchResult();
            // A missing index gives a failed result carrying table message th.
            if (index == null)
            {
                result.ErrorMessage = StringTable.th();
                return result;
            }

            if (selections == null || selections.Count == 0)
            {
                result.IsSuccess = true;
                result.MatchedNodes.AddRange(index.RootNodes);
                return result;
            }

            int selectionIndex;
            for (selectionIndex = 0; selectionIndex < selections.Count; selectionIndex++)
            {
                string selection;
                // Blank entries are skipped rather than treated as failures.
                selection = string.IsNullOrWhiteSpace(selections[selectionIndex]) ? string.Empty : selections[selectionIndex].Trim();
                if (string.IsNullOrEmpty(selection))
                {
                    continue;
                }

                // With a null registry the registry lookups are skipped, so only folder ids and
                // folder paths can match.
                if (registry != null)
                {
                    NimbleRegistryEntry fileEntry;
                    fileEntry = registry.FileRegistry.GetById(selection);
                    // A registry hit may be a file or a folder. The direct fallback below accepts
                    // folders only. Matches are not deduplicated, so selecting the same item twice
                    // lists it twice.
                    if (fileEntry != null && TryAddByAssetPath(index, AssetSearchCache.NormalizeAssetPath(fileEntry.FullFilePath), result))
                    {
                        continue;
                    }

                    NimbleRegistryEntry directoryEntry;
                    directoryEntry = registry.DirectoryRegistry.FindById(selection);
                    if (directoryEntry != null && TryAddByAssetPath(index, AssetSearchCache.NormalizeAssetPath(directoryEntry.FullFilePath), result))
                    {
                        continue;
                    }
                }

                // Example: with selections [folderA, unknown], folderA is matched first. Then
                // unknown fails, the list is cleared and the result is failed.
                if (!TryAddFolder(index, selection, result))
                {
                    result.IsSuccess = false;
                    result.MatchedNodes.Clear();
                    result.ErrorMessage = StringTable.tI();
                    return result;
                }
            }

            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// Looks up the exact Id first. A match there that is not a folder fails at once, without
        /// trying the path. Otherwise the selection is normalized and looked up by asset path,
        /// ignoring case.
        /// </summary>
        private static bool TryAddFolder(FileSearchIndex index, string selection, FileSearchResult result)
        {
            if (index == null || string.IsNullOrEmpty(selection) || result == null)
            {
                return false;
            }

            if (index.NodesById.TryGetValue(selection, out ElvoLia.Interactors.Commands.FileSearchNode byId) && byId != null)
            {
                if (byId.Kind != FileNodeKind.Folder)
                {
                    return false;
                }

                result.IsSuccess = true;
                result.MatchedNodes.Add(byId);
                return true;
            }

            string normalizedPath = FilePathNormalizer.NormalizePath(selection);
            if (string.IsNullOrEmpty(normalizedPath))
            {
                return false;
            }

            ElvoLia.Interactors.Commands.FileSearchNode byPath;
            if (!index.NodesByAssetPath.TryGetValue(normalizedPath, out byPath) || byPath == null)
            {
                return false;
            }

            if (byPath.Kind != FileNodeKind.Folder)
            {
                return false;
            }

            result.IsSuccess = true;
            result.MatchedNodes.Add(byPath);
            return true;
        }

        /// <summary>
        /// Normalizes the path again before the lookup. A path not found in the index returns
        /// false, so the caller can fall through to the next option.
        /// </summary>
        private static bool TryAddByAssetPath(FileSearchIndex index, string assetPath, FileSearchResult result)
        {
            if (index == null || string.IsNullOrEmpty(assetPath) || result == null)
            {
                return false;
            }

            assetPath = FilePathNormalizer.NormalizePath(assetPath);

            ElvoLia.Interactors.Commands.FileSearchNode node;
            if (!index.NodesByAssetPath.TryGetValue(assetPath, out node) || node == null)
            {
                return false;
            }

            result.IsSuccess = true;
            result.MatchedNodes.Add(node);
            return true;
        }
    }
}
