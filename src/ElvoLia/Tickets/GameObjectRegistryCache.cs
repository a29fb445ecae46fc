/*
 * Tracks two sides of GameObjects, existing and created, mapping each id to its object and each
 * Unity instance id back to its id. One KnownIds set is shared by both sides and by prefab object
 * ids. RestoreRegistry rebuilds everything from the registry's parallel lists, while the Register,
 * Forget and IndexPrefab methods adjust single items. PrefabHelpers.ValidateRegistry compares this
 * state with the registry.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Tickets
{
    [System.Serializable]
    internal sealed class GameObjectRegistryCache
    {
        [System.NonSerialized]
        [JsonIgnore]
        internal Dictionary<string, GameObject> ExistingById;

        [System.NonSerialized]
        [JsonIgnore]
        internal Dictionary<string, GameObject> CreatedById;

        [System.NonSerialized]
        [JsonIgnore]
        internal Dictionary<int, string> ExistingIdByInstanceId;

        [System.NonSerialized]
        [JsonIgnore]
        internal Dictionary<int, string> CreatedIdByInstanceId;

        [System.NonSerialized]
        [JsonIgnore]
        internal HashSet<string> KnownIds;

        internal GameObjectRegistryCache()
        {
            Ready();
        }

        /// <summary>
        /// The latest call wins: it overwrites any earlier object for the id and any earlier id for
        /// the object's instance id. A null object is stored under the id without a reverse entry.
        /// </summary>
        internal void RegisterExisting(string id, GameObject go)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            KnownIds.Add(id);
            ExistingById[id] = go;

            if (go != null)
            {
                ExistingIdByInstanceId[go.GetInstanceID()] = id;
            }
        }

        internal void RegisterCreated(string id, GameObject go)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            KnownIds.Add(id);
            CreatedById[id] = go;

            if (go != null)
            {
                CreatedIdByInstanceId[go.GetInstanceID()] = id;
            }
        }

        /// <summary>
        /// Removes only the reverse instance-id entry; the id stays in CreatedById and KnownIds.
        /// </summary>
        internal void ForgetCreated(GameObject go)
        {
            if (go == null)
            {
                return;
            }

            CreatedIdByInstanceId.Remove(go.GetInstanceID());
        }

        internal void ForgetExisting(GameObject go)
        {
            if (go == null)
            {
                return;
            }

            ExistingIdByInstanceId.Remove(go.GetInstanceID());
        }

        /// <summary>
        /// All collections are reset first, so the result depends only on the arguments.
        /// </summary>
        internal void RestoreRegistry(
            List<string> existingGameObjectIds,
            List<GameObject> existingGameObjects,
            List<string> createdGameObjectIds,
            List<GameObject> createdGameObjects,
            List<PrefabObjectData> prefabDatas,
            List<PrefabObjectData> createdPrefabDatas)
        {
            Ready();
            RebuildSideCache(existingGameObjectIds, existingGameObjects, ExistingById, ExistingIdByInstanceId);
            RebuildSideCache(createdGameObjectIds, createdGameObjects, CreatedById, CreatedIdByInstanceId);
            IndexPrefabIds(prefabDatas);
            IndexPrefabIds(createdPrefabDatas);
        }

        internal void IndexPrefabIds(List<PrefabObjectData> datas)
        {
            if (datas == null)
            {
                return;
            }

            for (int prefabIndex = 0; prefabIndex < datas.Count; prefabIndex++)
            {
                IndexPrefabObjectIds(datas[prefabIndex]);
            }
        }

        /// <summary>
        /// Non-empty ObjectIDs go into KnownIds only and get no object mapping.
        /// </summary>
        internal void IndexPrefabObjectIds(PrefabObjectData data)
        {
            if (data?.ObjectIDs == null)
            {
                return;
            }

            for (int idIndex = 0; idIndex < data.ObjectIDs.Count; idIndex++)
            {
                string objectId = data.ObjectIDs[idIndex];
                if (!string.IsNullOrEmpty(objectId))
                {
                    KnownIds.Add(objectId);
                }
            }
        }

        private void Ready()
        {
            ExistingById = new Dictionary<string, GameObject>(System.StringComparer.Ordinal);
            CreatedById = new Dictionary<string, GameObject>(System.StringComparer.Ordinal);
            ExistingIdByInstanceId = new Dictionary<int, string>();
            CreatedIdByInstanceId = new Dictionary<int, string>();
            KnownIds = new HashSet<string>(System.StringComparer.Ordinal);
        }

        /// <summary>
        /// Pairs ids[i] with gameObjects[i], so ids beyond a shorter or null object list map to
        /// null, and empty ids are skipped. When one object appears under two ids, the reverse map
        /// keeps the first, unlike the Register methods. Example: ids [a, b] both holding object X
        /// map X's instance id to a.
        /// </summary>
        private void RebuildSideCache(
            List<string> ids,
            List<GameObject> gameObjects,
            Dictionary<string, GameObject> objectsById,
            Dictionary<int, string> idsByInstanceId)
        {
            if (ids == null)
            {
                return;
            }

            for (int i = 0; i < ids.Count; i++)
            {
                string id = ids[i];
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }

                KnownIds.Add(id);
                var go = gameObjects != null && i < gameObjects.Count ? gameObjects[i] : null;
                objectsById[id] = go;
                if (go != null && !idsByInstanceId.ContainsKey(go.GetInstanceID()))
                {
                    idsByInstanceId[go.GetInstanceID()] = id;
                }
            }
        }
    }
}
