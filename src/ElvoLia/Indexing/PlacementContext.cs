/*
 * Holds the data for placing objects: the current scene as an object group, plus a
 * PlacementAvailableObjects with the scene objects, prefab objects and files on offer. Both
 * classes follow one pattern. The parameterless constructor fills every field with an empty group.
 * The copy and JSON constructors replace each null input with an empty group and wrap each
 * non-null one in a newly constructed group, so no constructor leaves a field null and
 * deserialized objects are never kept as received.
 */
using System;
using Newtonsoft.Json;
using ElvoLia.Interactors.Commands;
using UnityEngine;

namespace ElvoLia.Indexing
{
    [Serializable]
    internal class PlacementContext
    {
        /// <summary>
        /// These JSON keys carry a _PC suffix and differ from the field names. Renaming a field
        /// leaves the JSON format as it is, while editing a key string changes what is read and
        /// written.
        /// </summary>
        [JsonProperty("CurrentScene_PC")]
        [SerializeField] internal ObjectContextGroup CurrentScene;

        [JsonProperty("AvailableObjects_PC")]
        [SerializeField] internal PlacementAvailableObjects AvailableObjects;

        internal PlacementContext()
        {
            CurrentScene = new ObjectContextGroup();
            AvailableObjects = new PlacementAvailableObjects();
        }

        /// <summary>
        /// A null other, or a null member of it, gives empty groups rather than null, matching the
        /// parameterless constructor.
        /// </summary>
        internal PlacementContext(PlacementContext other)
        {
            if (other == null)
            {
                CurrentScene = new ObjectContextGroup();
                AvailableObjects = new PlacementAvailableObjects();
                return;
            }

            CurrentScene = other.CurrentScene == null ? new ObjectContextGroup() : new ObjectContextGroup(other.CurrentScene);
            AvailableObjects = other.AvailableObjects == null ? new PlacementAvailableObjects() : new PlacementAvailableObjects(other.AvailableObjects);
        }

        /// <summary>
        /// Missing or null keys in the payload become empty groups, and present ones go through the
        /// copy constructors instead of being stored directly.
        /// </summary>
        [JsonConstructor]
        internal PlacementContext(
            [JsonProperty("CurrentScene_PC")]
            ObjectContextGroup currentScene,
            [JsonProperty("AvailableObjects_PC")]
            PlacementAvailableObjects availableObjects)
        {
            CurrentScene = currentScene == null ? new ObjectContextGroup() : new ObjectContextGroup(currentScene);
            AvailableObjects = availableObjects == null ? new PlacementAvailableObjects() : new PlacementAvailableObjects(availableObjects);
        }
    }

    [Serializable]
    internal class PlacementAvailableObjects
    {
        /// <summary>
        /// The _PAO suffixes work the same way as the _PC keys: the key strings, not the field
        /// names, decide the JSON format.
        /// </summary>
        [JsonProperty("AvailableSceneObjects_PAO")]
        [SerializeField] internal ObjectContextGroup AvailableSceneObjects;

        [JsonProperty("AvailablePrefabObjects_PAO")]
        [SerializeField] internal ObjectContextGroup AvailablePrefabObjects;

        [JsonProperty("AvailableFiles_PAO")]
        [SerializeField] internal FileContextGroup AvailableFiles;

        internal PlacementAvailableObjects()
        {
            AvailableSceneObjects = new ObjectContextGroup();
            AvailablePrefabObjects = new ObjectContextGroup();
            AvailableFiles = new FileContextGroup();
        }

        /// <summary>
        /// Each member is checked for null on its own, so a partly filled source still yields three
        /// non-null groups.
        /// </summary>
        internal PlacementAvailableObjects(PlacementAvailableObjects other)
        {
            if (other == null)
            {
                AvailableSceneObjects = new ObjectContextGroup();
                AvailablePrefabObjects = new ObjectContextGroup();
                AvailableFiles = new FileContextGroup();
                return;
            }

            AvailableSceneObjects = other.AvailableSceneObjects == null ? new ObjectContextGroup() : new ObjectContextGroup(other.AvailableSceneObjects);
            AvailablePrefabObjects = other.AvailablePrefabObjects == null ? new ObjectContextGroup() : new ObjectContextGroup(other.AvailablePrefabObjects);
            AvailableFiles = other.AvailableFiles == null ? new FileContextGroup() : new FileContextGroup(other.AvailableFiles);
        }

        [JsonConstructor]
        internal PlacementAvailableObjects(
            [JsonProperty("AvailableSceneObjects_PAO")]
            ObjectContextGroup availableSceneObjects,
            [JsonProperty("AvailablePrefabObjects_PAO")]
            ObjectContextGroup availablePrefabObjects,
            [JsonProperty("AvailableFiles_PAO")]
            FileContextGroup availableFiles)
        {
            AvailableSceneObjects = availableSceneObjects == null ? new ObjectContextGroup() : new ObjectContextGroup(availableSceneObjects);
            AvailablePrefabObjects = availablePrefabObjects == null ? new ObjectContextGroup() : new ObjectContextGroup(availablePrefabObjects);
            AvailableFiles = availableFiles == null ? new FileContextGroup() : new FileContextGroup(availableFiles);
        }
    }
}
