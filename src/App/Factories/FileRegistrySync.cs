/*
 * Rebuilds a registry's file and directory sections from what is on disk under the Unity data
 * folder, keeping IDs that were assigned before. SyncRegistries first snapshots each section into
 * a case-insensitive map from path to ID. It then clears both sections and walks the folder tree
 * depth-first with an explicit stack, pruning the subtree at PathProvider.GetRootPath. Each
 * visited directory is registered, and so is each file whose extension is in
 * FileRegistry.SupportedFileExtensions; a matching snapshotted ID is reused, and otherwise the
 * registry generates one. The snapshot must come before the clear, since clearing discards the
 * entries it reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElvoLia.Tickets;
using TicketProcessing;
using App.AssetPaths;
using App.Config;
using Localization;

namespace App.Factories
{
    internal static class FileRegistrySync
    {
        /// <summary>
        /// Case-insensitive, and checked against NormalizeExtension output, which has no leading
        /// dot and is lowercased.
        /// </summary>
        private static readonly HashSet<string> SupportedExtensions =
            new HashSet<string>(FileRegistry.SupportedFileExtensions, StringComparer.OrdinalIgnoreCase);

        internal static void SyncRegistries(NimbleRegistry importedRegistry)
        {
            // If any of the three is missing, the sync does nothing and existing entries stay as
            // they are.
            if (importedRegistry == null ||
                importedRegistry.FileRegistry == null ||
                importedRegistry.DirectoryRegistry == null)
            {
                return;
            }

            // Keep IDs stable across rebuilds by reusing IDs for known absolute paths.
            Dictionary<string, string> existingFileIdsByPath =
                BuildExistingFileIdMap(importedRegistry.FileRegistry);
            Dictionary<string, string> existingDirectoryIdsByPath =
                BuildExistingDirectoryIdMap(importedRegistry.DirectoryRegistry);

            // Both sections are emptied before the data path is checked, so an unavailable path
            // leaves them empty.
            importedRegistry.FileRegistry.Clear();
            importedRegistry.DirectoryRegistry.Clear();

            string unityAssetsPath = UnityEngine.Application.dataPath;
            if (string.IsNullOrEmpty(unityAssetsPath) || !Directory.Exists(unityAssetsPath))
            {
               Logger.LogNote(StringTable.DataPathUnavailableMessage());
                return;
            }

            // Trimming the root and the excluded folder puts them in the same form as the
            // subdirectory paths pushed below.
            string rootPath = NormalizePath(unityAssetsPath);
            string elvoliaRootPath = NormalizePath(PathProvider.GetRootPath());

            // Directories pushed later are popped first, so siblings are visited in reverse
            // enumeration order.
            Stack<string> pendingDirectories = new Stack<string>();
            pendingDirectories.Push(rootPath);

            while (pendingDirectories.Count > 0)
            {
                string currentDirectoryPath = pendingDirectories.Pop();
                // Skipping before any children are pushed keeps the excluded folder and everything
                // beneath it out of both registration and enumeration.
                if (IsInsideFolder(currentDirectoryPath, elvoliaRootPath))
                {
                    continue;
                }

                RegisterDirectoryPath(
                    importedRegistry,
                    currentDirectoryPath,
                    existingDirectoryIdsByPath);

                // Directory and file enumeration are guarded separately, so a failure in one still
                // lets the other run. A failure is logged and the walk continues, and
                // subdirectories pushed before the exception are still visited.
                try
                {
                    foreach (string subdirectory in Directory.EnumerateDirectories(currentDirectoryPath))
                    {
                        pendingDirectories.Push(NormalizePath(subdirectory));
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogNote(StringTable.DirectoryEnumerationMessage() + currentDirectoryPath + StringTable.ErrorSeparator() + ex.Message);
                }

                try
                {
                    foreach (string filePath in Directory.EnumerateFiles(currentDirectoryPath))
                    {
                        // Uses NormalizeSlashes only, which is the same form
                        // BuildExistingFileIdMap uses for its keys, so a rediscovered file finds
                        // its old ID.
                        string normalizedFilePath = AssetPathManager.NormalizeSlashes(filePath);
                        // For example, "Tex.PNG" gives "png", and a file with no extension gives
                        // an empty type and is skipped.
                        string fileType = NormalizeExtension(normalizedFilePath);
                        if (string.IsNullOrEmpty(fileType) || !SupportedExtensions.Contains(fileType))
                        {
                            continue;
                        }

                        RegisterFilePath(
                            importedRegistry,
                            normalizedFilePath,
                            fileType,
                            existingFileIdsByPath);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogNote(StringTable.FileEnumerationMessage() + currentDirectoryPath + StringTable.ErrorSeparator() + ex.Message);
                }
            }
        }

        /// <summary>
        /// Reuses the snapshotted ID only when it exists and is non-empty; otherwise AddDirectory
        /// assigns one.
        /// </summary>
        private static void RegisterDirectoryPath(
            NimbleRegistry importedRegistry,
            string directoryPath,
            Dictionary<string, string> existingDirectoryIdsByPath)
        {
            if (importedRegistry == null || string.IsNullOrEmpty(directoryPath))
            {
                return;
            }

            string existingId;
            if (existingDirectoryIdsByPath.TryGetValue(directoryPath, out existingId) &&
                !string.IsNullOrEmpty(existingId))
            {
                importedRegistry.DirectoryRegistry.AddDirectoryWithId(directoryPath, existingId);
                return;
            }

            importedRegistry.DirectoryRegistry.AddDirectory(directoryPath);
        }

        /// <summary>
        /// Same reuse rule as for directories: a known ID goes to AddFileWithId, otherwise AddFile
        /// generates one.
        /// </summary>
        private static void RegisterFilePath(
            NimbleRegistry importedRegistry,
            string filePath,
            string fileType,
            Dictionary<string, string> existingFileIdsByPath)
        {
            if (importedRegistry == null || string.IsNullOrEmpty(filePath))
            {
                return;
            }

            string existingId;
            if (existingFileIdsByPath.TryGetValue(filePath, out existingId) &&
                !string.IsNullOrEmpty(existingId))
            {
                importedRegistry.FileRegistry.AddFileWithId(filePath, fileType, existingId);
                return;
            }

            importedRegistry.FileRegistry.AddFile(filePath, fileType);
        }

        /// <summary>
        /// Entries with no ID or no path are ignored. When two entries share a path (ignoring
        /// case), the first one's ID is kept. A null registry or list yields an empty map, and then
        /// every file gets a fresh ID.
        /// </summary>
        private static Dictionary<string, string> BuildExistingFileIdMap(FileRegistry fileRegistry)
        {
            Dictionary<string, string> idsByPath = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (fileRegistry == null || fileRegistry.FilesOnDisk == null)
            {
                return idsByPath;
            }

            for (int i = 0; i < fileRegistry.FilesOnDisk.Count; i++)
            {
                NimbleRegistryEntry entry = fileRegistry.FilesOnDisk[i];
                if (entry == null || string.IsNullOrEmpty(entry.Id) || string.IsNullOrEmpty(entry.FullFilePath))
                {
                    continue;
                }

                string normalizedPath = AssetPathManager.NormalizeSlashes(entry.FullFilePath);
                if (!idsByPath.ContainsKey(normalizedPath))
                {
                    idsByPath.Add(normalizedPath, entry.Id);
                }
            }

            return idsByPath;
        }

        /// <summary>
        /// Keys use NormalizePath, which also trims a trailing '/', matching how directories are
        /// normalized before they are registered.
        /// </summary>
        private static Dictionary<string, string> BuildExistingDirectoryIdMap(DirectoryRegistry directoryRegistry)
        {
            Dictionary<string, string> idsByPath = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (directoryRegistry == null || directoryRegistry.DirectoriesOnDisk == null)
            {
                return idsByPath;
            }

            for (int i = 0; i < directoryRegistry.DirectoriesOnDisk.Count; i++)
            {
                NimbleRegistryEntry entry = directoryRegistry.DirectoriesOnDisk[i];
                if (entry == null || string.IsNullOrEmpty(entry.Id) || string.IsNullOrEmpty(entry.FullFilePath))
                {
                    continue;
                }

                string normalizedPath = NormalizePath(entry.FullFilePath);
                if (!idsByPath.ContainsKey(normalizedPath))
                {
                    idsByPath.Add(normalizedPath, entry.Id);
                }
            }

            return idsByPath;
        }

        /// <summary>
        /// A path with a trailing '/' and the same path without it produce one key.
        /// </summary>
        private static string NormalizePath(string path)
        {
            return AssetPathManager.NormalizeSlashes(path).TrimEnd('/');
        }

        /// <summary>
        /// Both sides are normalized, and the comparison ignores case. An empty argument gives
        /// false.
        /// </summary>
        internal static bool IsInsideFolder(string candidatePath, string rootPath)
        {
            if (string.IsNullOrEmpty(candidatePath) || string.IsNullOrEmpty(rootPath))
            {
                return false;
            }

            string normalizedCandidatePath = NormalizePath(candidatePath);
            string normalizedRootPath = NormalizePath(rootPath);
            return string.Equals(normalizedCandidatePath, normalizedRootPath, StringComparison.OrdinalIgnoreCase) ||
                   normalizedCandidatePath.StartsWith(normalizedRootPath + StringTable.FolderSeparator(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Path.GetExtension takes the text from the last dot, so "a/b.Json" yields "json" once the
        /// whitespace and the leading dot are stripped and the result is lowercased.
        /// </summary>
        private static string NormalizeExtension(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            return Path.GetExtension(path).Trim().TrimStart('.').ToLowerInvariant();
        }
    }
}
