/*
 * Bundles five registry sections (game objects, files, directories, blocks and screenshots) into
 * one serializable object and forwards most calls to the matching section. Each section is a named
 * JSON property. The default and JSON constructors give every section a value, and a section
 * missing from the JSON becomes a fresh empty one. Block and screenshot access goes through lazy
 * getters that recreate the section if its field has been set to null. Cross-section helpers
 * search or collect across sections in a fixed order.
 */
using ElvoLia.Assets;
using ElvoLia.Interactors.Commands;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using App.Factories;
using Execution;
using Localization;

namespace ElvoLia.Tickets
{
    [Serializable]
    internal class NimbleRegistry
    {
        [JsonProperty("GameObjectRegistry_NR")]
        [SerializeField]
        internal GameObjectRegistry GameObjectRegistry;

        [JsonProperty("FileRegistry_NR")]
        [SerializeField]
        internal FileRegistry FileRegistry;

        [JsonProperty("DirectoryRegistry_NR")]
        [SerializeField]
        internal DirectoryRegistry DirectoryRegistry;

        [JsonProperty("NimbleBlockRegistry_NR")]
        [SerializeField]
        internal NimbleBlockRegistry NimbleBlockRegistry;

        [JsonProperty("ScreenshotRegistry_NR")]
        [SerializeField]
        internal ScreenshotRegistry ScreenshotRegistry;

        internal NimbleRegistry()
        {
            GameObjectRegistry = new GameObjectRegistry();
            FileRegistry = new FileRegistry();
            DirectoryRegistry = new DirectoryRegistry();
            NimbleBlockRegistry = new NimbleBlockRegistry();
            ScreenshotRegistry = new ScreenshotRegistry();
        }

        /// <summary>
        /// Copies each section through its own copy constructor; the screenshot section falls back
        /// to an empty registry when the original has none.
        /// </summary>
        internal NimbleRegistry(NimbleRegistry original)
        {
            GameObjectRegistry = new GameObjectRegistry(original.GameObjectRegistry);
            FileRegistry = new FileRegistry(original.FileRegistry);
            DirectoryRegistry = new DirectoryRegistry(original.DirectoryRegistry);
            NimbleBlockRegistry = new NimbleBlockRegistry(original.NimbleBlockRegistry);
            ScreenshotRegistry =
                original == null || original.ScreenshotRegistry == null
                    ? new ScreenshotRegistry()
                    : new ScreenshotRegistry(original.ScreenshotRegistry);
        }

        /// <summary>
        /// Block and screenshot data are optional parameters. Any absent or null section is
        /// replaced by an empty registry.
        /// </summary>
        [JsonConstructor]
        internal NimbleRegistry([JsonProperty("GameObjectRegistry_NR")] GameObjectRegistry gameObjectRegistry, [JsonProperty("FileRegistry_NR")] FileRegistry fileRegistry, [JsonProperty("DirectoryRegistry_NR")] DirectoryRegistry directoryRegistry, [JsonProperty("NimbleBlockRegistry_NR")] NimbleBlockRegistry nimbleBlockRegistry = null, [JsonProperty("ScreenshotRegistry_NR")] ScreenshotRegistry screenshotRegistry = null)
        {
            GameObjectRegistry = gameObjectRegistry ?? new GameObjectRegistry();
            FileRegistry = fileRegistry ?? new FileRegistry();
            DirectoryRegistry = directoryRegistry ?? new DirectoryRegistry();
            NimbleBlockRegistry = nimbleBlockRegistry ?? new NimbleBlockRegistry();
            ScreenshotRegistry = screenshotRegistry ?? new ScreenshotRegistry();
        }

        /// <summary>
        /// Clears only created objects in the GameObject section; files, directories and the other
        /// sections are untouched.
        /// </summary>
        internal void RefreshGameObjects()
        {
            GameObjectRegistry.ClearCreatedObjects();
        }

        /// <summary>
        /// Clears existing objects, prefabs, files and directories, and keeps blocks and
        /// screenshots.
        /// </summary>
        internal void ClearAll()
        {
            GameObjectRegistry.ClearExistingObjects();
            GameObjectRegistry.ClearPrefabs();
            FileRegistry.Clear();
            DirectoryRegistry.Clear();
        }

        /// <summary>
        /// Unlike ClearAll, this delegates to GameObjectRegistry.ClearAll and also clears
        /// screenshots. The block section is left as it is.
        /// </summary>
        internal void ResetAll()
        {
            GameObjectRegistry.ClearAll();
            FileRegistry.Clear();
            DirectoryRegistry.Clear();
            GetOrCreateScreenshotRegistry().Clear();
        }

        /// <summary>
        /// Tries game objects, then file IDs, then directory IDs, and returns the first hit, so a
        /// value known to several sections resolves to the GameObject. The file and directory
        /// lookups match by ID, and callers must type-check the returned object.
        /// </summary>
        internal object FindAny(string idOrPath)
        {
            GameObject goEntry = GameObjectRegistry.FindObjectById(idOrPath, Direction.Neutral);
            if (goEntry != null)
            {
                return goEntry;
            }

            NimbleRegistryEntry fileEntry = FileRegistry.GetById(idOrPath);
            if (fileEntry != null)
            {
                return fileEntry;
            }

            NimbleRegistryEntry dirEntry = DirectoryRegistry.FindById(idOrPath);
            if (dirEntry != null)
            {
                return dirEntry;
            }

            return null;
        }

        internal GameObject FindGameObject(string idOrPath, Direction mode = Direction.Neutral)
        {
            return GameObjectRegistry.FindObjectById(idOrPath, mode);
        }

        internal GameObject GetGameObject(string instanceId)
        {
            return GameObjectRegistry.FindRegisteredObject(instanceId);
        }

        internal GameObject FindInactiveGameObject(string gameObjId)
        {
            return GameObjectRegistry.FindCreatedObject(gameObjId);
        }

        internal GameObject GetGameObjectByPath(string name)
        {
            return GameObjectRegistry.FindCreatedPrefab(name);
        }

        internal string GetGameObjectId(GameObject gameObject)
        {
            return GameObjectRegistry.GetIdForObject(gameObject);
        }

        internal string GetGameObjectKey(GameObject gameObject)
        {
            return GameObjectRegistry.GetExistingIdForObject(gameObject);
        }

        internal GameObject LookUpGameObject(string idOrPath, Direction mode = Direction.Neutral)
        {
            return GameObjectRegistry.FindObjectById(idOrPath, mode);
        }

        internal void RemoveGameObject(string instance)
        {
            GameObjectRegistry.RemoveCreatedObject(instance);
        }

        internal bool ContainsGameObject(string instanceId)
        {
            return GameObjectRegistry.HasObjectWithId(instanceId);
        }

        internal string RegisterGameObject(string name, Transform parent, string instanceId, out string parentInstance)
        {
            return GameObjectRegistry.RegisterCreatedPrefab(name, parent, instanceId, null, out parentInstance);
        }

        internal string RegisterGameObjectWithMap(string name, Transform parent, string instanceId, Dictionary<string, string> finalIds, out string parentInstance)
        {
            return GameObjectRegistry.RegisterCreatedPrefab(name, parent, instanceId, finalIds, out parentInstance);
        }

        internal void ClearGameObjects()
        {
            GameObjectRegistry.ResolvePrefabs();
        }

        internal void ReloadGameObjects()
        {
            GameObjectRegistry.ReleasePrefabs();
        }

        /// <summary>
        /// Returns the generated ID, or an empty string when the path is empty.
        /// </summary>
        internal string RegisterFile(string path, string fileType = null)
        {
            return FileRegistry.AddFile(path, fileType);
        }

        /// <summary>
        /// Returns the caller's fileId whether or not an entry was added; AddFileWithId adds
        /// nothing when the path or ID is empty.
        /// </summary>
        internal string RegisterFileWithId(string path, string fileType, string fileId)
        {
            FileRegistry.AddFileWithId(path, fileType, fileId);
            return fileId;
        }

        internal NimbleRegistryEntry UpsertFileEntry(string path, string fileType, string assetType = null)
        {
            return FileRegistry.UpsertFile(path, fileType, assetType);
        }

        internal NimbleRegistryEntry GetFileById(string fileId)
        {
            return FileRegistry.GetById(fileId);
        }

        internal string GetDirectoryId(string path)
        {
            return DirectoryRegistry.AddDirectory(path);
        }

        internal NimbleRegistryEntry RegisterDirectory(string path, string id)
        {
            return DirectoryRegistry.AddDirectoryWithId(path, id);
        }

        internal NimbleRegistryEntry FindDirectory(string id)
        {
            return DirectoryRegistry.FindById(id);
        }

        /// <summary>
        /// Concatenates directory, file and GameObject IDs in that order and keeps duplicates.
        /// Block and screenshot IDs are not included.
        /// </summary>
        internal List<string> GetAllKnownIds()
        {
            List<string> ids = new List<string>();
            ids.AddRange(DirectoryRegistry.allKnownDirectoryIds);
            ids.AddRange(FileRegistry.allKnownFileIds);
            ids.AddRange(GameObjectRegistry.allKnownGameObjRegistryIDs);
            return ids;
        }

        internal void AddBlock(NimbleBlock nimbleBlock)
        {
            GetOrCreateNimbleBlockRegistry().AddBlock(nimbleBlock);
        }

        internal bool TryGetBlock(string id, out NimbleBlock nimbleBlock)
        {
            return GetOrCreateNimbleBlockRegistry().TryGetBlock(id, out nimbleBlock);
        }

        private NimbleBlockRegistry GetOrCreateNimbleBlockRegistry()
        {
            if (NimbleBlockRegistry == null)
            {
                NimbleBlockRegistry = new NimbleBlockRegistry();
            }

            return NimbleBlockRegistry;
        }

        /// <summary>
        /// Gathers the non-blank screenshot IDs into an ordinal set rebuilt on each call. It then
        /// asks the generator for an ID against that set with the string table's seed, saves the
        /// frame under it and returns it.
        /// </summary>
        internal string SaveScreenshot(ScreenshotCameraFrame frame)
        {
            ScreenshotRegistry registry = GetOrCreateScreenshotRegistry();
            HashSet<string> knownIds = new HashSet<string>(StringComparer.Ordinal);
            if (registry.Entries != null)
            {
                for (int i = 0; i < registry.Entries.Count; i++)
                {
                    ScreenshotRegistryEntry entry = registry.Entries[i];
                    if (entry == null || string.IsNullOrWhiteSpace(entry.Id))
                    {
                        continue;
                    }

                    knownIds.Add(entry.Id);
                }
            }

            string screenshotId =
                RegistryIdGenerator.GenerateUniqueIdFromSet(RegistryIdType.Screenshot, knownIds, StringTable.ScreenshotIdSeed());
            registry.Save(screenshotId, frame);
            return screenshotId;
        }

        /// <summary>
        /// Saves under the caller's ID without generating or checking one; PutScreenshot does the
        /// same.
        /// </summary>
        internal void StoreScreenshot(string id, ScreenshotCameraFrame frame)
        {
            GetOrCreateScreenshotRegistry().Save(id, frame);
        }

        internal void PutScreenshot(string id, ScreenshotCameraFrame frame)
        {
            GetOrCreateScreenshotRegistry().Save(id, frame);
        }

        /// <summary>
        /// Goes through the lazy getter, so a null section is replaced before TryLoad runs.
        /// </summary>
        internal bool TryGetScreenshot(string id, out ScreenshotCameraFrame frame)
        {
            return GetOrCreateScreenshotRegistry().TryLoad(id, out frame);
        }

        /// <summary>
        /// Replaces a null field, so callers get a non-null section.
        /// </summary>
        private ScreenshotRegistry GetOrCreateScreenshotRegistry()
        {
            if (ScreenshotRegistry == null)
            {
                ScreenshotRegistry = new ScreenshotRegistry();
            }

            return ScreenshotRegistry;
        }
    }
}
