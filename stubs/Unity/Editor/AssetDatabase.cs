// A plain stand-in for the Unity host: the asset database over the project folder and the plug-in's package folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [Flags]
    public enum ImportAssetOptions
    {
        Default = 0,
        ForceUpdate = 1,
        ForceSynchronousImport = 8
    }

    /// <summary>Subclasses' static OnPostprocessAllAssets(imported, deleted, moved, movedFrom) run after imports, deletes and moves.</summary>
    public class AssetPostprocessor
    {
    }

    public static class AssetDatabase
    {
        public delegate void ImportPackageCallback(string packageName);

        public static event ImportPackageCallback importPackageCompleted;

        internal static string ProjectFolder = Directory.GetCurrentDirectory();

        /// <summary>Opens the project folder: Refresh reports what changes from here on.</summary>
        internal static void Open(string projectFolder)
        {
            ProjectFolder = projectFolder;
            _knownFiles = ScanFiles();
        }

        private static readonly StringComparer PathComparer = StringComparer.OrdinalIgnoreCase;
        // Objects at each asset path (main asset first), those created in the run and those loaded from files.
        private static readonly Dictionary<string, List<Object>> Assets = new Dictionary<string, List<Object>>(PathComparer);
        private static readonly ConditionalWeakTable<Object, string> PathOf = new ConditionalWeakTable<Object, string>();
        // Paths whose objects were read from their file (dropped again when the file is imported anew).
        private static readonly HashSet<string> LoadedFromFile = new HashSet<string>(PathComparer);
        private static readonly Dictionary<string, string> GuidByPath = new Dictionary<string, string>(PathComparer);
        private static readonly Dictionary<string, string> PathByGuid = new Dictionary<string, string>(StringComparer.Ordinal);
        private static readonly List<Func<string, Type, Object>> Loaders = new List<Func<string, Type, Object>>();
        private static Dictionary<string, DateTime> _knownFiles;

        /// <summary>Host's hook for the other stand-in parts: loader(full file path, requested type) gives an object or null.</summary>
        public static void RegisterLoader(Func<string, Type, Object> loader)
        {
            Loaders.Add(loader);
        }

        // ---- paths ----

        private static string Normalize(string assetPath)
        {
            return (assetPath ?? string.Empty).Replace('\\', '/').Trim().TrimEnd('/');
        }

        /// <summary>Asset path to file: Packages/&lt;name&gt;/... in the package's folder, anything else under the project folder.</summary>
        internal static string FullPath(string assetPath)
        {
            string path = Normalize(assetPath);
            if (path.StartsWith("Packages/", StringComparison.OrdinalIgnoreCase))
            {
                string rest = path.Substring("Packages/".Length);
                int slash = rest.IndexOf('/');
                string name = slash < 0 ? rest : rest.Substring(0, slash);
                PackageManager.PackageInfo package = PackageManager.PackageInfo.FindByName(name);
                if (package != null)
                    return slash < 0 ? package.resolvedPath : Path.Combine(package.resolvedPath, rest.Substring(slash + 1));
            }
            return Path.Combine(ProjectFolder, path);
        }

        private static bool Exists(string assetPath)
        {
            string full = FullPath(assetPath);
            return File.Exists(full) || Directory.Exists(full);
        }

        // ---- loading ----

        public static T LoadAssetAtPath<T>(string assetPath) where T : Object
        {
            return LoadAssetAtPath(assetPath, typeof(T)) as T;
        }

        internal static Object LoadAssetAtPath(string assetPath, Type type)
        {
            string path = Normalize(assetPath);
            if (path.Length == 0)
                return null;
            List<Object> objects = ObjectsAt(path);
            Object found = objects?.FirstOrDefault(o => o != null && type.IsInstanceOfType(o));
            if (found != null || !LoadedFromFile.Contains(path))
                return found;
            // The same file read as another kind (a sprite of a texture file): kept as a sub-asset.
            foreach (Func<string, Type, Object> loader in Loaders)
            {
                Object loaded = loader(FullPath(path), type);
                if (loaded != null && type.IsInstanceOfType(loaded))
                {
                    Keep(path, loaded, false);
                    return loaded;
                }
            }
            return null;
        }

        public static Object LoadMainAssetAtPath(string assetPath)
        {
            return ObjectsAt(Normalize(assetPath))?.FirstOrDefault(o => o != null);
        }

        public static Object[] LoadAllAssetsAtPath(string assetPath)
        {
            List<Object> objects = ObjectsAt(Normalize(assetPath));
            return objects == null ? new Object[0] : objects.Where(o => o != null).ToArray();
        }

        private static List<Object> ObjectsAt(string path)
        {
            if (Assets.TryGetValue(path, out List<Object> objects))
            {
                objects.RemoveAll(o => o == null);
                if (objects.Count > 0)
                    return objects;
                Assets.Remove(path);
            }
            string full = FullPath(path);
            // A folder loads as a plain object, as Unity's folder assets do.
            Object main = Directory.Exists(full) ? new FileAsset { name = Path.GetFileName(full) }
                : File.Exists(full) ? ReadFile(full)
                : null;
            if (main == null)
                return null;
            Keep(path, main);
            LoadedFromFile.Add(path);
            return Assets[path];
        }

        // A file that no object of the run was saved to: scripts, text, and what the registered loaders read.
        private static Object ReadFile(string full)
        {
            foreach (Func<string, Type, Object> loader in Loaders)
            {
                Object loaded = loader(full, typeof(Object));
                if (loaded != null)
                    return loaded;
            }
            if (File.ReadAllText(full).StartsWith(CreatedMark, StringComparison.Ordinal))
                return null;
            Object asset = Path.GetExtension(full).Equals(".cs", StringComparison.OrdinalIgnoreCase) ? new MonoScript() : new FileAsset();
            asset.name = Path.GetFileNameWithoutExtension(full);
            return asset;
        }

        private static void Keep(string path, Object obj, bool main = true)
        {
            if (!Assets.TryGetValue(path, out List<Object> objects))
                Assets[path] = objects = new List<Object>();
            if (main)
                objects.Insert(0, obj);
            else
                objects.Add(obj);
            PathOf.AddOrUpdate(obj, path);
        }

        private static void Forget(string path)
        {
            if (Assets.TryGetValue(path, out List<Object> objects))
            {
                foreach (Object o in objects)
                    PathOf.Remove(o);
                Assets.Remove(path);
            }
            LoadedFromFile.Remove(path);
        }

        public static string GetAssetPath(Object assetObject)
        {
            if (ReferenceEquals(assetObject, null))
                return string.Empty;
            if (PathOf.TryGetValue(assetObject, out string path))
                return path;
            // Parts of a saved hierarchy belong to the asset of its root.
            UnityEngine.Transform transform = assetObject is UnityEngine.GameObject go ? go.transform
                : (assetObject as UnityEngine.Component)?.transform;
            while (transform != null)
            {
                if (PathOf.TryGetValue(transform.gameObject, out path))
                    return path;
                transform = transform.parent;
            }
            return string.Empty;
        }

        internal static bool IsAsset(Object obj)
        {
            return GetAssetPath(obj).Length > 0;
        }

        public static T GetBuiltinExtraResource<T>(string path) where T : Object
        {
            // No built-in resources exist in the stand-in.
            return null;
        }

        // ---- writing ----

        private const string CreatedMark = "%StandIn asset ";

        private static void WriteMarkFile(string path, Object obj)
        {
            string full = FullPath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, CreatedMark + obj.GetType().FullName + "\n");
            Snapshot()[path] = File.GetLastWriteTimeUtc(full);
        }

        public static void CreateAsset(Object asset, string path)
        {
            path = Normalize(path);
            if (Path.GetFileNameWithoutExtension(path).Length == 0 || Path.GetExtension(path).Length == 0)
                throw new ArgumentException("Creating asset at path '" + path + "' failed: the path names no file with an extension.");
            string parent = Path.GetDirectoryName(FullPath(path));
            if (!Directory.Exists(parent))
                throw new DirectoryNotFoundException("Parent directory must exist before creating asset at " + path + ".");
            Forget(path);
            asset.name = Path.GetFileNameWithoutExtension(path);
            Keep(path, asset);
            WriteMarkFile(path, asset);
            Imported(new[] { path }, new string[0], new string[0], new string[0]);
        }

        /// <summary>Keeps a saved object (e.g. a prefab's copy) as the asset at path; used by PrefabUtility.</summary>
        internal static void SaveObjectAsAsset(Object asset, string path)
        {
            path = Normalize(path);
            Forget(path);
            Keep(path, asset);
            WriteMarkFile(path, asset);
            Imported(new[] { path }, new string[0], new string[0], new string[0]);
        }

        public static void SaveAssets()
        {
            foreach (KeyValuePair<string, List<Object>> entry in Assets.ToList())
            {
                if (!LoadedFromFile.Contains(entry.Key) && entry.Value.Count > 0 && !File.Exists(FullPath(entry.Key)))
                    WriteMarkFile(entry.Key, entry.Value[0]);
            }
        }

        /// <summary>Unity saves the asset if it is marked dirty; the stand-in saves every asset on SaveAssets.</summary>
        public static void SaveAssetIfDirty(Object obj)
        {
        }

        public static void ImportAsset(string path, ImportAssetOptions options = ImportAssetOptions.Default)
        {
            path = Normalize(path);
            if (LoadedFromFile.Contains(path))
                Forget(path);
            if (!Exists(path))
                return;
            Snapshot()[path] = File.GetLastWriteTimeUtc(FullPath(path));
            Imported(new[] { path }, new string[0], new string[0], new string[0]);
        }

        public static void Refresh()
        {
            Refresh(ImportAssetOptions.Default);
        }

        /// <summary>Imports the files that appeared or changed since the last look, and notes the ones gone.</summary>
        public static void Refresh(ImportAssetOptions options)
        {
            Dictionary<string, DateTime> known = Snapshot();
            Dictionary<string, DateTime> now = ScanFiles();
            string[] imported = now.Where(e => !known.TryGetValue(e.Key, out DateTime t) || t != e.Value).Select(e => e.Key).ToArray();
            string[] deleted = known.Keys.Where(k => !now.ContainsKey(k)).ToArray();
            _knownFiles = now;
            foreach (string path in imported.Concat(deleted))
            {
                if (LoadedFromFile.Contains(path) || deleted.Contains(path))
                    Forget(path);
            }
            if (imported.Length > 0 || deleted.Length > 0)
                Imported(imported, deleted, new string[0], new string[0]);
        }

        private static Dictionary<string, DateTime> Snapshot()
        {
            return _knownFiles ??= ScanFiles();
        }

        private static Dictionary<string, DateTime> ScanFiles()
        {
            var files = new Dictionary<string, DateTime>(PathComparer);
            foreach (string path in AllPaths(false))
                files[path] = File.GetLastWriteTimeUtc(FullPath(path));
            return files;
        }

        public static bool DeleteAsset(string path)
        {
            path = Normalize(path);
            string full = FullPath(path);
            bool found = File.Exists(full) || Directory.Exists(full);
            foreach (string key in Assets.Keys.Where(k => k.Equals(path, StringComparison.OrdinalIgnoreCase) || k.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase)).ToList())
            {
                foreach (Object o in Assets[key].ToList())
                {
                    if (o != null)
                        Object.DestroyImmediate(o);
                }
                Forget(key);
                found = true;
            }
            if (!found)
                return false;
            if (File.Exists(full))
                File.Delete(full);
            else if (Directory.Exists(full))
                Directory.Delete(full, true);
            if (File.Exists(full + ".meta"))
                File.Delete(full + ".meta");
            _knownFiles?.Remove(path);
            Imported(new string[0], new[] { path }, new string[0], new string[0]);
            return true;
        }

        public static string MoveAsset(string oldPath, string newPath)
        {
            oldPath = Normalize(oldPath);
            newPath = Normalize(newPath);
            string from = FullPath(oldPath), to = FullPath(newPath);
            if (!File.Exists(from) && !Directory.Exists(from))
                return "Source asset does not exist: " + oldPath;
            if (File.Exists(to) || Directory.Exists(to))
                return "Destination path name does already exist: " + newPath;
            if (!Directory.Exists(Path.GetDirectoryName(to)))
                return "Parent directory is not in asset database: " + newPath;
            if (File.Exists(from))
                File.Move(from, to);
            else
                Directory.Move(from, to);
            foreach (string key in Assets.Keys.Where(k => k.Equals(oldPath, StringComparison.OrdinalIgnoreCase) || k.StartsWith(oldPath + "/", StringComparison.OrdinalIgnoreCase)).ToList())
            {
                string moved = newPath + key.Substring(oldPath.Length);
                List<Object> objects = Assets[key];
                Assets.Remove(key);
                Assets[moved] = objects;
                foreach (Object o in objects)
                    PathOf.AddOrUpdate(o, moved);
                if (LoadedFromFile.Remove(key))
                    LoadedFromFile.Add(moved);
            }
            if (GuidByPath.TryGetValue(oldPath, out string guid))
            {
                GuidByPath.Remove(oldPath);
                GuidByPath[newPath] = guid;
                PathByGuid[guid] = newPath;
            }
            if (_knownFiles != null && _knownFiles.Remove(oldPath, out DateTime time))
                _knownFiles[newPath] = time;
            Imported(new string[0], new string[0], new[] { newPath }, new[] { oldPath });
            return string.Empty;
        }

        public static string RenameAsset(string pathName, string newName)
        {
            pathName = Normalize(pathName);
            string directory = Path.GetDirectoryName(pathName)?.Replace('\\', '/');
            string newPath = (string.IsNullOrEmpty(directory) ? string.Empty : directory + "/") + newName + Path.GetExtension(pathName);
            if (newPath.Equals(pathName, StringComparison.Ordinal))
                return string.Empty;
            string error = MoveAsset(pathName, newPath);
            if (error.Length == 0)
            {
                Object main = LoadMainAssetAtPath(newPath);
                if (main != null)
                    main.name = newName;
            }
            return error;
        }

        public static string CreateFolder(string parentFolder, string newFolderName)
        {
            string path = GenerateUniqueAssetPath(Normalize(parentFolder) + "/" + newFolderName);
            if (!Directory.Exists(FullPath(Normalize(parentFolder))))
                return string.Empty;
            Directory.CreateDirectory(FullPath(path));
            Snapshot()[path] = Directory.GetLastWriteTimeUtc(FullPath(path));
            return AssetPathToGUID(path);
        }

        public static bool IsValidFolder(string path)
        {
            return !string.IsNullOrEmpty(path) && Directory.Exists(FullPath(path));
        }

        public static string GenerateUniqueAssetPath(string path)
        {
            path = Normalize(path);
            if (!Exists(path))
                return path;
            string directory = Path.GetDirectoryName(path)?.Replace('\\', '/');
            string prefix = string.IsNullOrEmpty(directory) ? string.Empty : directory + "/";
            string name = Path.GetFileNameWithoutExtension(path), extension = Path.GetExtension(path);
            for (int i = 1; ; i++)
            {
                string candidate = prefix + name + " " + i + extension;
                if (!Exists(candidate))
                    return candidate;
            }
        }

        public static bool OpenAsset(Object target, int lineNumber)
        {
            // Unity would open it in the code editor; the stand-in notes it.
            Console.WriteLine("[AssetDatabase] open " + GetAssetPath(target) + ":" + lineNumber);
            return target != null;
        }

        // ---- GUIDs ----

        public static string AssetPathToGUID(string path)
        {
            path = Normalize(path);
            if (path.Length == 0)
                return string.Empty;
            if (GuidByPath.TryGetValue(path, out string guid))
                return guid;
            if (!Exists(path) && !Assets.ContainsKey(path))
                return string.Empty;
            return Remember(path);
        }

        private static string Remember(string path)
        {
            if (GuidByPath.TryGetValue(path, out string guid))
                return guid;
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(path.ToLowerInvariant()));
            guid = Convert.ToHexString(hash).ToLowerInvariant();
            GuidByPath[path] = guid;
            PathByGuid[guid] = path;
            return guid;
        }

        public static string GUIDToAssetPath(string guid)
        {
            if (string.IsNullOrEmpty(guid))
                return string.Empty;
            if (!PathByGuid.TryGetValue(guid, out string path))
            {
                foreach (string p in AllPaths(true))
                    Remember(p);
                PathByGuid.TryGetValue(guid, out path);
            }
            return path ?? string.Empty;
        }

        // ---- search ----

        public static string[] GetAllAssetPaths()
        {
            return AllPaths(true).ToArray();
        }

        private static IEnumerable<string> Roots()
        {
            yield return "Assets";
            foreach (PackageManager.PackageInfo package in PackageManager.PackageInfo.GetAllRegisteredPackages())
                yield return "Packages/" + package.name;
        }

        private static IEnumerable<string> AllPaths(bool folders)
        {
            var paths = new List<string>();
            foreach (string root in Roots())
                Collect(root, folders, paths);
            return paths;
        }

        private static void Collect(string folder, bool folders, List<string> paths)
        {
            string full = FullPath(folder);
            if (!Directory.Exists(full))
                return;
            if (folders)
                paths.Add(folder);
            foreach (string file in Directory.GetFiles(full).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (!file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                    paths.Add(folder + "/" + Path.GetFileName(file));
            }
            foreach (string directory in Directory.GetDirectories(full).OrderBy(f => f, StringComparer.Ordinal))
            {
                string name = Path.GetFileName(directory);
                if (!name.StartsWith(".") && !name.EndsWith("~"))
                    Collect(folder + "/" + name, folders, paths);
            }
        }

        public static string[] FindAssets(string filter)
        {
            return FindAssets(filter, null);
        }

        /// <summary>Names (every word must be in the file name), t:Type filters (any of them) and search folders.</summary>
        public static string[] FindAssets(string filter, string[] searchInFolders)
        {
            var names = new List<string>();
            var types = new List<string>();
            foreach (string token in (filter ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (token.StartsWith("t:", StringComparison.OrdinalIgnoreCase))
                    types.Add(token.Substring(2));
                else if (!token.Contains(':'))
                    names.Add(token);
            }
            var results = new List<string>();
            var seen = new HashSet<string>(PathComparer);
            IEnumerable<string> folders = searchInFolders == null || searchInFolders.Length == 0 ? Roots() : searchInFolders.Select(Normalize);
            foreach (string folder in folders)
            {
                var paths = new List<string>();
                Collect(folder, true, paths);
                foreach (string path in paths)
                {
                    if (path.Equals(folder, StringComparison.OrdinalIgnoreCase) || !seen.Add(path))
                        continue;
                    string name = Path.GetFileNameWithoutExtension(path);
                    if (!names.All(n => name.IndexOf(n, StringComparison.OrdinalIgnoreCase) >= 0))
                        continue;
                    if (types.Count > 0 && !types.Any(t => IsOfType(path, t)))
                        continue;
                    results.Add(Remember(path));
                }
            }
            return results.ToArray();
        }

        private static readonly Dictionary<string, string[]> ExtensionsByType = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "Folder", new string[0] },
            { "Prefab", new[] { ".prefab" } },
            { "Model", AssetImporter.ModelExtensions },
            { "GameObject", AssetImporter.ModelExtensions.Prepend(".prefab").ToArray() },
            { "Script", new[] { ".cs" } },
            { "MonoScript", new[] { ".cs" } },
            { "Texture", AssetImporter.TextureExtensions },
            { "Texture2D", AssetImporter.TextureExtensions },
            { "Sprite", new[] { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif" } },
            { "Material", new[] { ".mat" } },
            { "Shader", new[] { ".shader", ".shadergraph" } },
            { "AnimationClip", new[] { ".anim" } },
            { "AnimatorController", new[] { ".controller" } },
            { "RuntimeAnimatorController", new[] { ".controller", ".overrideController" } },
            { "AudioClip", new[] { ".wav", ".mp3", ".ogg", ".aif", ".aiff" } },
            { "Scene", new[] { ".unity" } },
            { "TextAsset", new[] { ".txt", ".json", ".xml", ".bytes", ".csv", ".md", ".yaml", ".html", ".htm" } },
            { "VisualTreeAsset", new[] { ".uxml" } },
            { "StyleSheet", new[] { ".uss" } },
            { "TerrainLayer", new[] { ".terrainlayer" } },
            { "ComputeShader", new[] { ".compute" } },
        };

        private static bool IsOfType(string path, string typeName)
        {
            if (typeName.Equals("Folder", StringComparison.OrdinalIgnoreCase))
                return IsValidFolder(path);
            if (Assets.TryGetValue(path, out List<Object> objects) && objects.Any(o => o != null && IsNamed(o.GetType(), typeName)))
                return true;
            if (Directory.Exists(FullPath(path)))
                return false;
            if (typeName.Equals("Object", StringComparison.OrdinalIgnoreCase))
                return true;
            if (ExtensionsByType.TryGetValue(typeName, out string[] extensions))
                return extensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase);
            // Any other type: an .asset file holding an object of that type.
            return Path.GetExtension(path).Equals(".asset", StringComparison.OrdinalIgnoreCase)
                   && LoadAllAssetsAtPath(path).Any(o => IsNamed(o.GetType(), typeName));
        }

        private static bool IsNamed(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                if (type.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        // ---- postprocessors ----

        private static List<MethodInfo> _postprocessors;

        private static void Imported(string[] imported, string[] deleted, string[] moved, string[] movedFrom)
        {
            _postprocessors ??= EditorApplication.LoadedTypes()
                .Where(t => typeof(AssetPostprocessor).IsAssignableFrom(t) && t != typeof(AssetPostprocessor))
                .Select(t => t.GetMethod("OnPostprocessAllAssets", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m != null && m.GetParameters().Length == 4)
                .ToList();
            foreach (MethodInfo method in _postprocessors)
            {
                // Unity logs a postprocessor's exception and goes on.
                try
                {
                    method.Invoke(null, new object[] { imported, deleted, moved, movedFrom });
                }
                catch (TargetInvocationException e)
                {
                    Console.WriteLine(e.InnerException);
                }
            }
        }
    }
}
