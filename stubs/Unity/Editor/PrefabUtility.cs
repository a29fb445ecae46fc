// A plain stand-in for the Unity host: prefab assets (saved copies kept by the asset database) and their instances.
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public enum PrefabAssetType
    {
        NotAPrefab,
        Regular,
        Model,
        Variant,
        MissingAsset
    }

    public enum PrefabUnpackMode
    {
        OutermostRoot,
        Completely
    }

    public enum InteractionMode
    {
        AutomatedAction,
        UserAction
    }

    public static class PrefabUtility
    {
        // Instance root -> asset path of its prefab.
        private static readonly ConditionalWeakTable<GameObject, string> SourceOf = new ConditionalWeakTable<GameObject, string>();
        // Components an instance got from its prefab (others are added overrides).
        private static readonly ConditionalWeakTable<Component, object> FromPrefab = new ConditionalWeakTable<Component, object>();
        // Roots opened with LoadPrefabContents (their own preview scene).
        internal static readonly HashSet<GameObject> PreviewRoots = new HashSet<GameObject>();

        public static GameObject SaveAsPrefabAsset(GameObject instanceRoot, string assetPath)
        {
            if (instanceRoot == null || !Path.GetExtension(assetPath).Equals(".prefab", System.StringComparison.OrdinalIgnoreCase))
                return null;
            GameObject asset = Object.Instantiate(instanceRoot);
            asset.name = Path.GetFileNameWithoutExtension(assetPath);
            AssetDatabase.SaveObjectAsAsset(asset, assetPath);
            return asset;
        }

        public static Object InstantiatePrefab(Object assetComponentOrGameObject)
        {
            GameObject asset = Object.GameObjectOf(assetComponentOrGameObject);
            string path = AssetDatabase.GetAssetPath(asset);
            if (asset == null || path.Length == 0)
                return null;
            GameObject instance = Object.Instantiate(asset);
            instance.name = asset.name;
            SourceOf.AddOrUpdate(instance, path);
            foreach (Component component in instance.GetComponentsInChildren<Component>(true))
                FromPrefab.AddOrUpdate(component, null);
            return instance;
        }

        public static GameObject LoadPrefabContents(string assetPath)
        {
            GameObject asset = AssetDatabase.LoadAssetAtPath<GameObject>(assetPath);
            if (asset == null)
                throw new System.ArgumentException("Path: " + assetPath + ", is not a prefab asset");
            GameObject contents = Object.Instantiate(asset);
            contents.name = asset.name;
            PreviewRoots.Add(contents);
            return contents;
        }

        public static void UnloadPrefabContents(GameObject contentsRoot)
        {
            if (contentsRoot == null)
                return;
            PreviewRoots.Remove(contentsRoot);
            Object.DestroyImmediate(contentsRoot);
        }

        public static bool IsPartOfPrefabAsset(Object componentOrGameObject)
        {
            GameObject go = Object.GameObjectOf(componentOrGameObject);
            return go != null && AssetDatabase.LoadMainAssetAtPath(AssetDatabase.GetAssetPath(go)) is GameObject;
        }

        public static bool IsPartOfPrefabInstance(Object componentOrGameObject)
        {
            return NearestInstanceRoot(Object.GameObjectOf(componentOrGameObject)) != null;
        }

        public static bool IsAnyPrefabInstanceRoot(GameObject gameObject)
        {
            return gameObject != null && SourceOf.TryGetValue(gameObject, out _);
        }

        public static GameObject GetOutermostPrefabInstanceRoot(Object componentOrGameObject)
        {
            GameObject outermost = null;
            for (Transform t = Object.GameObjectOf(componentOrGameObject)?.transform; t != null; t = t.parent)
            {
                if (SourceOf.TryGetValue(t.gameObject, out _))
                    outermost = t.gameObject;
            }
            return outermost;
        }

        public static string GetPrefabAssetPathOfNearestInstanceRoot(Object instance)
        {
            GameObject root = NearestInstanceRoot(Object.GameObjectOf(instance));
            return root != null && SourceOf.TryGetValue(root, out string path) ? path : string.Empty;
        }

        public static PrefabAssetType GetPrefabAssetType(Object componentOrGameObject)
        {
            GameObject go = Object.GameObjectOf(componentOrGameObject);
            string path = AssetDatabase.GetAssetPath(go);
            if (path.Length == 0)
            {
                GameObject root = NearestInstanceRoot(go);
                if (root == null)
                    return PrefabAssetType.NotAPrefab;
                SourceOf.TryGetValue(root, out path);
                if (AssetDatabase.LoadMainAssetAtPath(path) == null)
                    return PrefabAssetType.MissingAsset;
            }
            foreach (string extension in AssetImporter.ModelExtensions)
            {
                if (path.EndsWith(extension, System.StringComparison.OrdinalIgnoreCase))
                    return PrefabAssetType.Model;
            }
            return path.EndsWith(".prefab", System.StringComparison.OrdinalIgnoreCase) ? PrefabAssetType.Regular : PrefabAssetType.NotAPrefab;
        }

        /// <summary>Unity keeps the instance's changed values as overrides; the stand-in's instances hold their values themselves.</summary>
        public static void RecordPrefabInstancePropertyModifications(Object targetObject)
        {
        }

        public static bool IsAddedComponentOverride(Object component)
        {
            return component is Component c && IsPartOfPrefabInstance(c) && !FromPrefab.TryGetValue(c, out _);
        }

        public static void UnpackPrefabInstance(GameObject instanceRoot, PrefabUnpackMode unpackMode, InteractionMode action)
        {
            if (instanceRoot == null)
                return;
            SourceOf.Remove(instanceRoot);
            if (unpackMode != PrefabUnpackMode.Completely)
                return;
            foreach (Transform t in instanceRoot.GetComponentsInChildren<Transform>(true))
                SourceOf.Remove(t.gameObject);
        }

        private static GameObject NearestInstanceRoot(GameObject go)
        {
            for (Transform t = go?.transform; t != null; t = t.parent)
            {
                if (SourceOf.TryGetValue(t.gameObject, out _))
                    return t.gameObject;
            }
            return null;
        }
    }
}

namespace UnityEditor
{
    public static class GameObjectUtility
    {
        /// <summary>Drops the component slots whose script is gone (in the stand-in: destroyed components still listed); returns how many.</summary>
        public static int RemoveMonoBehavioursWithMissingScript(UnityEngine.GameObject go)
        {
            return go.m_Components.RemoveAll(c => c == null);
        }
    }
}
