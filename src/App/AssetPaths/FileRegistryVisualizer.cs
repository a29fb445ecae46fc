/*
 * Scans the project's data folder for files with supported extensions, registers any it has not
 * seen with the NimbleRegistry, and renders the registry's on-disk file entries as an indented
 * text tree under byte and line caps. RegistryReport walks the disk depth-first, using a
 * per-registry PathIndex cache of path-to-id maps that is rebuilt only when the registry's change
 * serials move. TreeReportBuilder then filters the registry entries, either by location under the
 * data root and extension or by a set of selected ids. It folds their relative paths into
 * PathUtil.PathNode trees and writes them sorted case-insensitively. Every report is
 * newline-normalized and trimmed before it is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Localization;
using ElvoLia.Tickets;
using TicketProcessing;

namespace App.AssetPaths
{
    internal static class RegistryReport
    {
        /// <summary>
        /// Keyed weakly by registry instance, so each registry gets its own PathIndex that lives
        /// only as long as the registry does and is reused across scans.
        /// </summary>
        private static readonly ConditionalWeakTable<NimbleRegistry, PathIndex> indexCache = new ConditionalWeakTable<NimbleRegistry, PathIndex>();

        /// <summary>
        /// Scans the disk, then builds the full tree report; it returns false with a message when
        /// the data path is absent or anything throws, and true otherwise, including when the
        /// report was truncated. The finish message is logged on every exit path.
        /// </summary>
        internal static bool TryWriteTreeReport(NimbleRegistry registry, out string report)
        {
            report = string.Empty;
            Logger.LogSuccess(StringTable.ScanStarted(), 1);
            try
            {
                string dataPath = UnityEngine.Application.dataPath;
                // Both an empty path and a path that does not exist on disk stop the scan before
                // any registry list is touched.
                if (string.IsNullOrEmpty(dataPath) || !Directory.Exists(dataPath))
                {
                    report = StringTable.DataPathMissing();
                    Logger.LogSuccess(StringTable.ScanFinished(), 1);
                    return false;
                }

                // Trailing slashes are removed so the root matches the directory keys and the
                // prefix test in BuildTreeReport, which appends its own "/".
                string root = NormalizeDirectory(dataPath);
                // Both lists are created when null so that PathIndex.Refresh and the registration
                // calls during the scan have lists to read and fill.
                if (registry.FileRegistry.FilesOnDisk == null)
                {
                    registry.FileRegistry.FilesOnDisk = new List<NimbleRegistryEntry>(1024);
                }
                if (registry.DirectoryRegistry.DirectoriesOnDisk == null)
                {
                    registry.DirectoryRegistry.DirectoriesOnDisk = new List<NimbleRegistryEntry>(256);
                }

                // The scan runs first so files registered by it are already in FilesOnDisk when
                // the report is built from that list.
                bool hitScanLimit = ScanDisk(registry, dataPath);
                bool truncated;
                report = TreeReportBuilder.BuildTreeReport(registry, root, out truncated);
                // The scan-limit notice is appended only while the report is under 91920
                // characters; otherwise the report is returned without it.
                if (hitScanLimit && report.Length < 91920)
                {
                    report = report + string.Format(StringTable.ScanLimitNotice(), 10000);
                }
                Logger.LogSuccess(StringTable.ScanFinished(), 1);
                return true;
            }
            catch (Exception ex)
            {
                // Message and stack trace go to the flagged log, while the caller only gets the
                // generic failure text.
                Logger.LogFlagged(StringTable.ScanErrorPrefix() + ex.Message + StringTable.NewLine() + ex.StackTrace, false);
                report = StringTable.ScanFailed();
                Logger.LogSuccess(StringTable.ScanFinished(), 1);
                return false;
            }
        }

        /// <summary>
        /// Builds the tree from the registry as it stands, without scanning the disk first.
        /// </summary>
        internal static string BuildReport(NimbleRegistry registry, out bool truncated)
        {
            return TreeReportBuilder.BuildReport(registry, out truncated);
        }

        /// <summary>
        /// Delegates to the selected-ids report; no disk scan happens here either.
        /// </summary>
        internal static bool TryWriteSelectedReport(List<string> ids, NimbleRegistry registry, out string report)
        {
            return TreeReportBuilder.TryBuildSelectedReport(ids, registry, out report);
        }

        /// <summary>
        /// Walks the tree under rootPath with an explicit stack. It gives every visited directory
        /// an id in the index and registers each supported file not yet indexed. It returns true
        /// once more than 10000 files have been seen in this scan.
        /// </summary>
        private static bool ScanDisk(NimbleRegistry registry, string rootPath)
        {
            // Refresh brings the cached maps back in line with the registry only if its change
            // serials moved since the last rebuild.
            PathIndex index = indexCache.GetValue(registry, _ => new PathIndex());
            index.Refresh(registry);
            index.scannedFileCount = 0;
            bool hitLimit = false;
            // A stack, not a queue, so the walk is depth-first, and subdirectories pushed last are
            // visited first.
            var pending = new Stack<string>(256);
            pending.Push(rootPath);
            while (pending.Count > 0)
            {
                string directory = pending.Pop();
                string directoryKey = NormalizeDirectory(directory);
                string directoryId;
                // A directory key that is missing or mapped to an empty id is resolved through the
                // registry, falling back to the unknown-id text, and the result is cached so later
                // scans skip the registry call.
                if (!index.TryGetDirectoryId(directoryKey, out directoryId) || string.IsNullOrEmpty(directoryId))
                {
                    directoryId = registry.GetDirectoryId(directoryKey);
                    if (string.IsNullOrEmpty(directoryId))
                    {
                        directoryId = StringTable.UnknownId();
                    }
                    index.SetDirectoryId(directoryKey, directoryId);
                }

                // A directory whose subdirectories cannot be listed still has its own files
                // enumerated; it simply adds nothing to the stack.
                try
                {
                    foreach (string subDirectory in Directory.EnumerateDirectories(directory))
                    {
                        pending.Push(subDirectory);
                    }
                }
                catch
                {
                }

                // Files are enumerated once per supported extension. When the cap is hit, this
                // loop stops for the current directory and breaks at once for every directory
                // popped after it, though those directories are still visited and given ids.
                for (int i = 0; i < FileRegistry.SupportedFileExtensions.Length; i++)
                {
                    if (hitLimit)
                    {
                        break;
                    }
                    string extension = FileRegistry.SupportedFileExtensions[i];
                    // The pattern is the wildcard prefix text joined to the extension, e.g. prefix
                    // plus "png"; a failing enumeration skips just that extension.
                    string pattern = StringTable.WildcardPrefix() + extension;
                    IEnumerable<string> files;
                    try
                    {
                        files = Directory.EnumerateFiles(directory, pattern, SearchOption.TopDirectoryOnly);
                    }
                    catch
                    {
                        continue;
                    }

                    foreach (string file in files)
                    {
                        // The count lives on the cached index and is reset at the start of each
                        // scan, so the cap applies per scan.
                        if (index.scannedFileCount >= 10000)
                        {
                            hitLimit = true;
                            break;
                        }
                        index.scannedFileCount++;
                        string filePath = AssetPathManager.NormalizeSlashes(file);
                        string fileId;
                        // Paths already in the index, with a non-empty id, are neither re-checked
                        // nor re-registered, so a file matched by two patterns is registered once
                        // but counted twice toward the cap.
                        if (!index.TryGetFileId(filePath, out fileId) || string.IsNullOrEmpty(fileId))
                        {
                            // The extension is re-checked against the exact set, without the
                            // leading dot and case-insensitively, because a wildcard pattern can
                            // match files whose extension only begins with the requested one.
                            string fileExtension = Path.GetExtension(filePath)?.Trim().TrimStart('.');
                            if (PathUtil.SupportedExtensionSet.Contains(fileExtension))
                            {
                                fileId = registry.RegisterFile(filePath, fileExtension);
                                if (string.IsNullOrEmpty(fileId))
                                {
                                    fileId = StringTable.UnknownId();
                                }
                                index.SetFileId(filePath, fileId);
                            }
                        }
                    }
                }
            }
            // True means at least one file was left unscanned because the 10000 cap was reached.
            return hitLimit;
        }

        /// <summary>
        /// Used for directory keys and the root alike, e.g. "C:\\P\\Assets\\" becomes "C:/P/Assets"
        /// if NormalizeSlashes turns backslashes into slashes.
        /// </summary>
        private static string NormalizeDirectory(string path)
        {
            return AssetPathManager.NormalizeSlashes(path).TrimEnd('/');
        }

        /// <summary>
        /// Case-insensitive maps from normalized path to registry id, plus the per-scan file
        /// counter that ScanDisk uses for its cap.
        /// </summary>
        private sealed class PathIndex
        {
            internal int scannedFileCount;
            /// <summary>
            /// Keys are slash-normalized full file paths; directory keys additionally lose any
            /// trailing slash so that they line up with NormalizeDirectory.
            /// </summary>
            internal readonly Dictionary<string, string> FileIds = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            internal readonly Dictionary<string, string> DirectoryIds = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            /// <summary>
            /// Starting at -1 makes the first Refresh rebuild unless a registry serial is itself
            /// -1.
            /// </summary>
            private int fileSerial = -1;
            private int directorySerial = -1;

            /// <summary>
            /// Rebuilds both maps from the registry's on-disk lists when either change serial
            /// differs from the one recorded at the last rebuild. Null entries and entries with
            /// empty paths are skipped, and a later duplicate path overwrites an earlier one.
            /// </summary>
            internal void Refresh(NimbleRegistry registry)
            {
                // Both serials must match for the cached maps to be kept; a change to either
                // registry clears both maps.
                if (fileSerial == registry.FileRegistry.ChangeSerial && directorySerial == registry.DirectoryRegistry.ChangeSerial)
                {
                    return;
                }

                FileIds.Clear();
                DirectoryIds.Clear();
                // The scanned count is reset here too; ScanDisk also resets it before every scan.
                scannedFileCount = 0;

                List<NimbleRegistryEntry> files = registry.FileRegistry.FilesOnDisk;
                if (files != null)
                {
                    for (int i = 0; i < files.Count; i++)
                    {
                        NimbleRegistryEntry entry = files[i];
                        if (entry != null)
                        {
                            string path = entry.FullFilePath;
                            if (!string.IsNullOrEmpty(path))
                            {
                                path = AssetPathManager.NormalizeSlashes(path);
                                FileIds[path] = entry.Id;
                            }
                        }
                    }
                }

                List<NimbleRegistryEntry> directories = registry.DirectoryRegistry.DirectoriesOnDisk;
                if (directories != null)
                {
                    for (int i = 0; i < directories.Count; i++)
                    {
                        NimbleRegistryEntry entry = directories[i];
                        if (entry != null)
                        {
                            string path = entry.FullFilePath;
                            if (!string.IsNullOrEmpty(path))
                            {
                                path = NormalizeDirectory(path);
                                DirectoryIds[path] = entry.Id;
                            }
                        }
                    }
                }

                // The serials are recorded only after both maps are filled, so an exception
                // part-way leaves the old serials and forces a rebuild next time.
                fileSerial = registry.FileRegistry.ChangeSerial;
                directorySerial = registry.DirectoryRegistry.ChangeSerial;
            }

            internal bool TryGetFileId(string path, out string id)
            {
                return FileIds.TryGetValue(path, out id);
            }

            internal void SetFileId(string path, string id)
            {
                FileIds[path] = id;
            }

            internal bool TryGetDirectoryId(string path, out string id)
            {
                return DirectoryIds.TryGetValue(path, out id);
            }

            internal void SetDirectoryId(string path, string id)
            {
                DirectoryIds[path] = id;
            }
        }
    }

    internal static class TreeReportBuilder
    {
        /// <summary>
        /// Unlike TryWriteTreeReport, only an empty data path is rejected here; a path that does
        /// not exist just yields a tree with no matching entries.
        /// </summary>
        internal static string BuildReport(NimbleRegistry registry, out bool truncated)
        {
            truncated = false;
            string dataPath = UnityEngine.Application.dataPath;
            if (string.IsNullOrEmpty(dataPath))
            {
                return StringTable.DataPathMissing();
            }
            string root = AssetPathManager.NormalizeSlashes(dataPath).TrimEnd('/');
            return BuildTreeReport(registry, root, out truncated);
        }

        /// <summary>
        /// Builds a tree of every registry file entry under root with a supported extension, capped
        /// at 15000 added entries. It then writes that tree, stopping at 15000 written lines or
        /// 92000 characters and setting truncated when either is hit.
        /// </summary>
        internal static string BuildTreeReport(NimbleRegistry registry, string root, out bool truncated)
        {
            truncated = false;
            // The minimum is always 4096, so the builder starts at 4096 characters and grows as
            // needed.
            var builder = new StringBuilder(Math.Min(92000, 4096));
            builder.AppendLine(StringTable.TreeHeader());
            // With no registry, no list, or an empty list, the report is just the header.
            if (registry?.FileRegistry?.FilesOnDisk == null || registry.FileRegistry.FilesOnDisk.Count == 0)
            {
                return builder.ToString().Replace(StringTable.WindowsNewLine(), StringTable.NewLine()).TrimEnd();
            }

            var tree = new PathUtil.PathNode();
            int added = 0;
            List<NimbleRegistryEntry> entries = registry.FileRegistry.FilesOnDisk;
            for (int i = 0; i < entries.Count; i++)
            {
                // Stops adding once 15000 entries are in the tree; such a cut leaves truncated
                // false and is reported by the entry-limit notice below.
                if (added >= 15000)
                {
                    break;
                }
                NimbleRegistryEntry entry = entries[i];
                if (entry == null)
                {
                    continue;
                }
                string fullPath = entry.FullFilePath;
                if (string.IsNullOrEmpty(fullPath))
                {
                    continue;
                }
                string path = AssetPathManager.NormalizeSlashes(fullPath);
                // The "/" makes the prefix end at a directory boundary, so root "C:/P/Assets" does
                // not accept "C:/P/AssetsOld/x.png".
                if (!path.StartsWith(root + "/", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                // Entries with no extension or one outside the supported set are left out even if
                // registered.
                string extension = Path.GetExtension(path)?.Trim().TrimStart('.');
                if (string.IsNullOrEmpty(extension) || !PathUtil.SupportedExtensionSet.Contains(extension))
                {
                    continue;
                }
                // E.g. root "C:/P/Assets" and path "C:/P/Assets/Art/ui.png" give "Art/ui.png",
                // which becomes directory node "Art" holding ("ui.png", id).
                string relativePath = PathUtil.GetRelativePath(root, path);
                if (!string.IsNullOrEmpty(relativePath))
                {
                    string id = string.IsNullOrEmpty(entry.Id) ? StringTable.UnknownId() : entry.Id;
                    PathUtil.AddPath(tree, relativePath, id);
                    added++;
                }
            }

            int written = 0;
            // The root node itself has no line; its children are written from depth 0.
            AppendTree(tree, 0, builder, ref written, ref truncated);
            // The entry-limit notice is added only when the add loop was cut, the writer did not
            // truncate, and the text is under 91936 characters.
            if (added >= 15000 && !truncated && builder.Length < 91936)
            {
                builder.AppendLine(string.Format(StringTable.EntryLimitNotice(), 15000));
            }
            // Every StringTable.WindowsNewLine() text is replaced with StringTable.NewLine(), and
            // trailing whitespace, including the final line break, is trimmed.
            return builder.ToString().Replace(StringTable.WindowsNewLine(), StringTable.NewLine()).TrimEnd();
        }

        /// <summary>
        /// Builds a tree from only the registry entries whose ids are in ids. It does not scan the
        /// disk, and it applies no root-prefix or extension filter. It returns true with the
        /// no-selection text when ids is null or empty, and false with a message for a missing data
        /// path or registry, or on an exception.
        /// </summary>
        internal static bool TryBuildSelectedReport(List<string> ids, NimbleRegistry registry, out string report)
        {
            report = string.Empty;
            try
            {
                string dataPath = UnityEngine.Application.dataPath;
                if (string.IsNullOrEmpty(dataPath) || !Directory.Exists(dataPath))
                {
                    report = StringTable.DataPathMissing();
                    return false;
                }
                if (registry?.FileRegistry?.FilesOnDisk == null)
                {
                    report = StringTable.RegistryMissing();
                    return false;
                }
                if (ids == null || ids.Count == 0)
                {
                    report = StringTable.NoSelection();
                    return true;
                }

                string root = AssetPathManager.NormalizeSlashes(dataPath).TrimEnd('/');
                // Ids are matched exactly and case-sensitively; empty ids in the input are dropped
                // and duplicates collapse.
                var selected = new HashSet<string>(StringComparer.Ordinal);
                for (int i = 0; i < ids.Count; i++)
                {
                    string id = ids[i];
                    if (!string.IsNullOrEmpty(id))
                    {
                        selected.Add(id);
                    }
                }

                var tree = new PathUtil.PathNode();
                int added = 0;
                List<NimbleRegistryEntry> entries = registry.FileRegistry.FilesOnDisk;
                for (int i = 0; i < entries.Count; i++)
                {
                    if (added >= 15000)
                    {
                        break;
                    }
                    NimbleRegistryEntry entry = entries[i];
                    if (entry == null)
                    {
                        continue;
                    }
                    string id = entry.Id;
                    // Entries with an empty id can never be selected.
                    if (string.IsNullOrEmpty(id) || !selected.Contains(id))
                    {
                        continue;
                    }
                    string fullPath = entry.FullFilePath;
                    if (string.IsNullOrEmpty(fullPath))
                    {
                        continue;
                    }
                    string path = AssetPathManager.NormalizeSlashes(fullPath);
                    // Paths not under root give an empty relative path and are dropped; because
                    // GetRelativePath tests a plain prefix, a sibling such as "AssetsOld" yields a
                    // path like "Old/x".
                    string relativePath = PathUtil.GetRelativePath(root, path);
                    if (!string.IsNullOrEmpty(relativePath))
                    {
                        PathUtil.AddPath(tree, relativePath, id);
                        added++;
                    }
                }

                var builder = new StringBuilder(Math.Min(92000, 4096));
                builder.AppendLine(StringTable.TreeHeader());
                int written = 0;
                bool truncated = false;
                // Files sitting directly in the root are written first, at two-space indent,
                // before any directory.
                AppendEntries(tree, 0, builder, ref written, ref truncated);
                // Top-level directories follow in case-insensitive name order, each written from
                // depth 1, with a blank line between them.
                if (!truncated)
                {
                    var names = new List<string>(tree.Children.Count);
                    foreach (string name in tree.Children.Keys)
                    {
                        names.Add(name);
                    }
                    names.Sort(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < names.Count; i++)
                    {
                        string name = names[i];
                        AppendDirectory(name, tree.Children[name], 1, builder, ref written, ref truncated);
                        if (truncated)
                        {
                            break;
                        }
                        if (i != names.Count - 1)
                        {
                            builder.AppendLine();
                        }
                    }
                }

                // The truncation notice reports how many file lines were written and appears only
                // when something was selected.
                if (added != 0 && truncated)
                {
                    builder.AppendLine(string.Format(StringTable.TruncatedNotice(), written));
                }

                report = builder.ToString().Replace(StringTable.WindowsNewLine(), StringTable.NewLine()).TrimEnd();
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogFlagged(StringTable.SelectedReportErrorPrefix() + ex.Message + StringTable.NewLine() + ex.StackTrace, false);
                report = StringTable.SelectedReportFailed();
                return false;
            }
        }

        /// <summary>
        /// Writes the directory line at depth*2 spaces, then its subdirectories recursively, then
        /// its own files one level deeper. E.g. depth 1 gives the name at two spaces and its files
        /// at four spaces. It stops and sets truncated as soon as the builder reaches 92000
        /// characters.
        /// </summary>
        private static void AppendDirectory(string name, PathUtil.PathNode node, int depth, StringBuilder builder, ref int written, ref bool truncated)
        {
            if (truncated)
            {
                return;
            }
            string indent = new string(' ', depth * 2);
            builder.AppendLine(indent + name + StringTable.DirectorySuffix());
            // The length check follows each append, so the text can run slightly past 92000
            // characters before writing stops.
            if (builder.Length >= 92000)
            {
                truncated = true;
                return;
            }

            if (node.Children.Count > 0)
            {
                var names = new List<string>(node.Children.Count);
                foreach (string childName in node.Children.Keys)
                {
                    names.Add(childName);
                }
                names.Sort(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < names.Count; i++)
                {
                    if (truncated)
                    {
                        return;
                    }
                    string childName = names[i];
                    AppendDirectory(childName, node.Children[childName], depth + 1, builder, ref written, ref truncated);
                    if (truncated)
                    {
                        return;
                    }
                    if (builder.Length >= 92000)
                    {
                        truncated = true;
                        return;
                    }
                }
            }
            // Files come after subdirectories in this layout, the reverse of the root level in
            // TryBuildSelectedReport.
            AppendEntries(node, depth, builder, ref written, ref truncated);
        }

        /// <summary>
        /// Writes a node's files as "name" + IdOpen + id + IdClose at (depth+1)*2 spaces. Each line
        /// counts toward written, and writing stops once written reaches 15000 or the builder
        /// reaches 92000 characters.
        /// </summary>
        private static void AppendEntries(PathUtil.PathNode node, int depth, StringBuilder builder, ref int written, ref bool truncated)
        {
            if (truncated)
            {
                return;
            }
            if (node.Entries.Count == 0)
            {
                return;
            }
            // Sorting is in place, so the tree's entry list stays reordered after the call.
            node.Entries.Sort((x, y) => StringComparer.OrdinalIgnoreCase.Compare(x.Item1, y.Item1));
            string indent = new string(' ', (depth + 1) * 2);
            for (int i = 0; i < node.Entries.Count; i++)
            {
                if (truncated)
                {
                    return;
                }
                ValueTuple<string, string> entry = node.Entries[i];
                string fileName = entry.Item1;
                string id = entry.Item2;
                builder.AppendLine(indent + fileName + StringTable.IdOpen() + id + StringTable.IdClose());
                written = written + 1;
                if (written >= 15000 || builder.Length >= 92000)
                {
                    truncated = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Writes each child directory line at (depth+1)*2 spaces, recursing into it before the
        /// next sibling, and then the node's own files. Blank lines separate only top-level
        /// directories; the same line and length caps as AppendEntries set truncated.
        /// </summary>
        private static void AppendTree(PathUtil.PathNode node, int depth, StringBuilder builder, ref int written, ref bool truncated)
        {
            if (truncated)
            {
                return;
            }
            if (node.Children.Count > 0)
            {
                var names = new List<string>(node.Children.Count);
                foreach (string childName in node.Children.Keys)
                {
                    names.Add(childName);
                }
                names.Sort(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < names.Count; i++)
                {
                    if (truncated)
                    {
                        return;
                    }
                    string childName = names[i];
                    string indent = new string(' ', (depth + 1) * 2);
                    builder.AppendLine(indent + childName + StringTable.DirectorySuffix());
                    if (builder.Length >= 92000)
                    {
                        truncated = true;
                        return;
                    }
                    AppendTree(node.Children[childName], depth + 1, builder, ref written, ref truncated);
                    // The depth == 0 test limits blank lines to between top-level siblings, and
                    // none follows the last one or a truncated subtree.
                    if (!truncated && i != names.Count - 1 && depth == 0)
                    {
                        builder.AppendLine();
                    }
                    if (builder.Length >= 92000)
                    {
                        truncated = true;
                        return;
                    }
                }
            }

            if (node.Entries.Count > 0)
            {
                node.Entries.Sort((x, y) => StringComparer.OrdinalIgnoreCase.Compare(x.Item1, y.Item1));
                // File lines sit one level deeper than their directory line, which the caller
                // wrote at this depth.
                string entryIndent = new string(' ', (depth + 1) * 2);
                for (int i = 0; i < node.Entries.Count; i++)
                {
                    if (truncated)
                    {
                        return;
                    }
                    ValueTuple<string, string> entry = node.Entries[i];
                    string fileName = entry.Item1;
                    string id = entry.Item2;
                    builder.AppendLine(entryIndent + fileName + StringTable.IdOpen() + id + StringTable.IdClose());
                    written = written + 1;
                    if (written >= 15000 || builder.Length >= 92000)
                    {
                        truncated = true;
                        return;
                    }
                }
            }
        }
    }

    internal static class PathUtil
    {
        /// <summary>
        /// Case-insensitive copy of the registry's supported extensions, checked against extensions
        /// stripped of their leading dot.
        /// </summary>
        internal static readonly HashSet<string> SupportedExtensionSet = new HashSet<string>(FileRegistry.SupportedFileExtensions, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Splits relativePath on "/" and descends from root, creating directory nodes as needed,
        /// then adds the last segment with its id as a file entry. E.g. "Art/Icons/a.png" ends in
        /// node Art→Icons holding ("a.png", id). An empty id is stored as the unknown-id text.
        /// </summary>
        internal static void AddPath(PathNode root, string relativePath, string id)
        {
            PathNode current = root;
            int start = 0;
            do
            {
                int slash = relativePath.IndexOf('/', start);
                // No slash left means the rest is the file name; an empty rest adds nothing.
                if (slash < 0)
                {
                    string fileName = relativePath.Substring(start);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        current.Entries.Add(new ValueTuple<string, string>(fileName, string.IsNullOrEmpty(id) ? StringTable.UnknownId() : id));
                    }
                    return;
                }
                int length = slash - start;
                // Empty segments from doubled slashes are skipped rather than creating nameless
                // directories.
                if (length > 0)
                {
                    string directoryName = relativePath.Substring(start, length);
                    PathNode child;
                    if (!current.Children.TryGetValue(directoryName, out child))
                    {
                        child = new PathNode();
                        current.Children[directoryName] = child;
                    }
                    current = child;
                }
                // A trailing slash moves start to the end and ends the loop, so "a/b/" creates
                // nodes a and b but no file entry.
                start = slash + 1;
            } while (start < relativePath.Length);
        }

        /// <summary>
        /// Returns path with root removed and leading slashes trimmed, or empty when either is
        /// empty or path does not start with root.
        /// </summary>
        internal static string GetRelativePath(string root, string path)
        {
            if (string.IsNullOrEmpty(root) || string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            // Prefix match is case-insensitive and not bounded at a separator; BuildTreeReport's
            // root+"/" check supplies the boundary there.
            if (!path.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }
            return path.Substring(root.Length).TrimStart('/');
        }

        /// <summary>
        /// A directory in the report tree: subdirectories by name, case-insensitively, and files as
        /// (file name, id) pairs.
        /// </summary>
        internal sealed class PathNode
        {
            internal readonly Dictionary<string, PathNode> Children = new Dictionary<string, PathNode>(StringComparer.OrdinalIgnoreCase);
            /// <summary>
            /// Entries are not deduplicated; the same relative path added twice produces two file
            /// lines.
            /// </summary>
            internal readonly List<ValueTuple<string, string>> Entries = new List<ValueTuple<string, string>>(8);
        }
    }
}
