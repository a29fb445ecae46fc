/*
 * Walks the active scene's hierarchy in the Unity editor to produce three views of it: flat
 * GameObject names, slash-joined hierarchy paths, and a tree of nodes that serialises to JSON.
 * Each public method starts from the scene's root objects and recurses depth-first through each
 * Transform's children, so a parent always precedes its descendants and siblings keep transform
 * order.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;

namespace ElvoLia.Indexing
{
    public static class GameObjectNameCollector
    {
        /// <summary>
        /// Names are not unique, so the same name may appear several times, and the list gives no
        /// way to tell which object an entry came from.
        /// </summary>
        public static List<string> GetAllGameObjectNamesInActiveScene()
        {
            var names = new List<string>();

            Scene scene = SceneManager.GetActiveScene();
            GameObject[] rootObjects = scene.GetRootGameObjects();

            foreach (GameObject root in rootObjects)
            {
                AddRecursive(root, names);
            }

            return names;
        }

        public static List<string> GetAllGameObjectPathsInActiveScene()
        {
            var paths = new List<string>();

            Scene scene = SceneManager.GetActiveScene();
            GameObject[] rootObjects = scene.GetRootGameObjects();

            foreach (GameObject root in rootObjects)
            {
                AddRecursive(root, string.Empty, paths);
            }

            return paths;
        }

        public static List<HierarchyNode> GetAllGameObjectHierarchyNodesInActiveScene()
        {
            var roots = new List<HierarchyNode>();

            Scene scene = SceneManager.GetActiveScene();
            GameObject[] rootObjects = scene.GetRootGameObjects();

            foreach (GameObject root in rootObjects)
            {
                roots.Add(BuildNode(root));
            }

            return roots;
        }

        private static void AddRecursive(GameObject go, List<string> list)
        {
            list.Add(go.name);

            foreach (Transform child in go.transform)
            {
                AddRecursive(child.gameObject, list);
            }
        }

        /// <summary>
        /// Roots get their bare name, and each level below adds "/" and its own name. Example: root
        /// "Level" with child "Enemy" gives "Level", then "Level/Enemy". A name that contains "/"
        /// is not escaped.
        /// </summary>
        private static void AddRecursive(GameObject go, string parentPath, List<string> list)
        {
            string currentPath = string.IsNullOrEmpty(parentPath)
                ? go.name
                : parentPath + "/" + go.name;

            list.Add(currentPath);

            foreach (Transform child in go.transform)
            {
                AddRecursive(child.gameObject, currentPath, list);
            }
        }

        /// <summary>
        /// Children stays null for an object with no children, and the JsonProperty setting then
        /// leaves the "children" key out of the JSON. IsPrefabInstance is true only for the root of
        /// a prefab instance, not for objects nested inside it.
        /// </summary>
        private static HierarchyNode BuildNode(GameObject go)
        {
            var node = new HierarchyNode
            {
                Name = go.name,
                IsPrefabInstance = PrefabUtility.IsAnyPrefabInstanceRoot(go)
            };

            int childCount = go.transform.childCount;

            if (childCount > 0)
            {
                node.Children = new List<HierarchyNode>(childCount);

                foreach (Transform child in go.transform)
                {
                    node.Children.Add(BuildNode(child.gameObject));
                }
            }

            return node;
        }

        [System.Serializable]
        public class HierarchyNode
        {
            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("isPrefabInstance")]
            public bool IsPrefabInstance { get; set; }

            [JsonProperty("children", NullValueHandling = NullValueHandling.Ignore)]
            public List<HierarchyNode> Children { get; set; }
        }
    }
}
