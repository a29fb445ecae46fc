// A plain stand-in for the Unity host: minimal stand-ins of types owned by other helpers, until theirs are on main.
using System.Collections.Generic;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        private static readonly Dictionary<string, UnityEngine.Object> Assets = new Dictionary<string, UnityEngine.Object>();

        public static void CreateAsset(UnityEngine.Object asset, string path)
        {
            asset.name = System.IO.Path.GetFileNameWithoutExtension(path);
            Assets[path] = asset;
        }

        public static T LoadAssetAtPath<T>(string path) where T : UnityEngine.Object
        {
            return path != null && Assets.TryGetValue(path, out var asset) ? asset as T : null;
        }

        public static bool DeleteAsset(string path)
        {
            return Assets.Remove(path);
        }

        public static string GetAssetPath(UnityEngine.Object asset)
        {
            foreach (var pair in Assets)
                if (pair.Value == asset)
                    return pair.Key;
            return string.Empty;
        }
    }
}
