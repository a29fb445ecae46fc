using System;
using System.Collections.Generic;
using App.Factories;
using ElvoLia.Tickets;
using UnityEngine;

namespace Execution
{
    /// <summary>
    /// Finds a registered object by id in the registry's parallel lists: scene objects by the
    /// index of their id, prefab objects through the prefab data that lists the id.
    /// </summary>
    internal static class GameObjectLocator
    {
        /// <summary>
        /// Raised when a modification recorded or reverted undo groups, so the views of the
        /// actions refresh.
        /// </summary>
        internal static event Action RecordedUndoGroupsChanged;

        internal static void RaiseRecordedUndoGroupsChanged()
        {
            RecordedUndoGroupsChanged?.Invoke();
        }

        /// <summary>
        /// The object at the id's index, or null when the id is missing, the slot is absent or the
        /// object was destroyed. With latestWins the last occurrence of the id counts (the existing
        /// list, where a later registration replaces an earlier one), otherwise the first.
        /// </summary>
        internal static GameObject GetGameObject(List<string> ids, List<GameObject> gameObjects, string id, bool latestWins)
        {
            if (ids == null || gameObjects == null || string.IsNullOrEmpty(id))
            {
                return null;
            }

            int index = latestWins ? ids.LastIndexOf(id) : ids.IndexOf(id);
            if (index < 0 || index >= gameObjects.Count)
            {
                return null;
            }

            GameObject gameObject = gameObjects[index];
            return gameObject != null ? gameObject : null;
        }

        /// <summary>
        /// The object of the first prefab data that lists the id, resolved in the given direction.
        /// </summary>
        internal static GameObject GetPrefab(List<PrefabObjectData> prefabDatas, string id, Direction loadPath)
        {
            if (prefabDatas == null || string.IsNullOrEmpty(id))
            {
                return null;
            }

            foreach (PrefabObjectData prefabData in prefabDatas)
            {
                if (prefabData?.ObjectIDs != null && prefabData.ObjectIDs.Contains(id))
                {
                    return prefabData.ResolveGameObject(id, loadPath);
                }
            }

            return null;
        }

        /// <summary>
        /// Runs the ticket's actions with the project's own paths.
        /// </summary>
        internal static System.Threading.Tasks.Task<bool> ExecuteTicketActions(Ticket ticket, AnimatorExport.IProjectSession session)
        {
            return App.AssetPaths.ActionRunner.RunAsync(session, ticket, new App.AssetPaths.AssetPathManager(App.Config.PathProvider.GetRootPath()));
        }
    }
}
