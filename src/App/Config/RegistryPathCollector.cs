/*
 * Maps registry ids to normalized project-relative paths. Each trimmed id is looked up as a file
 * first, and as a directory only when no file entry exists. The entry's path goes through
 * AssetSearchCache.NormalizeAssetPath into a set, so repeated ids, or ids that share a path, yield
 * one entry. Unknown ids and entries without a path add nothing.
 */
using System;
using System.Collections.Generic;
using Localization;
using ElvoLia.Tickets;

namespace App.Config
{
    internal static class RegistryPathCollector
    {
        internal static HashSet<string> CollectRegistryPaths(FileSearchIndex index, NimbleRegistry registry, List<string> ids)
        {
            HashSet<string> paths;

            paths = new HashSet<string>(StringComparer.Ordinal);
            // The index is only checked for null here. A null or empty id list returns an empty
            // set.
            if (index == null || ids == null || ids.Count == 0)
            {
                return paths;
            }

            int idIndex;

            for (idIndex = 0; idIndex < ids.Count; idIndex++)
            {
                string rawId;

                rawId = ids[idIndex];
                if (string.IsNullOrWhiteSpace(rawId))
                {
                    continue;
                }

                string id;
                id = rawId.Trim();
                NimbleRegistryEntry fileEntry;
                fileEntry = registry.FileRegistry.GetById(id);
                if (fileEntry != null)
                {
                    if (!string.IsNullOrEmpty(fileEntry.FullFilePath))
                    {
                        paths.Add(AssetSearchCache.NormalizeAssetPath(fileEntry.FullFilePath));
                    }

                    // A file entry without a path still ends the lookup for this id, and the
                    // directory registry is not tried.
                    continue;
                }

                NimbleRegistryEntry directoryEntry;
                directoryEntry = registry.DirectoryRegistry.FindById(id);
                if (directoryEntry != null && !string.IsNullOrEmpty(directoryEntry.FullFilePath))
                {
                    paths.Add(AssetSearchCache.NormalizeAssetPath(directoryEntry.FullFilePath));
                }
            }

            return paths;
        }
    }
}
