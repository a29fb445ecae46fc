// A plain stand-in for the Unity host: the one open scene, whose roots are the live parentless objects that are no assets.
using System.Collections.Generic;
using System.Linq;
using UnityEditor;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal const int ActiveHandle = 1;
        internal const int PreviewHandle = 2;

        internal Scene(int handle)
        {
            this.handle = handle;
        }

        internal int handle { get; }

        public bool IsValid() => handle != 0;

        public bool isLoaded => IsValid();

        public string name => handle == ActiveHandle ? SceneManager.ActiveSceneName : handle == PreviewHandle ? "Preview Scene" : null;

        public string path => handle == ActiveHandle ? SceneManager.ActiveScenePath : string.Empty;

        public int rootCount => Roots().Count;

        public GameObject[] GetRootGameObjects() => Roots().ToArray();

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(Roots());
        }

        private List<GameObject> Roots()
        {
            int own = handle;
            return GameObject.RootObjects()
                .Where(go => own != 0 && SceneManager.SceneOf(go).handle == own)
                .ToList();
        }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object other) => other is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        /// <summary>Host's handle: the open scene's name and path (a new scene has none).</summary>
        public static string ActiveSceneName { get; set; } = string.Empty;
        public static string ActiveScenePath { get; set; } = string.Empty;

        public static int sceneCount => 1;

        public static Scene GetActiveScene() => new Scene(Scene.ActiveHandle);

        public static Scene GetSceneAt(int index)
        {
            if (index != 0)
                throw new System.ArgumentException("Invalid scene index " + index);
            return GetActiveScene();
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go == null || go.transform.parent != null || !scene.IsValid())
                return;
            if (scene.handle == Scene.ActiveHandle)
                PrefabUtility.PreviewRoots.Remove(go);
            else
                PrefabUtility.PreviewRoots.Add(go);
        }

        internal static Scene SceneOf(GameObject go)
        {
            if (go == null || AssetDatabase.GetAssetPath(go).Length > 0)
                return default;
            Transform root = go.transform;
            while (root.parent != null)
                root = root.parent;
            return new Scene(PrefabUtility.PreviewRoots.Contains(root.gameObject) ? Scene.PreviewHandle : Scene.ActiveHandle);
        }
    }
}

namespace UnityEngine
{
    public partial class GameObject
    {
        public SceneManagement.Scene scene => SceneManagement.SceneManager.SceneOf(this);
    }
}

namespace UnityEditor.SceneManagement
{
    using UnityEngine;

    public static class EditorSceneManager
    {
        public static bool IsPreviewSceneObject(UnityEngine.Object obj)
        {
            GameObject go = Object.GameObjectOf(obj);
            return go != null && UnityEngine.SceneManagement.SceneManager.SceneOf(go).handle == UnityEngine.SceneManagement.Scene.PreviewHandle;
        }
    }
}
