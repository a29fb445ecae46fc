using ElvoLia.Tickets;
using Execution;
using UnityEditor;
using UnityEngine;

namespace ElvoLia
{
    /// <summary>
    /// Makes the scene object that a create action stands for and registers it under the
    /// action's target id, so later phases and undo find it.
    /// </summary>
    internal static class ObjectFactory
    {
        /// <summary>
        /// A copy of the action's source: a scene object or prefab found by the registry, else the
        /// asset at the path of the source's file entry. Null when the source resolves to nothing.
        /// </summary>
        internal static GameObject CreateGameObject(ObjectModificationExe exe, TicketTracker tracker)
        {
            Ticket ticket = tracker?.GetTicket();
            NimbleRegistry registry = ticket?.registry;
            string sourceId = exe?.ObjectSettings?.EffectiveSourceID;
            if (registry == null || string.IsNullOrEmpty(sourceId))
                return null;

            GameObject source = registry.FindGameObject(sourceId, App.Factories.Direction.Forward);
            if (source == null)
            {
                string path = registry.GetFileById(sourceId)?.FullFilePath;
                if (!string.IsNullOrEmpty(path))
                    source = AssetDatabase.LoadAssetAtPath<GameObject>(App.AssetPaths.AssetPathManager.ToAssetPath(path));
            }
            if (source == null)
                return null;

            GameObject created = PrefabUtility.IsPartOfPrefabAsset(source)
                ? PrefabUtility.InstantiatePrefab(source) as GameObject
                : Object.Instantiate(source);
            if (created == null)
                return null;

            if (!string.IsNullOrWhiteSpace(exe.ObjectSettings.Name))
                created.name = exe.ObjectSettings.Name;
            return Register(created, exe.TargetObjectId, registry.GameObjectRegistry);
        }

        /// <summary>
        /// A new empty object with the name, for a create action without a source.
        /// </summary>
        internal static GameObject CreateNewPrefabInstance(string targetId, string name, GameObjectRegistry registry)
        {
            if (registry == null || string.IsNullOrEmpty(targetId))
                return null;
            GameObject created = new GameObject(string.IsNullOrWhiteSpace(name) ? targetId : name);
            return Register(created, targetId, registry);
        }

        private static GameObject Register(GameObject created, string targetId, GameObjectRegistry registry)
        {
            ObjectUtility.RegisterCreatedObjectUndo(created, created.name);
            registry?.RegisterCreatedObject(created, targetId);
            return created;
        }
    }
}
