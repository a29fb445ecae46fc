/*
 * Maps string IDs to Unity GameObjects in two forms: scene objects kept in parallel ID and object
 * lists, and prefab entries kept as PrefabObjectData whose first ObjectIDs entry serves as the
 * prefab's ID. Only the ID lists and the prefab data are written to JSON, so the GameObject lists
 * are rebuilt at runtime and padded with nulls until each is at least as long as its ID list. Each
 * add, remove and clear method ends either by updating GameObjectRegistryCache directly or by
 * calling EnsureRuntimeCollections, which pads the lists and passes all six to the cache. Several
 * lookups read the cache first and then fall back to prefab data. CaptureBinding and
 * RestoreBinding let a caller record every binding of one ID, drop them, and later restore one of
 * them together with the IDs of the object's children.
 */
using App.AssetPaths;
using App.Config;
using App.Factories;
using Execution;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ElvoLia.Tickets
{
    /// <summary>
    /// Registry whose scene bindings are index-aligned pairs: ExistingGameObjectIds[i] names
    /// existingGameObjects[i], and CreatedGameObjectIds[i] names createdGameObjects[i]. Code that
    /// inserts or removes in one list of a pair must do the same at the same index in the other, or
    /// every later index lookup returns the wrong object.
    /// </summary>
    [Serializable]
    internal class GameObjectRegistry
    {
        /// <summary>
        /// Excluded from both serializers, so every constructor builds it again from PathProvider's
        /// root path; ResolvePrefabs is the only method here that reads it.
        /// </summary>
        [NonSerialized][JsonIgnore] private AssetPathManager _fileUtils;

        /// <summary>
        /// Runtime lookup tables keyed by ID and by instance ID; they are not serialized, and
        /// EnsureRuntimeCollections creates a new one if this field is null.
        /// </summary>
        [NonSerialized][JsonIgnore] private GameObjectRegistryCache _cache;

        /// <summary>
        /// Collection of all the GameObjects IDs created to connect to a gameobject within a Scene/Prefab.
        /// </summary>
        [JsonProperty("ExistingGameObjectIds")][SerializeField] internal List<string> ExistingGameObjectIds;

        /// <summary>
        /// Collection of all the GameObjects within a scene/prefab
        /// </summary>
        [JsonIgnore][SerializeField] internal List<GameObject> existingGameObjects;

        /// <summary>
        /// Collection of IDs for GameObjects created from existing prefabs at runtime.
        /// </summary>
        [JsonProperty("CreatedGameObjectIds")][SerializeField] internal List<string> CreatedGameObjectIds;

        /// <summary>
        /// Collection of Created GameObjects that have been created from existing prefabs at runtime.
        /// </summary>
        [JsonIgnore][SerializeField] internal List<GameObject> createdGameObjects;

        /// <summary>
        /// Collection of Prefab Data for existing prefabs
        /// </summary>
        [JsonProperty("Prefabs")][SerializeField] internal List<PrefabObjectData> PrefabDatas;

        /// <summary>
        /// Collection of Prefab Data that have been created from existing prefabs at runtime
        /// </summary>
        [JsonProperty("CreatedPrefabs")][SerializeField] internal List<PrefabObjectData> CreatedPrefabDatas;

        /// <summary>
        /// Built again on every read by combining all four ID sources. The result is passed to the
        /// PrefabObjectData constructor so that new prefab IDs can be checked against every ID
        /// already in use.
        /// </summary>
        [JsonIgnore] internal List<string> allKnownGameObjRegistryIDs => PrefabHelpers.CombineObjectIds(ExistingGameObjectIds, CreatedGameObjectIds, PrefabDatas, CreatedPrefabDatas);
        
        /// <summary>
        /// Starts with six empty lists, so the padding step adds nothing and the cache is handed
        /// empty collections.
        /// </summary>
        internal GameObjectRegistry()
        {
            ExistingGameObjectIds = new List<string>();
            existingGameObjects = new List<GameObject>();
            CreatedGameObjectIds = new List<string>();
            createdGameObjects = new List<GameObject>();
            PrefabDatas = new List<PrefabObjectData>();
            CreatedPrefabDatas = new List<PrefabObjectData>();

            _fileUtils = new AssetPathManager(PathProvider.GetRootPath());
            _cache = new GameObjectRegistryCache();
            EnsureRuntimeCollections();
        }
        
        /// <summary>
        /// The ID and GameObject lists are copied into new lists, so later adds and removes on
        /// either registry do not affect the other. Each prefab entry goes through
        /// PrefabObjectData's copy constructor, and a new cache is built from the copied lists.
        /// </summary>
        internal GameObjectRegistry(GameObjectRegistry other)
        {
            ExistingGameObjectIds = new List<string>(other.ExistingGameObjectIds);
            existingGameObjects = new List<GameObject>(other.existingGameObjects);
            CreatedGameObjectIds = new List<string>(other.CreatedGameObjectIds);
            createdGameObjects = new List<GameObject>(other.createdGameObjects);
            PrefabDatas = other.PrefabDatas.Select(x => new PrefabObjectData(x)).ToList();
            CreatedPrefabDatas = other.CreatedPrefabDatas.Select(x => new PrefabObjectData(x)).ToList();

            _fileUtils = new AssetPathManager(PathProvider.GetRootPath());
            _cache = new GameObjectRegistryCache();
            EnsureRuntimeCollections();
        }

        /// <summary>
        /// Used by Newtonsoft.Json with the same property names the fields serialize under. A
        /// missing or null JSON property becomes an empty list. The object lists start empty and
        /// are padded by EnsureRuntimeCollections; for example, three saved existing IDs give
        /// existingGameObjects [null, null, null] until objects are registered or set.
        /// </summary>
        [JsonConstructor]
        internal GameObjectRegistry(
            [JsonProperty("ExistingGameObjectIds")] List<string> existingGameObjectIds,
            [JsonProperty("CreatedGameObjectIds")] List<string> createdGameObjectIds,
            [JsonProperty("Prefabs")] List<PrefabObjectData> prefabDatas,
            [JsonProperty("CreatedPrefabs")] List<PrefabObjectData> createdPrefabDatas)
        {
            ExistingGameObjectIds = existingGameObjectIds ?? new List<string>();
            existingGameObjects = new List<GameObject>();
            CreatedGameObjectIds = createdGameObjectIds ?? new List<string>();
            createdGameObjects = new List<GameObject>();
            PrefabDatas = prefabDatas ?? new List<PrefabObjectData>();
            CreatedPrefabDatas = createdPrefabDatas ?? new List<PrefabObjectData>();

            _fileUtils = new AssetPathManager(PathProvider.GetRootPath());
            _cache = new GameObjectRegistryCache();
            EnsureRuntimeCollections();
        }
        
        /// <summary>
        /// Copies the caller's list, so later changes to it do not reach the registry. The counts
        /// are not checked: a shorter list is padded with nulls to the ID count, and extra objects
        /// beyond the ID count remain in the list.
        /// </summary>
        internal void SetExistingGameObjects(List<GameObject> gameObjects)
        {
            existingGameObjects = gameObjects != null ? new List<GameObject>(gameObjects) : new List<GameObject>();
            EnsureRuntimeCollections();
        }

        /// <summary>
        /// Adds a new gameobject to the registry. Creates a new ID for it also if not given
        /// </summary>
        /// <param name="gameObject">GameObject being added</param>
        /// <param name="id">Optional: A Pre-Defined ID</param>
        /// <returns>returns a string of the ID set for the gameObject. returns Null if the gameObject is missing</returns>
        internal string RegisterExistingObject(GameObject gameObject, string id = null)
        {
            // A null object, or a destroyed one that Unity's equality operator treats as null, is
            // not registered, and the caller gets null instead of an ID.
            if (gameObject == null)
            {
                return null;
            }

            // Padding is required before the index write below: right after JSON loading the
            // object list can be shorter than the ID list, and assigning at an ID's index would
            // then be out of range.
            PadRuntimeCollections();

            // If the provided ID is empty or null
            if (string.IsNullOrEmpty(id))
            {
                // The new ID is made unique against the cache's set of known IDs, and the object's
                // name is given to the generator as well.
                id = RegistryIdGenerator.GenerateUniqueIdFromSet(RegistryIdType.GameObject, _cache.KnownIds, gameObject.name);
                ExistingGameObjectIds.Add(id);
                existingGameObjects.Add(gameObject);
                _cache.RegisterExisting(id, gameObject);
                return id;
            }

            // If the ID is already known, the new object replaces the old one in place, so the ID
            // keeps its index and no duplicate entry is added. The cache drops the previous object
            // before the new pair is recorded.
            var insertIndex = ExistingGameObjectIds.FindIndex(x => x == id);
            if (insertIndex >= 0)
            {
                var previous = existingGameObjects[insertIndex];
                existingGameObjects[insertIndex] = gameObject;
                _cache.ForgetExisting(previous);
                _cache.RegisterExisting(id, gameObject);
                return id;
            }

            // A caller-supplied ID that is not yet listed is added at the end of both lists, and
            // its uniqueness against other IDs is not checked.
            ExistingGameObjectIds.Add(id);
            existingGameObjects.Add(gameObject);
            _cache.RegisterExisting(id, gameObject);
            return id;
        }

        /// <summary>
        /// Same replace-or-append rule as RegisterExistingObject, but applied to the created lists,
        /// and the caller must always supply the ID because none is generated here. A null object
        /// returns null and changes nothing.
        /// </summary>
        internal string RegisterCreatedObject(GameObject gameObject, string id)
        {
            if (gameObject == null)
            {
                return null;
            }

            PadRuntimeCollections();

            var index = CreatedGameObjectIds.FindIndex(x => x == id);
            if (index >= 0)
            {
                var previous = createdGameObjects[index];
                createdGameObjects[index] = gameObject;
                _cache.ForgetCreated(previous);
                _cache.RegisterCreated(id, gameObject);
                return id;
            }

            CreatedGameObjectIds.Add(id);
            createdGameObjects.Add(gameObject);
            _cache.RegisterCreated(id, gameObject);
            return id;
        }

        /// <summary>
        /// Convenience overload that gives no per-path ID map to the prefab entry.
        /// </summary>
        internal string RegisterExistingPrefab(string newPath, Transform prefabParent, string id = null)
        {
            return RegisterExistingPrefabWithIds(newPath, prefabParent, id, null);
        }

        /// <summary>
        /// Returns string.Empty for an empty path. Otherwise it returns the ID that the
        /// PrefabObjectData constructor hands back through its out parameter. An empty id is turned
        /// into null before the call. The entry is always added, with no check for an existing
        /// entry that has the same path or ID.
        /// </summary>
        internal string RegisterExistingPrefabWithIds(string newPath, Transform prefabParent, string id, IDictionary<string, string> idsByPath)
        {
            if (string.IsNullOrEmpty(newPath)) return string.Empty;

            PrefabObjectData prefab;
            string objectId;

            if (string.IsNullOrEmpty(id))
            {
                prefab = new PrefabObjectData(newPath, prefabParent, allKnownGameObjRegistryIDs, null, idsByPath, out objectId);
            }
            else
            {
                prefab = new PrefabObjectData(newPath, prefabParent, allKnownGameObjRegistryIDs, id, idsByPath, out objectId);
            }
            

            PrefabDatas.Add(prefab);
            _cache.IndexPrefabObjectIds(prefab);

            return objectId;
        }

        /// <summary>
        /// Unlike the existing-prefab path, this needs a path, a parent transform and an ID; if any
        /// is missing it returns string.Empty and leaves runtimeId empty. On success it returns the
        /// ID that was passed in, and the constructor's own out value goes to runtimeId.
        /// </summary>
        internal string RegisterCreatedPrefab(string newPath, Transform prefabParent, string id, IDictionary<string, string> idsByPath, out string runtimeId)
        {
            runtimeId = string.Empty;
            if (string.IsNullOrEmpty(newPath) || prefabParent == null || string.IsNullOrEmpty(id))
            {
                return string.Empty;
            }

            var prefab = new PrefabObjectData(newPath, prefabParent, allKnownGameObjRegistryIDs, id, idsByPath, out runtimeId);
            CreatedPrefabDatas.Add(prefab);
            _cache.IndexPrefabObjectIds(prefab);
            return id;
        }

        /// <summary>
        /// Removes the binding for id when present and returns whether it removed one.
        /// </summary>
        internal bool RemoveExistingObject(string id)
        {
            return DelGenericObject(id, existingGameObjects, ExistingGameObjectIds);
        }

        /// <summary>
        /// Same index-aligned removal as RemoveExistingObject, applied to the created lists.
        /// </summary>
        internal bool RemoveCreatedObject(string id)
        {
            return DelGenericObject(id, createdGameObjects, CreatedGameObjectIds);
        }

        /// <summary>
        /// Despite the parameter name, the argument is compared with each entry's RelativeFilePath.
        /// Only the first matching entry is removed, and Unload is not called on it, unlike in
        /// RemovePrefabDataById.
        /// </summary>
        internal bool RemoveCreatedPrefabByPath(string createdPrefabId)
        {
            var prefab = CreatedPrefabDatas.Find(x => x.RelativeFilePath == createdPrefabId);
            if (prefab == null) return false;

            CreatedPrefabDatas.Remove(prefab);
            EnsureRuntimeCollections();
            return true;
        }

        internal bool RemovePrefabsById(string id)
        {
            if (string.IsNullOrEmpty(id)) return false;

            // The non-short-circuit | runs both removals even when the first one succeeds, so an
            // ID found in both prefab lists is removed from each.
            var removed = RemovePrefabDataById(CreatedPrefabDatas, id) | RemovePrefabDataById(PrefabDatas, id);

            if (removed)
            {
                EnsureRuntimeCollections();
            }

            return removed;
        }

        /// <summary>
        /// Records, for one ID, which of the four collections hold it, plus the matching objects
        /// and prefab paths. For an empty ID the snapshot carries only TargetId, with every flag
        /// left false.
        /// </summary>
        internal BindingSnapshot CaptureBinding(string id)
        {
            var snapshot = new BindingSnapshot
            {
                TargetId = id
            };

            if (string.IsNullOrEmpty(id))
            {
                return snapshot;
            }

            var existingSceneIndex = ExistingGameObjectIds.FindIndex(x => x == id);
            if (existingSceneIndex >= 0)
            {
                snapshot.HadExistingSceneBinding = true;
                // The ID can be present while its object slot is missing if the lists were not
                // padded; the flag is still set, and the object stays null.
                if (existingSceneIndex < existingGameObjects.Count)
                {
                    snapshot.ExistingSceneObject = existingGameObjects[existingSceneIndex];
                }
            }

            var createdSceneIndex = CreatedGameObjectIds.FindIndex(x => x == id);
            if (createdSceneIndex >= 0)
            {
                snapshot.HadCreatedSceneBinding = true;
                if (createdSceneIndex < createdGameObjects.Count)
                {
                    snapshot.CreatedSceneObject = createdGameObjects[createdSceneIndex];
                }
            }

            PrefabObjectData existingPrefab = null;
            if (TryGetPrefabDataById(PrefabDatas, id, out existingPrefab))
            {
                snapshot.HadExistingPrefabBinding = true;
                snapshot.ExistingPrefabPath = existingPrefab.RelativeFilePath;
            }

            PrefabObjectData createdPrefab = null;
            if (TryGetPrefabDataById(CreatedPrefabDatas, id, out createdPrefab))
            {
                snapshot.HadCreatedPrefabBinding = true;
                snapshot.CreatedPrefabPath = createdPrefab.RelativeFilePath;
            }

            // When the ID is bound to both, the created scene object is used as the root. Child
            // IDs are then read only from the cache through GetExistingIdForObject, so children
            // known only through prefab data are left out of the map.
            var rootObject = snapshot.CreatedSceneObject != null ? snapshot.CreatedSceneObject : snapshot.ExistingSceneObject;
            if (rootObject != null)
            {
                var idsByPath = TransformPaths.MapObjectIdsByPath(rootObject.transform, GetExistingIdForObject);
                snapshot.IdsByPath = SerializableDictionary<string, string>.FromDictionary(idsByPath);
                // Marks which child IDs came from the created list, so that restoring can put each
                // one back into the list it came from.
                snapshot.CreatedSceneObjectIds = snapshot.IdsByPath.Values
                    .Where(value => CreatedGameObjectIds.Contains(value))
                    .Distinct(StringComparer.Ordinal)
                    .ToList();
            }
            else if (createdPrefab != null || existingPrefab != null)
            {
                // With no live scene object, the child map is built from the stored prefab data
                // instead, with created prefab data taking priority; CreatedSceneObjectIds stays
                // unset in this case.
                var prefabData = createdPrefab ?? existingPrefab;
                var idsByPath = TransformPaths.BuildObjectIdLookup(prefabData);
                snapshot.IdsByPath = SerializableDictionary<string, string>.FromDictionary(idsByPath);
            }

            return snapshot;
        }

        /// <summary>
        /// Removes the ID from all four collections. The cache is re-synced only when at least one
        /// of them changed.
        /// </summary>
        internal void RemoveBindingsById(string id)
        {
            bool changed = false;

            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            changed |= RemoveGenericById(ExistingGameObjectIds, existingGameObjects, id);
            changed |= RemoveGenericById(CreatedGameObjectIds, createdGameObjects, id);
            changed |= RemovePrefabDataById(PrefabDatas, id);
            changed |= RemovePrefabDataById(CreatedPrefabDatas, id);

            if (changed)
            {
                EnsureRuntimeCollections();
            }
        }

        /// <summary>
        /// Clears every current binding of the target ID, then restores exactly one of them, chosen
        /// in this order: created scene object, existing scene object, created prefab, existing
        /// prefab. The fileUtils argument is only checked for null and is not used otherwise.
        /// </summary>
        internal void RestoreBinding(BindingSnapshot snapshot, AssetPathManager fileUtils)
        {
            if (snapshot == null || string.IsNullOrEmpty(snapshot.TargetId) || fileUtils == null)
            {
                return;
            }

            RemoveBindingsById(snapshot.TargetId);

            if (snapshot.HadCreatedSceneBinding && snapshot.CreatedSceneObject != null)
            {
                RegisterCreatedObject(snapshot.CreatedSceneObject, snapshot.TargetId);
                // After the root is registered, its children get their saved IDs again, using the
                // snapshot's record of which IDs belonged to the created list.
                ApplyPersistedIdsFromSnapshot(snapshot.CreatedSceneObject.transform, snapshot);
                return;
            }

            if (snapshot.HadExistingSceneBinding && snapshot.ExistingSceneObject != null)
            {
                RegisterExistingObject(snapshot.ExistingSceneObject, snapshot.TargetId);
                ApplyPersistedIdsFromSnapshot(snapshot.ExistingSceneObject.transform, snapshot);
                return;
            }

            if (snapshot.HadCreatedPrefabBinding && !string.IsNullOrEmpty(snapshot.CreatedPrefabPath))
            {
                // The prefab is reloaded from its stored path. If loading fails, nothing is
                // registered and the ID stays unbound.
                var prefabRoot = PrefabHelpers.LoadPrefabAtPath(snapshot.CreatedPrefabPath, Direction.Forward);
                if (prefabRoot != null)
                {
                    RegisterCreatedPrefab(snapshot.CreatedPrefabPath, prefabRoot.transform, snapshot.TargetId, snapshot.IdsByPath, out _);
                }
                return;
            }

            if (snapshot.HadExistingPrefabBinding && !string.IsNullOrEmpty(snapshot.ExistingPrefabPath))
            {
                var prefabRoot = PrefabHelpers.LoadPrefabAtPath(snapshot.ExistingPrefabPath, Direction.Forward);
                if (prefabRoot != null)
                {
                    RegisterExistingPrefabWithIds(snapshot.ExistingPrefabPath, prefabRoot.transform, snapshot.TargetId, snapshot.IdsByPath);
                }
            }
        }
        
        private void ApplyPersistedIdsFromSnapshot(Transform rootTransform, BindingSnapshot snapshot)
        {
            if (snapshot == null)
            {
                return;
            }

            // Passes false, so only the IDs listed in CreatedSceneObjectIds go back into the
            // created list and all other IDs become existing bindings.
            ApplyIdsToHierarchy(rootTransform, snapshot.IdsByPath, snapshot.CreatedSceneObjectIds, false);
        }

        /// <summary>
        /// Looks in the existing prefab entries first, then in the created ones. It returns true
        /// only when the built path-to-ID map has at least one entry.
        /// </summary>
        internal bool TryGetPrefabIds(string id, out Dictionary<string, string> idsByPath)
        {
            idsByPath = null;

            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            PrefabObjectData prefabData;
            if (!TryGetPrefabDataById(PrefabDatas, id, out prefabData) && !TryGetPrefabDataById(CreatedPrefabDatas, id, out prefabData))
            {
                return false;
            }

            idsByPath = TransformPaths.BuildObjectIdLookup(prefabData);
            return idsByPath != null && idsByPath.Count > 0;
        }

        internal void ApplyIdsToHierarchy(Transform rootTransform, IDictionary<string, string> idsByPath, IEnumerable<string> createdObjectIds, bool useExistingIdsForCreatedObjects)
        {
            // A map with zero or one entry is skipped completely, so nothing is registered when
            // the map holds at most a single entry.
            if (rootTransform == null || idsByPath == null || idsByPath.Count <= 1)
            {
                return;
            }

            // Ordinal comparison, so IDs that differ only in case are treated as different IDs.
            var createdIdSet = new HashSet<string>(createdObjectIds ?? System.Linq.Enumerable.Empty<string>(), StringComparer.Ordinal);

            foreach (var childEntry in TransformPaths.EnumerateIndexedDescendants(rootTransform))
            {
                var childTransform = childEntry.Item1;
                var childPath = childEntry.Item2;

                if (childTransform == null || childPath.Count == 0)
                {
                    continue;
                }

                // Each descendant's index path is joined into the same key format used by the
                // saved map. Descendants with no saved ID are left unregistered.
                var relativePath = TransformPaths.JoinIndexPath(childPath);
                string savedId;
                if (!idsByPath.TryGetValue(relativePath, out savedId) || string.IsNullOrEmpty(savedId))
                {
                    continue;
                }

                // The saved ID is first removed from every collection, so after this step it is
                // bound only to this child, even if it was previously bound elsewhere.
                RemoveBindingsById(savedId);

                // Passing true puts every matched child into the created list; otherwise only the
                // IDs found in createdObjectIds do, and the rest become existing bindings.
                if (useExistingIdsForCreatedObjects || createdIdSet.Contains(savedId))
                {
                    RegisterCreatedObject(childTransform.gameObject, savedId);
                }
                else
                {
                    RegisterExistingObject(childTransform.gameObject, savedId);
                }
            }
        }

        /// <summary>
        /// Removes every entry whose first ObjectIDs value equals the ID, not just the first match.
        /// The loop runs backwards so that RemoveAt does not shift entries that have not been
        /// visited yet. Each removed entry is unloaded before it is dropped.
        /// </summary>
        private static bool RemovePrefabDataById(List<PrefabObjectData> prefabDatas, string id)
        {
            if (prefabDatas == null || string.IsNullOrEmpty(id))
            {
                return false;
            }

            var changed = false;
            for (int i = prefabDatas.Count - 1; i >= 0; i--)
            {
                var prefab = prefabDatas[i];
                if (prefab?.ObjectIDs != null && prefab.ObjectIDs.Count > 0 && string.Equals(prefab.ObjectIDs[0], id, StringComparison.Ordinal))
                {
                    prefab.Unload();
                    prefabDatas.RemoveAt(i);
                    changed = true;
                }
            }

            return changed;
        }
        
        /// <summary>
        /// Removes one pair by index without padding first. The object slot is removed only if it
        /// exists, so an unpadded object list stays in step with its IDs. Syncing the cache is left
        /// to the caller.
        /// </summary>
        private static bool RemoveGenericById(List<string> ids, List<GameObject> list, string id)
        {
            if (ids == null || list == null || string.IsNullOrEmpty(id))
            {
                return false;
            }

            var index = ids.FindIndex(x => x == id);
            if (index < 0)
            {
                return false;
            }

            ids.RemoveAt(index);
            if (index < list.Count)
            {
                list.RemoveAt(index);
            }

            return true;
        }

        /// <summary>
        /// Returns the first entry whose first ObjectIDs value matches the ID exactly (ordinal
        /// comparison). Entries with an empty ObjectIDs list never match.
        /// </summary>
        private static bool TryGetPrefabDataById(List<PrefabObjectData> prefabDatas, string id, out PrefabObjectData prefabData)
        {
            prefabData = null;

            if (prefabDatas == null || string.IsNullOrEmpty(id))
            {
                return false;
            }

            for (int i = 0; i < prefabDatas.Count; i++)
            {
                var prefab = prefabDatas[i];
                if (prefab.ObjectIDs.Count > 0 && string.Equals(prefab.ObjectIDs[0], id, StringComparison.Ordinal))
                {
                    prefabData = prefab;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the ID for a specific GameObject within the Registry
        /// </summary>
        internal string GetIdForObject(GameObject gameObject)
        {
            // Returns string.Empty rather than null when there is no object or no ID is found.
            if (gameObject == null) return string.Empty;

            var instanceId = gameObject.GetInstanceID();

            // Lookup order: created cache, existing cache, then prefab roots (created before
            // existing), then prefab paths (created before existing). The first match wins, so an
            // object bound in both scene lists reports its created ID.
            if (_cache.CreatedIdByInstanceId.TryGetValue(instanceId, out var cachedCreatedId))
            {
                return cachedCreatedId;
            }

            if (_cache.ExistingIdByInstanceId.TryGetValue(instanceId, out var cachedExistingId))
            {
                return cachedExistingId;
            }

            if (PrefabHelpers.TryGetPrefabIdForRoot(gameObject, CreatedPrefabDatas, out string id))
            {
                return id;
            }

            if (PrefabHelpers.TryGetPrefabIdForRoot(gameObject, PrefabDatas, out id))
            {
                return id;
            }

            if (PrefabHelpers.TryGetPrefabIdByPath(gameObject, CreatedPrefabDatas, out id))
            {
                return id;
            }
            
            if (PrefabHelpers.TryGetPrefabIdByPath(gameObject, PrefabDatas, out id))
            {
                return id;
            }
            //No id obtainable, just return an empty/null/nothing
            return string.Empty;
        }

        /// <summary>
        /// Checks only the two caches and never falls back to prefab data, which is why
        /// CaptureBinding's child map leaves out prefab-only objects.
        /// </summary>
        internal string GetExistingIdForObject(GameObject gameObject)
        {
            if (gameObject == null) return string.Empty;

            var instanceId = gameObject.GetInstanceID();

            if (_cache.CreatedIdByInstanceId.TryGetValue(instanceId, out var cachedCreatedId))
            {
                return cachedCreatedId;
            }

            if (_cache.ExistingIdByInstanceId.TryGetValue(instanceId, out var cachedExistingId))
            {
                return cachedExistingId;
            }

            return string.Empty;
        }

        /// <summary>
        /// Searches the lists directly instead of the cache, created first, and returns
        /// string.Empty when neither list contains the object.
        /// </summary>
        internal string FindObjectId(GameObject gameObject)
        {
            if (gameObject == null) return string.Empty;

            var createdId = RegistryIdGenerator.FindValueByObject(CreatedGameObjectIds, createdGameObjects, gameObject);

            if (!string.IsNullOrEmpty(createdId)) return createdId;

            createdId = RegistryIdGenerator.FindValueByObject(ExistingGameObjectIds, existingGameObjects, gameObject);

            return string.IsNullOrEmpty(createdId) ? string.Empty : createdId;
        }

        /// <summary>
        /// A cache entry whose object has been destroyed compares equal to null in Unity and is not
        /// counted, but the prefab lists can still report the ID as present.
        /// </summary>
        internal bool HasObjectWithId(string id)
        {
            if (_cache.CreatedById.TryGetValue(id, out var createdGameObject) && createdGameObject != null)
            {
                return true;
            }

            if (_cache.ExistingById.TryGetValue(id, out var existingGameObject) && existingGameObject != null)
            {
                return true;
            }

            return PrefabHelpers.HasPrefabId(id, CreatedPrefabDatas) || PrefabHelpers.HasPrefabId(id, PrefabDatas);
        }

        /// <summary>
        /// Falls back to prefab data only after both caches miss; loadPath is passed on to the
        /// prefab lookup and is ignored for scene objects.
        /// </summary>
        internal GameObject FindObjectById(string id, Direction loadPath = Direction.Neutral)
        {
            if (string.IsNullOrEmpty(id)) return null;

            if (_cache.CreatedById.TryGetValue(id, out var createdGameObject) && createdGameObject != null)
            {
                return createdGameObject;
            }

            if (_cache.ExistingById.TryGetValue(id, out var existingGameObject) && existingGameObject != null)
            {
                return existingGameObject;
            }

            return GetMappedPrefabGameObject(id, loadPath);
        }

        /// <summary>
        /// Like FindObjectById, but without the prefab fallback: only live cached scene objects are
        /// returned.
        /// </summary>
        internal GameObject FindRegisteredObject(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;

            if (_cache.CreatedById.TryGetValue(id, out var createdGameObject) && createdGameObject != null)
            {
                return createdGameObject;
            }

            if (_cache.ExistingById.TryGetValue(id, out var existingGameObject) && existingGameObject != null)
            {
                return existingGameObject;
            }

            return null;
        }

        internal GameObject FindCreatedObject(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;

            if (_cache.CreatedById.TryGetValue(id, out var createdGameObject) && createdGameObject != null)
            {
                return createdGameObject;
            }

            return null;
        }

        /// <summary>
        /// Searches only the created prefab entries, always with Direction.Forward whatever
        /// direction other lookups use.
        /// </summary>
        internal GameObject FindCreatedPrefab(string createdPrefabId)
        {
            if (string.IsNullOrEmpty(createdPrefabId))
            {
                return null;
            }

            if (CreatedPrefabDatas == null)
            {
                return null;
            }

            return GameObjectLocator.GetPrefab(CreatedPrefabDatas, createdPrefabId, Direction.Forward);
        }

        /// <summary>
        /// Unlike FindObjectById, this resolves scene objects by searching the ID and object lists
        /// rather than the cache, created first, before trying prefab data.
        /// </summary>
        internal GameObject FindObjectByIdOrPrefab(string objId, Direction loadPath = Direction.Neutral)
        {
            var create = 
                GameObjectLocator.GetGameObject(CreatedGameObjectIds, createdGameObjects, objId, false);

            if (create != null) return create;

            create = GameObjectLocator.GetGameObject(ExistingGameObjectIds, existingGameObjects, objId, true);

            if (create != null) return create;

            return GetMappedPrefabGameObject(objId, loadPath);
        }

        /// <summary>
        /// The array's length is the existing ID count. Each slot is resolved through
        /// FindObjectById, so a slot can hold a created object or a prefab object that shares the
        /// ID, or null when nothing resolves.
        /// </summary>
        internal GameObject[] GetExistingObjects()
        {

            GameObject[] ret = new GameObject[ExistingGameObjectIds.Count];

            for (int i = 0; i < ExistingGameObjectIds.Count; i++)
            {
                ret[i] = FindObjectById(ExistingGameObjectIds[i]);
            }

            return ret;
        }
        
        /// <summary>
        /// Normalizes the stored relative paths of both prefab lists against the root path held in
        /// _fileUtils.
        /// </summary>
        internal void ResolvePrefabs()
        {
            PrefabHelpers.NormalizeRelativePaths(PrefabDatas, _fileUtils);
            PrefabHelpers.NormalizeRelativePaths(CreatedPrefabDatas, _fileUtils);
        }

        /// <summary>
        /// Calls UnloadAll on both prefab lists but keeps the entries, so their IDs remain
        /// registered.
        /// </summary>
        internal void ReleasePrefabs()
        {
            PrefabHelpers.UnloadAll(PrefabDatas);
            PrefabHelpers.UnloadAll(CreatedPrefabDatas);
        }
        
        internal void ClearExistingObjects()
        {
            ExistingGameObjectIds.Clear();
            existingGameObjects.Clear();
            EnsureRuntimeCollections();
        }

        /// <summary>
        /// Clears only the existing prefab entries; created prefab entries and all scene bindings
        /// are kept.
        /// </summary>
        internal void ClearPrefabs()
        {
            PrefabDatas.Clear();
            EnsureRuntimeCollections();
        }

        /// <summary>
        /// Clears out everything currently within the GameObject Registry
        /// </summary>
        internal void ClearAll()
        {
            ExistingGameObjectIds.Clear();
            existingGameObjects.Clear();
            CreatedGameObjectIds.Clear();
            createdGameObjects.Clear();
            PrefabDatas.Clear();
            CreatedPrefabDatas.Clear();
            EnsureRuntimeCollections();
        }
        
        /// <summary>
        /// Clears every runtime-created binding, both scene objects and prefab entries, and leaves
        /// the existing bindings as they are.
        /// </summary>
        internal void ClearCreatedObjects()
        {
            CreatedGameObjectIds.Clear();
            createdGameObjects.Clear();
            CreatedPrefabDatas.Clear();
            EnsureRuntimeCollections();
        }
        
        private bool DelGenericObject(string id, List<GameObject> list, List<string> ids)
        {
            if (string.IsNullOrEmpty(id) || list == null || ids == null)
            {
                return false;
            }

            // Padding keeps the object list at least as long as the ID list, so the paired
            // RemoveAt below stays in range for any index found among the IDs.
            PadRuntimeCollections();

            var index = ids.FindIndex(x => x == id);
            if (index < 0)
            {
                return false;
            }

            ids.RemoveAt(index);
            list.RemoveAt(index);
            EnsureRuntimeCollections();
            return true;
        }

        /// <summary>
        /// Created prefab entries are searched before existing ones, so an ID present in both
        /// resolves to the created prefab.
        /// </summary>
        private GameObject GetMappedPrefabGameObject(string id, Direction loadPath)
        {
            var createdPrefabGameObject = GameObjectLocator.GetPrefab(CreatedPrefabDatas, id, loadPath);
            if (createdPrefabGameObject != null)
            {
                return createdPrefabGameObject;
            }

            return GameObjectLocator.GetPrefab(PrefabDatas, id, loadPath);
        }

        /// <summary>
        /// Only ever makes the object lists longer; an object list that is longer than its ID list
        /// is never trimmed.
        /// </summary>
        private void PadRuntimeCollections()
        {
            while (existingGameObjects.Count < ExistingGameObjectIds.Count)
            {
                existingGameObjects.Add(null);
            }

            while (createdGameObjects.Count < CreatedGameObjectIds.Count)
            {
                createdGameObjects.Add(null);
            }
        }

        /// <summary>
        /// Pads the lists, recreates the cache if it is null, and then passes every list to
        /// RestoreRegistry. It must run after any change that can shift list indexes.
        /// </summary>
        private void EnsureRuntimeCollections()
        {
            PadRuntimeCollections();

            if (_cache == null)
            {
                _cache = new GameObjectRegistryCache();
            }

            _cache.RestoreRegistry(
                ExistingGameObjectIds,
                existingGameObjects,
                CreatedGameObjectIds,
                createdGameObjects,
                PrefabDatas,
                CreatedPrefabDatas);
        }
        
        /// <summary>
        /// Detects & Fixes any issues with the registry
        /// </summary>
        internal bool TryGetRegistryId(out string statusMessage)
        {
            // Passes both the registry and its cache to PrefabHelpers.ValidateRegistry and returns
            // that call's result and status message unchanged.
            return PrefabHelpers.ValidateRegistry(this, _cache, out statusMessage);
        }
    }
}
