/*
 * Builds a JSON-serializable folder tree of the Unity project's Assets content from the
 * AssetDatabase. GetAssetSnapshots lists normalized asset paths under Assets, marks folders and
 * drops entries that IsUnderAnyRoot flags. BuildNodeTree puts every entry's ancestor folders into
 * one case-insensitive set and the files into another. BuildChildren then recursively turns both
 * sets into nodes under a single Assets root, merging folders and files in case-insensitive name
 * order. Empty folders carry null children so the field is left out of the JSON, and CountNodes
 * counts every node in the finished tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace App.Config
{
    internal static class AssetTreeBuilder
    {
        internal static List<Node> BuildTree()
        {
            return BuildNodeTree(GetAssetSnapshots());
        }

        internal static List<AssetPathSnapshot> GetAssetSnapshots()
        {
            var entries = new List<AssetPathSnapshot>();
            string[] contentPaths = AssetDatabase.GetAllAssetPaths();
            string selfFolder = GetRootPrefix();

            for (int i = 0; i < contentPaths.Length; i++)
            {
                string path = FilePathNormalizer.NormalizePath(contentPaths[i]);
                if (string.IsNullOrEmpty(path))
                {
                    continue;
                }

                // Paths that do not start with Assets, such as package paths from the
                // AssetDatabase, are dropped.
                if (!path.StartsWith("Assets", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(
                        path,
                        "Assets",
                        StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Entries inside the hidden tool subfolders are dropped here, so those subfolders
                // never reach the tree.
                if (IsUnderAnyRoot(path, selfFolder))
                {
                    continue;
                }

                entries.Add(new AssetPathSnapshot
                {
                    Path = path,
                    IsFolder = AssetDatabase.IsValidFolder(path)
                });
            }

            return entries;
        }

        /// <summary>
        /// Turns the absolute root path from PathProvider into an Assets-relative path by replacing
        /// the Application.dataPath prefix with Assets. Example: a data path of /p/Assets and a
        /// root of /p/Assets/Tools/X give Assets/Tools/X. A root outside the Assets folder falls
        /// back to Assets plus a configured text value.
        /// </summary>
        internal static string GetRootPrefix()
        {
            string projectRoot = NormalizeFolderPath(Application.dataPath);
            string skillFolder = NormalizeFolderPath(PathProvider.GetRootPath());
            if (!string.IsNullOrEmpty(projectRoot)
                && !string.IsNullOrEmpty(skillFolder)
                && skillFolder.StartsWith(
                    projectRoot + "/",
                    StringComparison.OrdinalIgnoreCase))
            {
                return "Assets" + skillFolder.Substring(projectRoot.Length);
            }

            return "Assets" + TicketProcessing.GlobalState.Text36;
        }

        /// <summary>
        /// True for paths in either of two fixed package folders or inside the hidden subfolders of
        /// selfFolder.
        /// </summary>
        internal static bool IsUnderAnyRoot(string assetPath, string selfFolder)
        {
            if (IsSameOrUnder(assetPath, "Packages/com.elvolia.agent")
                || IsSameOrUnder(assetPath, "Packages/com.elvolia.agent.ui"))
            {
                return true;
            }

            return IsInsideFolderOf(assetPath, selfFolder);
        }

        /// <summary>
        /// An empty selfFolder hides nothing.
        /// </summary>
        internal static bool IsInsideFolderOf(string assetPath, string selfFolder)
        {
            string normalizedSelf = NormalizeFolderPath(selfFolder);
            if (string.IsNullOrEmpty(normalizedSelf))
            {
                return false;
            }

            // Only the Editor and ElvoLia subfolders of the tool folder are hidden, not the whole
            // folder.
            if (IsSameOrUnder(assetPath, normalizedSelf + "/Editor")
                || IsSameOrUnder(assetPath, normalizedSelf + "/ElvoLia"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A case-insensitive prefix test on a folder boundary: with folder Assets/A, both Assets/A
        /// and Assets/A/b match, but Assets/AB does not, because the prefix must be followed by a
        /// slash.
        /// </summary>
        private static bool IsSameOrUnder(string assetPath, string folder)
        {
            string path = NormalizeFolderPath(assetPath);
            string target = NormalizeFolderPath(folder);
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(target))
            {
                return false;
            }

            return string.Equals(path, target, StringComparison.OrdinalIgnoreCase)
                || path.StartsWith(target + "/", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Strips trailing slashes so that "Assets/A/" and "Assets/A" compare equal; blank input
        /// gives an empty string, which callers treat as no match.
        /// </summary>
        private static string NormalizeFolderPath(string path)
        {
            return string.IsNullOrWhiteSpace(path)
                ? string.Empty
                : FilePathNormalizer.NormalizePath(path).TrimEnd('/');
        }

        /// <summary>
        /// Assets is seeded so the root exists even with no entries. For a file, its parent chain
        /// is added, so every folder on the way to a file appears even if the database did not list
        /// it.
        /// </summary>
        internal static List<Node> BuildNodeTree(IReadOnlyList<AssetPathSnapshot> entriesSnapshot)
        {
            var folderSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "Assets"
            };
            var fileSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            for (int i = 0; i < entriesSnapshot.Count; i++)
            {
                string path = FilePathNormalizer.NormalizePath(entriesSnapshot[i].Path);
                if (string.IsNullOrEmpty(path))
                {
                    continue;
                }

                if (entriesSnapshot[i].IsFolder)
                {
                    AddFolderChain(folderSet, path);
                }
                else
                {
                    string parent = GetFileParentPath(path);
                    AddFolderChain(folderSet, parent);
                    fileSet.Add(path);
                }
            }

            // The result always holds exactly one root named Assets, whose Children is null when
            // nothing lies beneath it.
            var root = new Node
            {
                Name = "Assets",
                IsFolder = true,
                Children = BuildChildren(
                    "Assets",
                    folderSet,
                    fileSet)
            };

            return new List<Node> { root };
        }

        /// <summary>
        /// Counts recursively and includes the roots themselves: Assets holding one folder with two
        /// files counts 4.
        /// </summary>
        internal static int CountNodes(IReadOnlyList<Node> nodes)
        {
            if (nodes == null)
            {
                return 0;
            }

            int total = 0;
            for (int i = 0; i < nodes.Count; i++)
            {
                total += CountNode(nodes[i]);
            }

            return total;
        }

        private static int CountNode(Node node)
        {
            if (node == null)
            {
                return 0;
            }

            int total = 1;
            if (node.Children != null)
            {
                for (int i = 0; i < node.Children.Count; i++)
                {
                    total += CountNode(node.Children[i]);
                }
            }

            return total;
        }

        /// <summary>
        /// Each call scans the whole folder and file sets for direct children of folderPath, so
        /// building the tree costs about the number of folders times the total number of entries.
        /// </summary>
        private static List<Node> BuildChildren(
            string folderPath,
            HashSet<string> folderSet,
            HashSet<string> fileSet)
        {
            var children = new List<(string folderName, string path)>();
            foreach (string folder in folderSet)
            {
                if (string.Equals(folder, folderPath, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (!string.Equals(GetParentPath(folder), folderPath, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string folderName = GetName(folder);
                if (!string.IsNullOrEmpty(folderName))
                {
                    children.Add((folderName, folder));
                }
            }

            var files = new List<string>();
            foreach (string file in fileSet)
            {
                if (string.Equals(GetFileParentPath(file), folderPath, StringComparison.OrdinalIgnoreCase))
                {
                    string fileName = GetName(file);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        files.Add(fileName);
                    }
                }
            }

            files.Sort(StringComparer.OrdinalIgnoreCase);

            // Maps each child folder's name back to its full path for the recursive call; the sets
            // are case-insensitive, so names within one parent do not collide.
            var folderByName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < children.Count; i++)
            {
                folderByName[children[i].folderName] = children[i].path;
            }

            var folderNames = new List<string>();
            foreach (KeyValuePair<string, string> entry in folderByName)
            {
                folderNames.Add(entry.Key);
            }

            folderNames.Sort(StringComparer.OrdinalIgnoreCase);

            var nodes = new List<Node>();
            int folderIndex = 0;
            int fileIndex = 0;

            // Merges the two sorted lists in a single pass. On a case-insensitive tie between a
            // file name and a folder name, the folder comes first, because only a negative compare
            // takes the file. Example: files [b.txt] and folders [a, c] give a, b.txt, c.
            while (folderIndex < folderNames.Count || fileIndex < files.Count)
            {
                if (fileIndex >= files.Count)
                {
                    string folder = folderNames[folderIndex++];
                    nodes.Add(BuildFolderNode(folder, folderByName[folder], folderSet, fileSet));
                    continue;
                }

                if (folderIndex >= folderNames.Count)
                {
                    string file = files[fileIndex++];
                    // File nodes keep IsFolder false and Children null.
                    nodes.Add(new Node
                    {
                        Name = file
                    });
                    continue;
                }

                string fileName = files[fileIndex];
                string folderName = folderNames[folderIndex];
                int compare = string.Compare(
                    fileName,
                    folderName,
                    StringComparison.OrdinalIgnoreCase);

                if (compare < 0)
                {
                    nodes.Add(new Node
                    {
                        Name = fileName
                    });
                    fileIndex++;
                }
                else
                {
                    nodes.Add(BuildFolderNode(
                        folderName,
                        folderByName[folderName],
                        folderSet,
                        fileSet));
                    folderIndex++;
                }
            }

            // Null rather than an empty list, so NullValueHandling.Ignore leaves the children
            // field out of the JSON.
            return nodes.Count > 0 ? nodes : null;
        }

        private static Node BuildFolderNode(
            string name,
            string normalizedPath,
            HashSet<string> folderSet,
            HashSet<string> fileSet)
        {
            List<Node> children = BuildChildren(normalizedPath, folderSet, fileSet);

            return new Node
            {
                Name = name,
                IsFolder = true,
                Children = children
            };
        }

        /// <summary>
        /// Returns the last path segment, the entry's display name.
        /// </summary>
        private static string GetName(string path)
        {
            string normalized = FilePathNormalizer.NormalizePath(path);
            if (string.IsNullOrEmpty(normalized))
            {
                return string.Empty;
            }

            return Path.GetFileName(normalized);
        }

        /// <summary>
        /// Adds the path and each ancestor up to and including Assets, and stops at anything
        /// outside Assets. Example: Assets/A/B adds Assets/A/B, Assets/A and Assets. A path with no
        /// slash ends the loop when its parent comes back empty.
        /// </summary>
        private static void AddFolderChain(HashSet<string> folders, string path)
        {
            if (folders == null || string.IsNullOrWhiteSpace(path))
            {
                return;
            }

            string normalized = FilePathNormalizer.NormalizePath(path);
            while (!string.IsNullOrEmpty(normalized))
            {
                if (!normalized.StartsWith(
                        "Assets",
                        StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }

                folders.Add(normalized);
                if (string.Equals(normalized, "Assets", StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }

                normalized = GetParentPath(normalized);
            }
        }

        /// <summary>
        /// Returns the text before the last slash; a path with no slash, or whose only slash is at
        /// index 0, has no parent and yields an empty string.
        /// </summary>
        private static string GetParentPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }

            string normalized = FilePathNormalizer.NormalizePath(path);
            int index = normalized.LastIndexOf('/');
            if (index <= 0)
            {
                return string.Empty;
            }

            return normalized.Substring(0, index);
        }

        /// <summary>
        /// The same computation as GetParentPath, applied to file entries to find the folder that
        /// holds them.
        /// </summary>
        private static string GetFileParentPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }

            string normalized = FilePathNormalizer.NormalizePath(path);
            int index = normalized.LastIndexOf('/');
            if (index <= 0)
            {
                return string.Empty;
            }

            return normalized.Substring(0, index);
        }

        [Serializable]
        internal sealed class AssetPathSnapshot
        {
            internal string Path;
            internal bool IsFolder;
        }

        /// <summary>
        /// JSON shape of one tree entry; Children is omitted when null, which is the case for files
        /// and for empty folders.
        /// </summary>
        [Serializable]
        internal sealed class Node
        {
            [JsonProperty("name")]
            internal string Name;

            [JsonProperty("isFolder")]
            internal bool IsFolder;

            [JsonProperty("children", NullValueHandling = NullValueHandling.Ignore)]
            internal List<Node> Children;
        }
    }
}
