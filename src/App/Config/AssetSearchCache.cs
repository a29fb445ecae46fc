/*
 * Builds and caches a flat list of search nodes for the editor's asset paths, and hands out a new
 * FileSearchIndex built from that list. GetIndex calls EnsureCache. On first use, or after a
 * reset, EnsureCache fills the static list from AssetDatabase.GetAllAssetPaths through
 * CollectProjectNodes and hooks package-import completion to ResetCache. ResetCache only drops the
 * list, and the next GetIndex rebuilds it. The nested AssetPostprocessor calls ResetCache after
 * assets are imported, deleted or moved. The registry helpers turn registry entries into nodes
 * that use registry ids, with parent ids found by matching paths. NormalizeAssetPath turns
 * absolute paths under the project root into relative ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Localization;
using App.AssetPaths;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using UnityEditor;
using UnityEngine;

namespace App.Config
{
    internal static class AssetSearchCache
    {
        /// <summary>
        /// Null means the list is not built, and EnsureCache treats null as the signal to rebuild.
        /// This static state is shared by every caller.
        /// </summary>
        private static List<FileSearchNode> cachedNodes;
        /// <summary>
        /// Keeps the package-import handler to one subscription, since EnsureCache runs again after
        /// each reset.
        /// </summary>
        private static bool importCallbackRegistered;

        /// <summary>
        /// Each call builds a new index from the cached list. CreateIndex copies every node, so
        /// callers never hold the cache's own node objects.
        /// </summary>
        internal static FileSearchIndex GetIndex()
        {
            EnsureCache();
            return FileSearchIndex.CreateIndex(cachedNodes);
        }

        /// <summary>
        /// Only clears the list; the rebuild happens lazily at the next GetIndex. The import
        /// handler stays registered.
        /// </summary>
        internal static void ResetCache()
        {
            cachedNodes = null;
        }

        private static void EnsureCache()
        {
            if (cachedNodes != null)
            {
                return;
            }

            cachedNodes = new List<FileSearchNode>();
            CollectProjectNodes(cachedNodes);
            RegisterImportCallback();
        }

        private static void RegisterImportCallback()
        {
            if (importCallbackRegistered)
            {
                return;
            }

            importCallbackRegistered = true;
            // The anonymous delegate cannot be unsubscribed later, which is why the flag above
            // guards against adding it twice.
            AssetDatabase.importPackageCompleted += delegate { ResetCache(); };
        }

        /// <summary>
        /// Works in three passes. First it keeps the normalized paths that pass the table-string
        /// filters. Then it gathers the parent directory of every kept path. Finally it emits one
        /// File node per ordinary path and one Folder node per folder in the collected chains. Both
        /// kinds use their path as Id and their parent's path as ParentId, and CreateIndex later
        /// links parent and child through these.
        /// </summary>
        private static void CollectProjectNodes(List<FileSearchNode> nodes)
        {
            if (nodes == null)
            {
                return;
            }

            string[] allPaths;
            allPaths = AssetDatabase.GetAllAssetPaths();

            HashSet<string> assetPaths;
            // Case-insensitive, so paths that differ only in letter case collapse into one entry.
            assetPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            int pathIndex;
            for (pathIndex = 0; pathIndex < allPaths.Length; pathIndex++)
            {
                string path;
                path = FilePathNormalizer.NormalizePath(allPaths[pathIndex]);
                // Drops empty paths and paths ending with table string hH.
                if (string.IsNullOrEmpty(path) || path.EndsWith(StringTable.hH(), StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Keeps only paths that start with table string GI or that equal table string Y
                // exactly.
                if (!path.StartsWith(StringTable.GI(), StringComparison.OrdinalIgnoreCase) && !string.Equals(path, StringTable.Y(), StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                assetPaths.Add(path);
            }

            // Every directory that directly contains at least one kept path. IsCacheFile receives
            // this set along with each path.
            HashSet<string> parentDirectories;
            parentDirectories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string assetPath in assetPaths)
            {
                string directory;
                directory = GetDirectoryPath(assetPath);
                if (!string.IsNullOrEmpty(directory))
                {
                    parentDirectories.Add(directory);
                }
            }

            HashSet<string> folders;
            // Seeded with the Y root so that it gets a folder node even if no chain adds it.
            folders = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { StringTable.Y() };

            foreach (string assetPath in assetPaths)
            {
                // A path that IsCacheFile accepts becomes a folder chain itself, starting from
                // that path, and gets no File node.
                if (AssetPathManager.IsCacheFile(assetPath, parentDirectories))
                {
                    AddFolderChain(folders, assetPath);
                    continue;
                }

                string directory;
                directory = GetDirectoryPath(assetPath);

                // Adds the file's directory and each ancestor of it, up to Y, as folders.
                AddFolderChain(folders, directory);

                string fileName;
                fileName = Path.GetFileName(assetPath);
                // Fallback that keeps Name non-empty when the path has no file-name part.
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = assetPath;
                }

                nodes.Add(new FileSearchNode(
                    assetPath,
                    fileName,
                    directory,
                    assetPath,
                    FileNodeKind.File,
                    directory));
            }

            foreach (string folder in folders)
            {
                if (string.IsNullOrEmpty(folder))
                {
                    continue;
                }

                string folderPath;
                folderPath = FilePathNormalizer.NormalizePath(folder);

                string parentPath;
                // The Y root gets an empty parent, so CreateIndex places it among the roots. Every
                // other folder's parent is its path minus the last segment. For example,
                // X/Sub/Leaf gets X/Sub.
                parentPath = string.Equals(folderPath, StringTable.Y(), StringComparison.OrdinalIgnoreCase)
                    ? string.Empty
                    : GetParentPath(folderPath);

                string folderName;
                folderName = Path.GetFileName(folderPath);
                if (string.IsNullOrEmpty(folderName))
                {
                    folderName = folderPath;
                }

                nodes.Add(new FileSearchNode(
                    folderPath,
                    folderName,
                    parentPath,
                    folderPath,
                    FileNodeKind.Folder,
                    parentPath));
            }
        }

        /// <summary>
        /// Starts from the normalized path and moves up one GetParentPath step at a time, adding
        /// each level. It stops after adding Y, at a path that does not start with Y, or when no
        /// parent remains.
        /// </summary>
        private static void AddFolderChain(HashSet<string> folders, string path)
        {
            if (folders == null || string.IsNullOrWhiteSpace(path))
            {
                return;
            }

            string current;
            current = FilePathNormalizer.NormalizePath(path);

            while (!string.IsNullOrEmpty(current))
            {
                // Plain string-prefix test against Y, so the chain never climbs past the root.
                if (!current.StartsWith(StringTable.Y(), StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }

                folders.Add(current);
                if (string.Equals(current, StringTable.Y(), StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }

                current = GetParentPath(current);
            }
        }

        /// <summary>
        /// Registry folders keep the registry Id rather than a path. ParentId is the id of the
        /// registry folder whose path equals this folder's parent path. If none matches, ParentId
        /// is empty and CreateIndex makes the node a root.
        /// </summary>
        private static void AddRegistryDirectories(List<FileSearchNode> nodes, NimbleRegistry registry)
        {
            if (registry.DirectoryRegistry == null || registry.DirectoryRegistry.DirectoriesOnDisk == null)
            {
                return;
            }

            int entryIndex;
            for (entryIndex = 0; entryIndex < registry.DirectoryRegistry.DirectoriesOnDisk.Count; entryIndex++)
            {
                NimbleRegistryEntry entry;

                entry = registry.DirectoryRegistry.DirectoriesOnDisk[entryIndex];
                // Entries without an id or without a path are skipped.
                if (entry == null || string.IsNullOrWhiteSpace(entry.Id) || string.IsNullOrWhiteSpace(entry.FullFilePath))
                {
                    continue;
                }

                string assetPath;
                assetPath = NormalizeAssetPath(entry.FullFilePath);

                string name;
                name = Path.GetFileName(assetPath);
                if (string.IsNullOrEmpty(name))
                {
                    name = assetPath;
                }

                string parentPath;
                parentPath = GetParentPath(assetPath);

                string parentId;
                parentId = FindDirectoryId(registry, parentPath);

                nodes.Add(new FileSearchNode(
                    entry.Id,
                    name,
                    parentId,
                    assetPath,
                    FileNodeKind.Folder,
                    parentPath));
            }
        }

        /// <summary>
        /// Same steps as AddRegistryDirectories but for files, with the parent id looked up from
        /// the file's directory path.
        /// </summary>
        private static void AddRegistryFiles(List<FileSearchNode> nodes, NimbleRegistry registry)
        {
            if (registry.FileRegistry == null || registry.FileRegistry.FilesOnDisk == null)
            {
                return;
            }

            int entryIndex;
            for (entryIndex = 0; entryIndex < registry.FileRegistry.FilesOnDisk.Count; entryIndex++)
            {
                NimbleRegistryEntry entry;

                entry = registry.FileRegistry.FilesOnDisk[entryIndex];
                if (entry == null || string.IsNullOrWhiteSpace(entry.Id) || string.IsNullOrWhiteSpace(entry.FullFilePath))
                {
                    continue;
                }

                string assetPath;
                assetPath = NormalizeAssetPath(entry.FullFilePath);

                string name;
                name = Path.GetFileName(assetPath);
                if (string.IsNullOrEmpty(name))
                {
                    name = assetPath;
                }

                string directory;
                directory = GetDirectoryPath(assetPath);

                string parentId;
                parentId = FindDirectoryId(registry, directory);

                nodes.Add(new FileSearchNode(
                    entry.Id,
                    name,
                    parentId,
                    assetPath,
                    FileNodeKind.File,
                    directory));
            }
        }

        /// <summary>
        /// Scans every registry directory and normalizes each path on every call, so one lookup
        /// costs time in proportion to the number of directories. The first case-insensitive path
        /// match wins, and no match yields empty.
        /// </summary>
        private static string FindDirectoryId(NimbleRegistry registry, string directoryPath)
        {
            if (string.IsNullOrWhiteSpace(directoryPath))
            {
                return string.Empty;
            }

            if (registry.DirectoryRegistry == null || registry.DirectoryRegistry.DirectoriesOnDisk == null)
            {
                return string.Empty;
            }

            for (int i = 0; i < registry.DirectoryRegistry.DirectoriesOnDisk.Count; i++)
            {
                NimbleRegistryEntry parent = registry.DirectoryRegistry.DirectoriesOnDisk[i];
                if (parent == null || string.IsNullOrWhiteSpace(parent.Id) || string.IsNullOrWhiteSpace(parent.FullFilePath))
                {
                    continue;
                }

                string parentAssetPath;
                parentAssetPath = NormalizeAssetPath(parent.FullFilePath);
                if (string.Equals(parentAssetPath, directoryPath, StringComparison.OrdinalIgnoreCase))
                {
                    return parent.Id;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Relative paths are only normalized. An absolute path under the parent of
        /// Application.dataPath loses that root prefix plus one more character. The root itself
        /// maps to empty. Any other absolute path comes back normalized.
        /// </summary>
        internal static string NormalizeAssetPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }

            string normalized = FilePathNormalizer.NormalizePath(path);
            if (!Path.IsPathRooted(normalized))
            {
                return normalized;
            }

            string dataRoot;
            // The project root is taken to be the parent folder of Application.dataPath.
            dataRoot = FilePathNormalizer.NormalizePath(Directory.GetParent(Application.dataPath).FullName);
            if (string.IsNullOrEmpty(dataRoot))
            {
                return normalized;
            }

            if (string.Equals(normalized, dataRoot, StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }

            if (normalized.StartsWith(dataRoot + StringTable.n(), StringComparison.OrdinalIgnoreCase))
            {
                // Drops the root and the single character after it, leaving the part below the
                // root.
                return normalized.Substring(dataRoot.Length + 1);
            }

            return normalized;
        }

        /// <summary>
        /// Returns everything before the last slash. A path with no slash, or whose only slash is
        /// at index 0, has an empty parent. For example, X/Sub/Leaf gives X/Sub, and /Leaf gives
        /// empty.
        /// </summary>
        private static string GetParentPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }

            string normalized;
            normalized = FilePathNormalizer.NormalizePath(path);
            int split;
            split = normalized.LastIndexOf('/');
            if (split <= 0)
            {
                return string.Empty;
            }

            return normalized.Substring(0, split);
        }

        /// <summary>
        /// Same computation as GetParentPath, called where the argument is a file path rather than
        /// a folder.
        /// </summary>
        private static string GetDirectoryPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }

            string normalized;
            normalized = FilePathNormalizer.NormalizePath(path);
            int split;
            split = normalized.LastIndexOf('/');
            if (split <= 0)
            {
                return string.Empty;
            }

            return normalized.Substring(0, split);
        }

        /// <summary>
        /// Unity calls OnPostprocessAllAssets after assets are imported, deleted or moved. Any such
        /// change drops the whole cache, whichever paths were involved.
        /// </summary>
        private sealed class CacheInvalidator : AssetPostprocessor
        {
            private static void OnPostprocessAllAssets(string[] importedAssets, string[] deletedAssets, string[] movedAssets, string[] movedFromAssetPaths)
            {
                ResetCache();
            }
        }
    }
}
