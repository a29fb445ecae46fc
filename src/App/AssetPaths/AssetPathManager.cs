/*
 * Builds and resolves editor file paths around three roots: a caller-given base directory, a data
 * folder under the project's Assets path (Application.dataPath), and a cache folder inside that
 * data folder. The constructor sets the roots and creates the cache folder tree on disk;
 * ResetCacheFolder wipes the tree and rebuilds it. Lookups by file name first append the
 * StringTable.CH() suffix, then search a caller list, the cache entry folder, and finally every
 * file under the Assets path. Static helpers convert between absolute disk paths and project or
 * package asset paths, and many members rely on them to load, save and delete prefabs, tiles,
 * textures and text through AssetDatabase or System.IO. Code rewriting goes to a SliceRewriter
 * that is given this instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using App.Config;
using Localization;
using ElvoLia.Indexing;
using TicketProcessing;
using UnityEditor;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UIElements;
using Logger = TicketProcessing.Logger;
using Object = UnityEngine.Object;
using PackageInfo = UnityEditor.PackageManager.PackageInfo;

namespace App.AssetPaths
{
    /// <summary>
    /// Most instance members depend on CacheDirectory and DataDirectory, which the constructor
    /// derives from Application.dataPath, so this class only works inside the Unity editor.
    /// </summary>
    internal class AssetPathManager
    {
        /// <summary>
        /// Created once in the constructor with a reference back to this manager. GetSliceIndex and
        /// the GetSliceText variants pass their work straight to it.
        /// </summary>
        private readonly SliceRewriter rewriter;

        /// <summary>
        /// Root for the candidate lookups, texture loading, capture files and ReadTextFile.
        /// ResolveFirstExisting returns an empty string while it is blank.
        /// </summary>
        internal string BaseDirectory { get; set; }

        internal string DataDirectory { get; set; }

        internal string CacheDirectory { get; set; }

        /// <summary>
        /// DataDirectory must be assigned before CacheDirectory because the cache path is built
        /// from it. The folders are created at the end, so constructing a manager writes
        /// directories to disk.
        /// </summary>
        internal AssetPathManager(string directory)
        {
            this.BaseDirectory = directory;
            this.DataDirectory = NormalizeSlashes(Path.Combine(UnityEngine.Application.dataPath, GlobalState.Text36));
            this.CacheDirectory = NormalizeSlashes(Path.Combine(this.DataDirectory, GlobalState.Text41));
            this.rewriter = new SliceRewriter(this);
            this.EnsureFolders();
        }

        /// <summary>
        /// Creates the cache folder, each of its ten fixed subfolders, and one extra folder under
        /// DataDirectory rather than under the cache. Folders that already exist are left alone, so
        /// a repeat call after ResetCacheFolder only restores what was deleted.
        /// </summary>
        private void EnsureFolders()
        {
            var subFolders = new string[]
            {
                GlobalState.Text42,
                GlobalState.Text43,
                GlobalState.Text44,
                GlobalState.Text49,
                GlobalState.Text50,
                GlobalState.Text45,
                GlobalState.Text46,
                GlobalState.Text47,
                GlobalState.Text48,
                GlobalState.Text51
            };
            
            if (!Directory.Exists(this.CacheDirectory))
            {
                Directory.CreateDirectory(this.CacheDirectory);
            }
            
            foreach (string folder in subFolders)
            {
                string subFolder = NormalizeSlashes(Path.Combine(this.CacheDirectory, folder));
                
                if (!Directory.Exists(subFolder))
                {
                    Directory.CreateDirectory(subFolder);
                }

            }
            
            string extendFolder = NormalizeSlashes(Path.Combine(this.DataDirectory, GlobalState.Text52));
                
            if (!Directory.Exists(extendFolder))
            {
                Directory.CreateDirectory(extendFolder);
            }
        }

        /// <summary>
        /// Returns null when AssetDatabase has nothing at the Text43 cache subfolder path, for
        /// example before an asset database refresh has picked the folder up.
        /// </summary>
        internal Object LoadCacheAsset()
        {
            return AssetDatabase.LoadAssetAtPath<Object>(NormalizeSlashes(ToAssetPath(Path.Combine(this.CacheDirectory, GlobalState.Text43))));
        }

        /// <summary>
        /// Returns null both for a null prefab and for an object that has no asset path, such as a
        /// scene instance that was never saved.
        /// </summary>
        internal string GetPrefabPath(GameObject prefab)
        {
            if (prefab == null)
                return null;

            string path = AssetDatabase.GetAssetPath(prefab);

            if (string.IsNullOrEmpty(path))
                return null;

            return NormalizeSlashes(path);
        }

        /// <summary>
        /// Same folder that EnsureFolders creates under DataDirectory. Unlike most getters here,
        /// its slashes are not normalized.
        /// </summary>
        internal string GetSubDataDirectory()
        {
            return Path.Combine(this.DataDirectory, GlobalState.Text52);
        }

        /// <summary>
        /// The six Resolve...Candidate methods differ only in which StringTable candidate list they
        /// pass to ResolveFirstExisting.
        /// </summary>
        internal string ResolveBaseCandidate()
        {
            return this.ResolveFirstExisting(StringTable.qj());
        }

        internal string ResolveSecondCandidate()
        {
            return this.ResolveFirstExisting(StringTable.qK());
        }

        internal string ResolveThirdCandidate()
        {
            return this.ResolveFirstExisting(StringTable.qk());
        }

        internal string ResolveFourthCandidate()
        {
            return this.ResolveFirstExisting(StringTable.qL());
        }

        internal string ResolveFifthCandidate()
        {
            return this.ResolveFirstExisting(StringTable.ql());
        }

        internal string ResolveSixthCandidate()
        {
            return this.ResolveFirstExisting(StringTable.qM());
        }

        /// <summary>
        /// Yields an empty string when CacheDirectory is blank. ClearSnapshotFolder then finds no
        /// such directory and does nothing.
        /// </summary>
        internal string GetSnapshotPath()
        {
            return string.IsNullOrWhiteSpace(this.CacheDirectory) ? System.String.Empty : NormalizeSlashes(Path.Combine(this.CacheDirectory, GlobalState.Text51, StringTable.qm(), StringTable.qN()));
        }

        /// <summary>
        /// Returns the asset path of the first non-blank candidate that exists as a file under
        /// BaseDirectory. If none exists, it still returns the asset path of the first non-blank
        /// candidate so callers get a location. Example: with candidates "", "a", "b" and only "b"
        /// on disk it returns b's path; with none on disk it returns a's path. ToAssetPath can turn
        /// either result into an empty string when BaseDirectory lies outside the project and all
        /// packages.
        /// </summary>
        private string ResolveFirstExisting(params string[] relativeCandidates)
        {
            if (relativeCandidates == null || relativeCandidates.Length == 0)
                return System.String.Empty;
            if (string.IsNullOrWhiteSpace(this.BaseDirectory))
                return System.String.Empty;

            string firstRelative = null;
            foreach (string relative in relativeCandidates)
            {
                if (string.IsNullOrWhiteSpace(relative))
                    continue;

                // Remembers only the first non-blank candidate, which is the fallback for when no
                // candidate exists.
                firstRelative ??= relative;
                string candidatePath = NormalizeSlashes(Path.Combine(this.BaseDirectory, relative));
                if (File.Exists(candidatePath))
                    return NormalizeSlashes(ToAssetPath(candidatePath));
            }

            return string.IsNullOrWhiteSpace(firstRelative)
                ? System.String.Empty
                : NormalizeSlashes(ToAssetPath(NormalizeSlashes(Path.Combine(this.BaseDirectory, firstRelative))));
        }

        internal string GetImportFolder()
        {
            return NormalizeSlashes(Path.Combine(this.CacheDirectory, GlobalState.Text44));
        }

        /// <summary>
        /// Absolute disk path of the default per-file location in the Text42 cache subfolder.
        /// FindMatchingFiles, FindExistingFile, ResolveFilePath and ResolveFilePathInCache all fall
        /// back to it.
        /// </summary>
        internal string GetEntryFolder(string fileName)
        {
            return NormalizeSlashes(Path.Combine(this.CacheDirectory, GlobalState.Text42, AddExtension(fileName)));
        }

        /// <summary>
        /// Writes a note to the log on every call before returning the path.
        /// </summary>
        internal string GetExportFolder()
        {
            Logger.LogNote(StringTable.qn());

            return NormalizeSlashes(Path.Combine(this.CacheDirectory, GlobalState.Text49));
        }

        /// <summary>
        /// Returns an asset path, while the neighbouring folder getters return absolute disk paths.
        /// </summary>
        internal string GetThumbnailFolder()
        {
            return NormalizeSlashes(ToAssetPath(Path.Combine(this.CacheDirectory, GlobalState.Text48)));
        }

        internal string GetTemplateFolder()
        {
            return NormalizeSlashes(Path.Combine(this.CacheDirectory, GlobalState.Text45));
        }

        internal string GetBackupFolder()
        {
            return NormalizeSlashes(Path.Combine(this.CacheDirectory, GlobalState.Text46));
        }

        internal string GetLogFolder()
        {
            return NormalizeSlashes(Path.Combine(this.CacheDirectory, GlobalState.Text47));
        }

        /// <summary>
        /// Returns false for an empty path or when nothing loadable is found there. Otherwise it
        /// returns true once DeleteAsset has been called. Pass refresh as false to batch several
        /// deletions and refresh once afterwards.
        /// </summary>
        internal static bool DeleteAssetAt(string path, bool refresh = false)
        {
            if (string.IsNullOrEmpty(path)) return false;
            
            string as_path = NormalizeSlashes(path);

            if (AssetDatabase.LoadAssetAtPath<Object>(as_path) == null)
            {
                return false;
            }

            AssetDatabase.DeleteAsset(as_path);

            if (refresh)
            {
                AssetDatabase.Refresh();
            }
            
            return true;
        }

        /// <summary>
        /// Collects asset paths of files under the Assets path that match the StringTable.qO()
        /// pattern, skipping everything under the Text51 cache subfolder. A limit of zero or less
        /// means no limit. Only files that are kept count toward the limit: with limit 2, the first
        /// two files outside the excluded folder are returned.
        /// </summary>
        internal List<string> ListDataFiles(int limit = -1)
        {
            string dataRoot = NormalizeSlashes(Application.dataPath);

            List<string> list = new List<string>();
            
            string excludedFolder = Path.Combine(this.CacheDirectory, GlobalState.Text51);
            excludedFolder = NormalizeSlashes(excludedFolder);

            if (Directory.Exists(dataRoot))
            {
                string[] dataFiles = Directory.GetFiles(dataRoot, StringTable.qO(), SearchOption.AllDirectories);
                int added = 0;

                foreach (string file in dataFiles)
                {
                    if (limit > 0 && added >= limit)
                    {
                        break;
                    }

                    // Both sides are slash-normalized so the prefix test is not thrown off by
                    // mixed separators.
                    if (!NormalizeSlashes(file).StartsWith(excludedFolder))
                    {
                        string assetPath = ToAssetPath(file);
                        list.Add(NormalizeSlashes(assetPath));
                        added++;
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Directory.CreateDirectory also creates any missing intermediate folders, so a deep path
        /// needs only this one call.
        /// </summary>
        internal static void EnsureParentDirectory(string path)
        {
            string directoryName = Path.GetDirectoryName(path);

            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
        }

        /// <summary>
        /// True when FindExistingFile locates the file in the list, the entry folder, or anywhere
        /// under the Assets path.
        /// </summary>
        internal bool HasFile(string fileName, List<string> array)
        {
            return string.IsNullOrEmpty(this.FindExistingFile(fileName, array)) == false;
        }

        /// <summary>
        /// Returns null when the file is not found: FindExistingFile then yields an empty string,
        /// and File.Exists reports false for it.
        /// </summary>
        internal string ReadFileText(string fileName, List<string> array = null)
        {
            string str = NormalizeSlashes(this.FindExistingFile(fileName, array));
            return File.Exists(str) ? File.ReadAllText(str) : null;
        }

        /// <summary>
        /// ResolveFilePathInCache returns an empty string for rejected paths, so these lead to null
        /// instead of an exception.
        /// </summary>
        internal string ReadFileTextAt(string fileName, string relativePath)
        {
            string path = this.ResolveFilePathInCache(fileName, relativePath);

            if (!File.Exists(path))
                return null;

            return File.ReadAllText(path);
        }

        internal bool FileExists(string fileName, string relativePath)
        {
            return File.Exists(this.ResolveFilePathInCache(fileName, relativePath));
        }

        /// <summary>
        /// Deletes the file and, if present, the companion file whose path is the same with
        /// StringTable.hH() appended. This does not refresh AssetDatabase.
        /// </summary>
        internal bool DeleteFileWithMeta(string fileName, string relativePath)
        {
            string path = this.ResolveFilePathInCache(fileName, relativePath);

            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return false;

            File.Delete(path);
            string metaPath = path + StringTable.hH();

            if (File.Exists(metaPath))
                File.Delete(metaPath);

            return true;
        }

        /// <summary>
        /// Resolves the file through FindExistingFile without a list, so the deleted file can be
        /// the first match anywhere under the Assets path, not only in the cache.
        /// </summary>
        internal bool DeleteFileAndBackup(string fileName)
        {
            string path = this.FindExistingFile(fileName, null);

            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                File.Delete(path);
                string metaPath = path + StringTable.hH();

                if (File.Exists(metaPath))
                    File.Delete(metaPath);

                return true;
            }

            return false;
        }

        internal int GetSliceIndex(List<SliceSet> list, SliceSet sliceSet)
        {
            return this.rewriter.ApplySliceSet(list, sliceSet);
        }

        /// <summary>
        /// The null file path tells SaveCode that no target file was given.
        /// GetSliceTextWithFallback supplies one.
        /// </summary>
        internal string GetSliceText(string name, string content)
        {
            return this.rewriter.SaveCode(name, content, null);
        }

        internal string GetSliceTextWithFallback(string filePath, string name, string content)
        {
            return this.rewriter.SaveCode(name, content, filePath);
        }

        /// <summary>
        /// Uses prefab.name when name is blank. Each invalid file-name character becomes '_', so
        /// "a/b" is saved as "a_b". If nothing usable remains, StringTable.qo() is used. The prefab
        /// is saved in the Text43 cache subfolder, and an existing prefab asset at that path is
        /// replaced.
        /// </summary>
        internal GameObject SavePrefab(string name, GameObject prefab)
        {
            string text = (!string.IsNullOrWhiteSpace(name)) ? name : prefab.name;

            foreach (char invalidChar in Path.GetInvalidFileNameChars())
            {
                text = text.Replace(invalidChar, '_');
            }

            if (string.IsNullOrWhiteSpace(text))
            {
                text = StringTable.qo();
            }
            
            string outputPath = Path.Combine(this.CacheDirectory, GlobalState.Text43, text + StringTable.m());
            outputPath = NormalizeSlashes(outputPath);

            return PrefabUtility.SaveAsPrefabAsset(prefab, outputPath);
        }

        /// <summary>
        /// Renames the prefab's asset file to match prefab.name after the same sanitizing as
        /// SavePrefab. The path is returned unchanged for empty input, a blank sanitized name, or
        /// an exact ordinal match, so a change in case alone still triggers a rename. RenameAsset
        /// returns an empty string on success; any other text is its error, which is logged, and
        /// the old path is kept.
        /// </summary>
        internal static string RenamePrefabFile(string path, GameObject prefab)
        {
            if (string.IsNullOrEmpty(path) || prefab == null)
                return path;

            path = NormalizeSlashes(path);

            string name = prefab.name;

            foreach (char ch in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(ch, '_');
            }

            if (string.IsNullOrWhiteSpace(name))
                return path;

            string currentName = Path.GetFileNameWithoutExtension(path);

            if (string.Equals(name, currentName, StringComparison.Ordinal))
                return path;

            string text = AssetDatabase.RenameAsset(path, name);

            if (!string.IsNullOrEmpty(text))
            {
                Logger.LogDetail(StringTable.qP() + path + StringTable.qp() + name + StringTable.V() + text);
                return path;
            }

            // The new path is built from the old directory, the new name and the StringTable.m()
            // suffix.
            return NormalizeSlashes(Path.Combine(Path.GetDirectoryName(path), name + StringTable.m()));
        }

        /// <summary>
        /// Only overwrites a prefab file that already exists on disk; for a missing file it returns
        /// null without saving. Missing-script components are removed from the passed object itself
        /// before the save.
        /// </summary>
        internal GameObject OverwritePrefab(string path, GameObject prefab)
        {
            if (string.IsNullOrEmpty(path))
            {
                Logger.LogUnityError(StringTable.qQ());
                
                return null;
            }

            path = NormalizeSlashes(path);

            string assetPath = ResolveFullPath(path);
            
            if (string.IsNullOrEmpty(assetPath) || !File.Exists(assetPath))
                return null;

            RemoveMissingScripts(prefab);

            return PrefabUtility.SaveAsPrefabAsset(prefab, path);
        }

        internal static void RemoveMissingScripts(GameObject root)
        {
            // Passing true includes inactive children, so every object in the hierarchy is
            // cleaned.
            foreach (Transform transform in root.GetComponentsInChildren<Transform>(true))
            {
                GameObjectUtility.RemoveMonoBehavioursWithMissingScript(transform.gameObject);
            }
        }

        /// <summary>
        /// Joins BaseDirectory and the relative path with the StringTable.n() separator instead of
        /// Path.Combine. Unlike ReadFileText, a missing file raises the File.ReadAllText exception
        /// rather than returning null.
        /// </summary>
        internal string ReadTextFile(string relativePath)
        {
            relativePath = this.BaseDirectory + StringTable.n() + relativePath;

            return File.ReadAllText(relativePath);
        }

        /// <summary>
        /// Empties the Text51 cache subfolder but keeps the folder itself, unlike
        /// ClearSnapshotFolder. Exceptions from the deletions are not caught here.
        /// </summary>
        internal void ClearCacheFolder()
        {
            string cacheFolder = Path.Combine(this.CacheDirectory, GlobalState.Text51);
            cacheFolder = NormalizeSlashes(cacheFolder);

            if (!Directory.Exists(cacheFolder))
            {
                Logger.LogDetail(StringTable.qq());
                
                return;
            }

            foreach (string path in Directory.GetFiles(cacheFolder, StringTable.pF(), SearchOption.AllDirectories))
            {
                File.Delete(path);
            }

            string[] directories = Directory.GetDirectories(cacheFolder, StringTable.pF(), SearchOption.AllDirectories);
            // Longest paths come first so children are removed before their parents.
            // Directory.Delete with recursive false throws on a folder that still has subfolders.
            Array.Sort(directories, (string ap, string cp) => cp.Length.CompareTo(ap.Length));

            foreach (string directory in directories)
            {
                Directory.Delete(directory, false);
            }
            
            AssetDatabase.Refresh();
        }

        /// <summary>
        /// Deletes the snapshot tree the same way and then the snapshot folder itself. Any
        /// exception is logged and ends the method, which can leave a partly deleted tree and skips
        /// the refresh.
        /// </summary>
        internal void ClearSnapshotFolder()
        {
            string snapshotFolder = this.GetSnapshotPath();

            if (!Directory.Exists(snapshotFolder))
            {
                return;
            }

            try
            {
                foreach (string path in Directory.GetFiles(snapshotFolder, StringTable.pF(), SearchOption.AllDirectories))
                {
                    File.Delete(path);
                }

                string[] directories = Directory.GetDirectories(snapshotFolder, StringTable.pF(), SearchOption.AllDirectories);
                Array.Sort(directories, (string ap, string cp) => cp.Length.CompareTo(ap.Length));

                foreach (string directory in directories)
                {
                    Directory.Delete(directory, false);
                }

                if (Directory.Exists(snapshotFolder))
                {
                    Directory.Delete(snapshotFolder, false);
                }

                AssetDatabase.Refresh();
            }
            catch (Exception ex)
            {
                Logger.LogDetail(StringTable.qR() + ex.Message);
            }
        }

        /// <summary>
        /// Removes every entry directly inside the cache folder, recursing into directories. A
        /// failure is logged, but EnsureFolders and the refresh still run, so the expected folder
        /// tree is rebuilt even after a partial wipe. When the cache folder is missing it only logs
        /// and creates nothing.
        /// </summary>
        internal void ResetCacheFolder()
        {
            string path = NormalizeSlashes(this.CacheDirectory);

            if (!Directory.Exists(path))
            {
                Logger.LogDetail(StringTable.qr());
                
                return;
            }

            try
            {
                foreach (string directoryPath in Directory.GetFileSystemEntries(path))
                {
                    if (Directory.Exists(directoryPath))
                    {
                        Directory.Delete(directoryPath, true);
                    }
                    else
                    {
                        File.Delete(directoryPath);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogUnityError(StringTable.qS() + path + StringTable.V() + ex.Message);
            }

            this.EnsureFolders();
            AssetDatabase.Refresh();
        }

        /// <summary>
        /// Creates the tile as a new asset named after tile.name with the StringTable.qs() suffix
        /// in the Text50 cache subfolder. SaveAssets writes it to disk immediately.
        /// </summary>
        internal string SaveTileAsset(Tile tile)
        {
            string name = tile.name;

            string path = ToAssetPath(Path.Combine(this.CacheDirectory, GlobalState.Text50, name + StringTable.qs()));
            path = NormalizeSlashes(path);

            AssetDatabase.CreateAsset(tile, path);
            AssetDatabase.SaveAssets();

            return NormalizeSlashes(path);
        }

        internal Sprite LoadSprite(string name)
        {
            return AssetDatabase.LoadAssetAtPath<Sprite>(NormalizeSlashes(this.GetTemplateFilePath(name)));
        }

        /// <summary>
        /// The path is not passed through ToAssetPath, so AssetDatabase finds the texture only when
        /// BaseDirectory is already a project-relative path.
        /// </summary>
        internal Texture2D LoadTexture(string relativePath)
        {
            return AssetDatabase.LoadAssetAtPath<Texture2D>(NormalizeSlashes(Path.Combine(this.BaseDirectory, relativePath)));
        }

        /// <summary>
        /// Reads the file as raw bytes rather than through AssetDatabase. LoadImage replaces the
        /// 2x2 placeholder with the decoded image at its real size. Returns null when the file is
        /// missing, decoding fails, or reading throws. The texture is not an asset.
        /// </summary>
        internal Texture2D LoadPngTexture(string name)
        {
            name += StringTable.cl();
            Logger.LogNote(StringTable.qT());
            string path = Path.Combine(this.BaseDirectory, StringTable.o(), name);

            path = NormalizeSlashes(path);

            if (!File.Exists(path))
                return null;

            try
            {
                byte[] data = File.ReadAllBytes(path);

                Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);

                if (!tex.LoadImage(data))
                    return null;

                return tex;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the sorted, de-duplicated names of every class declaration, nested ones
        /// included, in each file FindMatchingFiles finds for the name. Struct, interface and
        /// record declarations are not collected. Files missing on disk are skipped, and a file
        /// that throws while being read or parsed is logged and skipped without stopping the rest.
        /// </summary>
        internal List<string> FindTypeNames(string fileName)
        {
            HashSet<string> names = new HashSet<string>(StringComparer.Ordinal);
            string name = AddExtension(fileName);

            if (string.IsNullOrWhiteSpace(name))
                return new List<string>();

            List<string> assetReferences = this.FindMatchingFiles(name);

            for (int i = 0; i < assetReferences.Count; i++)
            {
                string path = NormalizeSlashes(ResolveFullPath(assetReferences[i]));

                if (!File.Exists(path))
                    continue;

                try
                {
                    string sourceText = File.ReadAllText(path);
                    SyntaxTree tree = CSharpSyntaxTree.ParseText(sourceText, path: path);
                    SyntaxNode root = tree.GetRoot();

                    foreach (ClassDeclarationSyntax cls in root.DescendantNodes().OfType<ClassDeclarationSyntax>())
                    {
                        string className = cls.Identifier.Text;

                        if (!string.IsNullOrWhiteSpace(className))
                            names.Add(className);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogDetail(StringTable.qt() + path + StringTable.qU() + ex.Message);
                }
            }

            // Ordinal ordering gives the same order on every machine, regardless of culture
            // settings.
            return names.OrderBy(static n => n, StringComparer.Ordinal).ToList();
        }

        /// <summary>
        /// The saved name is the given name, the StringTable.Hg() separator, a timestamp in the
        /// StringTable.qu() format, and the StringTable.cl() suffix. DeleteOldCaptures reads that
        /// timestamp back from the second '_'-separated part of the name, so both methods must keep
        /// the same format. The pixels are copied into a new RGBA32 texture before being encoded to
        /// PNG.
        /// </summary>
        internal void SaveTextureAsPng(string name, Texture2D texture)
        {
            name = name + StringTable.Hg() + System.DateTime.Now.ToString(StringTable.qu());
            name += StringTable.cl();

            Logger.LogNote(StringTable.qT());

            string path = Path.Combine(this.BaseDirectory, StringTable.o(), name);
            path = NormalizeSlashes(path);

            string directoryName = Path.GetDirectoryName(path);

            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            Texture2D tex = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);
            tex.SetPixels(texture.GetPixels());
            tex.Apply();

            byte[] data = tex.EncodeToPNG();

            try
            {
                // A failed write is logged as a warning. The refresh below still runs.
                File.WriteAllBytes(path, data);
                Logger.LogUnityInfo(StringTable.qV() + path);
            }
            catch (Exception ex)
            {
                Logger.LogUnityWarning(StringTable.qv() + ex.Message);
            }

            AssetDatabase.Refresh();
        }

        /// <summary>
        /// Looks only at the top level of the capture folder, using the StringTable.qW() pattern. A
        /// file whose name has no second '_'-separated part, or whose part does not parse with the
        /// StringTable.qu() format, is logged and kept.
        /// </summary>
        internal void DeleteOldCaptures(int maxAgeHours)
        {
            Logger.LogNote(StringTable.qT());

            string path = Path.Combine(this.BaseDirectory, StringTable.o());
            path = NormalizeSlashes(path);

            if (!Directory.Exists(path))
                return;

            string[] files = Directory.GetFiles(path, StringTable.qW());
            DateTime now = System.DateTime.Now;

            foreach (string file in files)
            {
                string name = Path.GetFileNameWithoutExtension(file);
                string[] parts = name.Split('_');

                if (parts.Length < 2)
                {
                    Logger.LogUnityError(StringTable.qw() + name);

                    continue;
                }

                string datePart = parts[1];

                if (!DateTime.TryParseExact(datePart, StringTable.qu(), null, System.Globalization.DateTimeStyles.None, out var dt))
                {
                    Logger.LogUnityError(StringTable.qy() + datePart);
                    continue;
                }

                // Compares in local time. With maxAgeHours 24, a file stamped 30 hours ago is
                // deleted along with its StringTable.hH() companion, and one stamped 10 hours ago
                // is kept and logged.
                if ((now - dt).TotalHours > maxAgeHours)
                {
                    try
                    {
                        File.Delete(file);
                        File.Delete(file + StringTable.hH());
                        Logger.LogFlagged(StringTable.qX() + name, false);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogUnityError(StringTable.qx() + name + StringTable.kF() + ex.Message);
                    }
                }
                else
                {
                    Logger.LogFlagged(StringTable.qY() + name, false);
                }
            }

            AssetDatabase.Refresh();
        }

        private string GetTemplateFilePath(string name)
        {
            return NormalizeSlashes(ToAssetPath(Path.Combine(this.CacheDirectory, GlobalState.Text45, name)));
        }

        internal static Material LoadDefaultMaterial()
        {
            return AssetDatabase.GetBuiltinExtraResource<Material>(StringTable.qZ());
        }

        /// <summary>
        /// Gathers matches from three sources: caller paths that exist and whose file name matches
        /// ignoring case, the entry folder, and every same-named file under the Assets path.
        /// Entries are de-duplicated by normalized absolute path, so the entry-folder copy that the
        /// recursive search finds again is listed once. The final ordinal sort means the list order
        /// does not reflect the search order.
        /// </summary>
        internal virtual List<string> FindMatchingFiles(string fileName, List<string> array = null)
        {
            HashSet<string> hashSet = new HashSet<string>(StringComparer.Ordinal);
            List<string> list = new List<string>();

            fileName = AddExtension(fileName);

            if (string.IsNullOrEmpty(fileName))
                return list;

            if (array != null)
            {
                foreach (string candidate in array)
                {
                    if (string.IsNullOrWhiteSpace(candidate))
                        continue;

                    string fullPath = ResolveFullPath(candidate);
                    fullPath = NormalizeSlashes(fullPath);

                    if (File.Exists(fullPath) &&
                        string.Equals(Path.GetFileName(fullPath), fileName, StringComparison.OrdinalIgnoreCase) &&
                        hashSet.Add(fullPath))
                    {
                        list.Add(ToAssetPath(fullPath).Replace('\\', '/'));
                    }
                }
            }

            string path = this.GetEntryFolder(fileName);

            if (File.Exists(path) && hashSet.Add(path))
            {
                list.Add(ToAssetPath(path).Replace('\\', '/'));
            }

            try
            {
                foreach (string item in Directory.GetFiles(UnityEngine.Application.dataPath, fileName, SearchOption.AllDirectories))
                {
                    string normalizedFile = NormalizeSlashes(item);

                    if (hashSet.Add(normalizedFile))
                    {
                        list.Add(ToAssetPath(normalizedFile).Replace('\\', '/'));
                    }
                }
            }
            catch
            {
            }

            list.Sort(StringComparer.Ordinal);

            return list;
        }

        /// <summary>
        /// When the file is not found anywhere, it returns the entry-folder location even though
        /// that file does not exist, giving callers a place to create it.
        /// </summary>
        internal string ResolveFilePath(string fileName, List<string> array = null)
        {
            string text = this.FindExistingFile(fileName, array);

            if (string.IsNullOrWhiteSpace(text))
            {
                text = this.GetEntryFolder(fileName);
            }

            return ToAssetPath(text);
        }

        /// <summary>
        /// Despite the name, the file is resolved anywhere under the Assets path. A blank relative
        /// path gives the entry folder. Otherwise it returns an empty string when the relative path
        /// is rooted, begins with StringTable.GI(), or does not end in the file name with the
        /// suffix added.
        /// </summary>
        internal string ResolveFilePathInCache(string fileName, string relativePath)
        {
            fileName = AddExtension(fileName);

            if (string.IsNullOrWhiteSpace(fileName))
                return string.Empty;

            if (string.IsNullOrWhiteSpace(relativePath))
                return this.GetEntryFolder(fileName);

            string normalized = NormalizeSlashes(relativePath.Trim()).Trim('/');

            if (Path.IsPathRooted(normalized) ||
                normalized.StartsWith(StringTable.GI(), StringComparison.OrdinalIgnoreCase) ||
                !string.Equals(Path.GetFileName(normalized), fileName, StringComparison.OrdinalIgnoreCase))
                return string.Empty;

            // GetFullPath collapses ".." segments before the prefix check, so a path like
            // "x/../../Other/" plus the file name resolves outside the root and is rejected.
            string root = NormalizeSlashes(UnityEngine.Application.dataPath).TrimEnd('/');
            string fullPath = NormalizeSlashes(Path.GetFullPath(Path.Combine(root, normalized)));

            if (!fullPath.StartsWith(root + StringTable.n(), StringComparison.OrdinalIgnoreCase))
                return string.Empty;

            return fullPath;
        }

        /// <summary>
        /// Returns the asset path with its StringTable.GI() prefix removed, or an empty string when
        /// the path was rejected or does not carry that prefix.
        /// </summary>
        internal string GetRelativeFilePath(string fileName, string relativePath)
        {
            string text = ToAssetPath(this.ResolveFilePathInCache(fileName, relativePath));

            if (!text.StartsWith(StringTable.GI(), StringComparison.OrdinalIgnoreCase))
            {
                return System.String.Empty;
            }
            
            return text.Substring(StringTable.GI().Length);
        }

        /// <summary>
        /// Passes the resolved absolute path to SaveCode as the target file. A rejected path yields
        /// an empty string without calling the rewriter.
        /// </summary>
        internal string GetRelativeFileMapping(string fileName, string relativePath, string content)
        {
            string text = this.ResolveFilePathInCache(fileName, relativePath);

            if (!string.IsNullOrEmpty(text))
            {
                return this.GetSliceTextWithFallback(text, fileName, content);
            }

            return System.String.Empty;
        }

        /// <summary>
        /// Returns the first match in priority order: an existing caller path whose name matches
        /// ignoring case, then the entry folder, then the first result of the recursive search
        /// under the Assets path. The result is an absolute path. Unlike FindMatchingFiles, errors
        /// from the recursive search are not caught.
        /// </summary>
        internal virtual string FindExistingFile(string fileName, List<string> list)
        {
            fileName = AddExtension(fileName);

            if (string.IsNullOrEmpty(fileName))
                return string.Empty;

            if (list != null)
            {
                foreach (string item in list)
                {
                    string path = ResolveFullPath(item);
                    path = NormalizeSlashes(path);

                    if (string.Equals(Path.GetFileName(path), fileName, StringComparison.OrdinalIgnoreCase) && File.Exists(path))
                        return path;
                }
            }

            string text = this.GetEntryFolder(fileName);

            if (File.Exists(text))
                return text;

            string[] array = Directory.GetFiles(UnityEngine.Application.dataPath, fileName, SearchOption.AllDirectories);

            if (array.Length != 0)
                return array[0];

            return System.String.Empty;
        }

        /// <summary>
        /// When the name ends with the StringTable.CH() suffix, ignoring case, its last three
        /// characters are cut.
        /// </summary>
        internal static string StripExtension(string fileName)
        {
            if (fileName.EndsWith(StringTable.CH(), StringComparison.OrdinalIgnoreCase))
            {
                fileName = fileName.Substring(0, fileName.Length - 3);
            }

            return fileName;
        }

        /// <summary>
        /// Appends the suffix only when it is missing, so calling it twice has no further effect.
        /// Null or empty input is returned unchanged, and callers check for it afterwards.
        /// </summary>
        internal static string AddExtension(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return fileName;

            if (!fileName.EndsWith(StringTable.CH(), StringComparison.OrdinalIgnoreCase))
            {
                fileName += StringTable.CH();
            }

            return fileName;
        }

        /// <summary>
        /// Creates the Text39 folder under DataDirectory on first use and returns the asset path of
        /// the Text54 file with the StringTable.qs() suffix inside it.
        /// </summary>
        internal string GetCacheIndexPath()
        {
            string tilePaletteRoot = Path.Combine(this.DataDirectory, GlobalState.Text39);

            if (!Directory.Exists(tilePaletteRoot))
                Directory.CreateDirectory(tilePaletteRoot);

            return NormalizeSlashes(ToAssetPath(Path.Combine(tilePaletteRoot, GlobalState.Text54 + StringTable.qs())));
        }

        internal VisualTreeAsset LoadVisualTree()
        {
            return AssetDatabase.LoadAssetAtPath<VisualTreeAsset>(NormalizeSlashes(ToAssetPath(Path.Combine(this.BaseDirectory, GlobalState.Text37, StringTable.qz()))));
        }

        /// <summary>
        /// Trims whitespace and surrounding double quotes. Either sentinel value, StringTable.RA()
        /// or StringTable.Ra(), becomes an empty string. Paths already carrying the
        /// StringTable.GI() or StringTable.RB() prefix are kept, and rooted paths are converted
        /// when ToAssetPath can map them. Anything else gets the StringTable.GI() prefix after its
        /// leading slashes are removed.
        /// </summary>
        internal static string NormalizeAssetPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }

            string text = NormalizeSlashes(path.Trim());
            text = text.Trim('"');

            if (text.Equals(StringTable.RA(), System.StringComparison.OrdinalIgnoreCase) ||
                text.Equals(StringTable.Ra(), System.StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }

            if (text.StartsWith(StringTable.GI(), System.StringComparison.OrdinalIgnoreCase) ||
                text.StartsWith(StringTable.RB(), System.StringComparison.OrdinalIgnoreCase))
            {
                return NormalizeSlashes(text);
            }

            if (Path.IsPathRooted(text))
            {
                string normalized = AssetPathManager.ToAssetPath(text);

                if (!string.IsNullOrEmpty(normalized) &&
                    (normalized.StartsWith(StringTable.GI(), System.StringComparison.OrdinalIgnoreCase) ||
                     normalized.StartsWith(StringTable.RB(), System.StringComparison.OrdinalIgnoreCase)))
                {
                    return NormalizeSlashes(normalized);
                }
            }

            return NormalizeSlashes(StringTable.GI() + text.TrimStart('/'));
        }

        /// <summary>
        /// First resolves the path against the folder formed from Application.dataPath and
        /// StringTable.Rb(), and returns that result if a file or directory exists there. Otherwise
        /// a StringTable.RB()-prefixed path is split into a package name and an inner path:
        /// "pkg/Runtime/A" gives package "pkg" and inner path "Runtime/A", which is then looked up
        /// among registered packages. If neither step applies, the first, non-existing candidate is
        /// returned.
        /// </summary>
        internal static string ResolveFullPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return System.String.Empty;

            string normalized = NormalizeSlashes(path);
            string full = NormalizeSlashes(Path.GetFullPath(Path.Combine(UnityEngine.Application.dataPath, StringTable.Rb(), normalized)));

            if (File.Exists(full) || Directory.Exists(full))
                return full;

            if (normalized.StartsWith(StringTable.RB(), StringComparison.OrdinalIgnoreCase))
            {
                string physical = normalized.Substring(StringTable.RB().Length);
                int slashIndex = physical.IndexOf('/');
                string packageName = slashIndex >= 0 ? physical.Substring(0, slashIndex) : physical;
                string relativeInside = slashIndex >= 0 ? physical.Substring(slashIndex + 1) : string.Empty;
                string packagePath = AssetPathManager.FindPackageRoot(packageName);

                if (!string.IsNullOrEmpty(packagePath))
                {
                    return NormalizeSlashes(Path.GetFullPath(
                        string.IsNullOrEmpty(relativeInside)
                            ? packagePath
                            : NormalizeSlashes(Path.Combine(packagePath, relativeInside))));
                }
            }

            return full;
        }

        /// <summary>
        /// Inputs that already carry an asset prefix are returned as they are. A path under the
        /// Assets folder becomes StringTable.Y() plus the rest: with dataPath "/p/Assets", the file
        /// "/p/Assets/Art/a.png" gives Y() plus "/Art/a.png". Then registered packages are tried,
        /// then the StringTable.RC() folder beside the Assets folder. Anything else gives an empty
        /// string.
        /// </summary>
        internal static string ToAssetPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;

            path = NormalizeSlashes(path);

            if (path.StartsWith(StringTable.GI(), StringComparison.OrdinalIgnoreCase) ||
                path.StartsWith(StringTable.RB(), StringComparison.OrdinalIgnoreCase))
                return NormalizeSlashes(path);

            string assetRoot = NormalizeSlashes(UnityEngine.Application.dataPath);
            // GetFullPath resolves a relative input against the process's current directory, not
            // against the Assets folder.
            string fullPath = NormalizeSlashes(Path.GetFullPath(path));

            if (fullPath.StartsWith(assetRoot + StringTable.n(), StringComparison.OrdinalIgnoreCase) ||
                string.Equals(fullPath, assetRoot, StringComparison.OrdinalIgnoreCase))
            {
                string relative = fullPath.Length == assetRoot.Length
                    ? string.Empty
                    : fullPath.Substring(assetRoot.Length);

                return NormalizeSlashes(StringTable.Y() + relative);
            }

            string packageAssetPath = AssetPathManager.FindPackageAssetPath(fullPath);

            if (!string.IsNullOrEmpty(packageAssetPath))
                return packageAssetPath;

            string PackageCacheRoot = NormalizeSlashes(Path.Combine(
                NormalizeSlashes(Path.GetDirectoryName(assetRoot) ?? string.Empty),
                StringTable.RC()));

            if (fullPath.StartsWith(PackageCacheRoot + StringTable.n(), StringComparison.OrdinalIgnoreCase))
            {
                string relative = fullPath.Substring(PackageCacheRoot.Length);

                return NormalizeSlashes(StringTable.RC() + relative);
            }

            return System.String.Empty;
        }

        /// <summary>
        /// When several packages contain the path, the one with the longest resolved path wins, so
        /// nested packages map to the innermost one. The result is StringTable.RB() plus the
        /// package name plus the remaining path. Any exception from the package query gives null.
        /// </summary>
        private static string FindPackageAssetPath(string fullPath)
        {
            try
            {
                PackageInfo[] packages = PackageInfo.GetAllRegisteredPackages();

                if (packages == null || packages.Length == 0)
                    return null;

                PackageInfo bestPackage = null;
                string bestResolvedPath = null;

                foreach (PackageInfo package in packages)
                {
                    if (package == null || string.IsNullOrEmpty(package.resolvedPath) || string.IsNullOrEmpty(package.name))
                        continue;

                    string resolvedPath = AssetPathManager.NormalizeSlashes(Path.GetFullPath(package.resolvedPath));

                    if (!fullPath.StartsWith(resolvedPath + StringTable.n(), StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(fullPath, resolvedPath, StringComparison.OrdinalIgnoreCase))
                        continue;

                    if (bestResolvedPath == null || resolvedPath.Length > bestResolvedPath.Length)
                    {
                        bestPackage = package;
                        bestResolvedPath = resolvedPath;
                    }
                }

                if (bestPackage == null || bestResolvedPath == null)
                    return null;

                string relativeInside = fullPath.Length == bestResolvedPath.Length
                    ? string.Empty
                    : fullPath.Substring(bestResolvedPath.Length);

                return NormalizeSlashes(StringTable.RB() + bestPackage.name + relativeInside);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the resolved root of the first registered package whose name matches ignoring
        /// case. Packages without a resolved path are skipped, and errors give null.
        /// </summary>
        private static string FindPackageRoot(string packageName)
        {
            if (string.IsNullOrEmpty(packageName))
                return null;

            try
            {
                PackageInfo[] packages = PackageInfo.GetAllRegisteredPackages();

                if (packages == null)
                    return null;

                foreach (PackageInfo package in packages)
                {
                    if (package == null)
                        continue;

                    if (string.IsNullOrEmpty(package.resolvedPath))
                        continue;

                    if (string.Equals(package.name, packageName, System.StringComparison.OrdinalIgnoreCase))
                    {
                        return NormalizeSlashes(Path.GetFullPath(package.resolvedPath));
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Converts backslashes to forward slashes, then makes one Replace pass from
        /// StringTable.pF() to StringTable.o(). Other helpers call it repeatedly so that results
        /// compare equal as strings.
        /// </summary>
        internal static string NormalizeSlashes(string path)
        {
            return path.Replace('\\', '/').Replace(StringTable.pF(), StringTable.o());
        }

        /// <summary>
        /// Only forward slashes count as separators, so pass normalized paths. "a.b/c" gives false
        /// because the dot comes before the last slash, while "a/c.txt" gives true.
        /// </summary>
        internal static bool HasFileExtension(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            int lastSlash = path.LastIndexOf('/');
            int lastDot = path.LastIndexOf('.');
            return lastDot > lastSlash;
        }

        /// <summary>
        /// A path with an extension is never treated as a cache entry. An extensionless path counts
        /// as one when it is in knownPaths or when no file exists at its resolved location, so
        /// "Assets/Foo" with nothing on disk gives true.
        /// </summary>
        internal static bool IsCacheFile(string path, HashSet<string> knownPaths)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            if (AssetPathManager.HasFileExtension(path))
            {
                return false;
            }

            if (knownPaths != null && knownPaths.Contains(path))
            {
                return true;
            }

            if (File.Exists(AssetPathManager.ResolveFullPath(path)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// " .PNG " becomes "png". Every leading dot is removed, and blank input gives an empty
        /// string.
        /// </summary>
        internal static string NormalizeExtension(string extension)
        {
            if (!string.IsNullOrWhiteSpace(extension))
            {
                return extension.Trim().TrimStart('.').ToLowerInvariant();
            }

            return System.String.Empty;
        }

        /// <summary>
        /// Only existing directories count as collisions, not files. The name is first cleaned with
        /// the StringTable.Rc() pattern and then formatted with the attempt number through
        /// StringTable.PH(). Attempts run from 0 to 9 by recursion, and once attempt reaches 10 the
        /// original path is returned.
        /// </summary>
        internal static string GetUniquePath(string path, int attempt = 0)
        {
            path = NormalizeSlashes(path);

            if (attempt < 0)
                attempt = 0;

            if (!Directory.Exists(path) || attempt >= 10)
            {
                return path;
            }

            string parent = NormalizeSlashes(Path.GetDirectoryName(path) ?? System.String.Empty);
            string name = Path.GetFileName(path);
            name = Regex.Replace(name, StringTable.Rc(), StringTable.o());

            string folderName = string.Format(StringTable.PH(), name, attempt);
            string candidatePath = (!string.IsNullOrEmpty(parent)) ? NormalizeSlashes(Path.Combine(parent, folderName)) : folderName;

            if (!Directory.Exists(candidatePath))
            {
                return candidatePath;
            }

            return GetUniquePath(path, attempt + 1);
        }

        /// <summary>
        /// Searches only the top level of the directory and matches the name ignoring case. Errors,
        /// or a missing directory, give null.
        /// </summary>
        internal static string FindFileInDirectory(string directory, string fileName)
        {
            if (string.IsNullOrWhiteSpace(directory) || string.IsNullOrWhiteSpace(fileName))
                return null;

            if (!Directory.Exists(directory))
                return null;

            try
            {
                foreach (string file in Directory.EnumerateFiles(directory, StringTable.pF(), SearchOption.TopDirectoryOnly))
                {
                    if (string.Equals(Path.GetFileName(file), fileName, StringComparison.OrdinalIgnoreCase))
                        return file;
                }
            }
            catch
            {
            }

            return null;
        }
    }
}
