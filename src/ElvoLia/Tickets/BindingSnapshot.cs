using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Tickets
{
    /// <summary>
    /// Every binding one target id had in the GameObjectRegistry at one moment: the scene objects
    /// and prefab paths it was bound to and the ids of the children under its root, so that
    /// RestoreBinding can rebuild them.
    /// </summary>
    [Serializable]
    internal sealed class BindingSnapshot
    {
        [JsonProperty("TargetId")]
        [SerializeField]
        internal string TargetId;

        [JsonProperty("HadExistingSceneBinding")]
        [SerializeField]
        internal bool HadExistingSceneBinding;

        /// <summary>
        /// Scene objects are kept as Unity references only; JSON cannot hold them.
        /// </summary>
        [JsonIgnore]
        [SerializeField]
        internal GameObject ExistingSceneObject;

        [JsonProperty("HadCreatedSceneBinding")]
        [SerializeField]
        internal bool HadCreatedSceneBinding;

        [JsonIgnore]
        [SerializeField]
        internal GameObject CreatedSceneObject;

        [JsonProperty("HadExistingPrefabBinding")]
        [SerializeField]
        internal bool HadExistingPrefabBinding;

        [JsonProperty("ExistingPrefabPath")]
        [SerializeField]
        internal string ExistingPrefabPath;

        [JsonProperty("HadCreatedPrefabBinding")]
        [SerializeField]
        internal bool HadCreatedPrefabBinding;

        [JsonProperty("CreatedPrefabPath")]
        [SerializeField]
        internal string CreatedPrefabPath;

        /// <summary>
        /// Child ids keyed by their index path under the bound root.
        /// </summary>
        [JsonProperty("IdsByPath")]
        [SerializeField]
        internal SerializableDictionary<string, string> IdsByPath;

        /// <summary>
        /// The ids in IdsByPath that were in the created list rather than the existing one.
        /// </summary>
        [JsonProperty("CreatedSceneObjectIds")]
        [SerializeField]
        internal List<string> CreatedSceneObjectIds;

        [JsonConstructor]
        internal BindingSnapshot()
        {
            this.TargetId = string.Empty;
            this.IdsByPath = new SerializableDictionary<string, string>();
            this.CreatedSceneObjectIds = new List<string>();
        }

        /// <summary>
        /// The map and the list are copied, the scene objects are shared. A null source gives an
        /// empty snapshot.
        /// </summary>
        internal BindingSnapshot(BindingSnapshot toCopy) : this()
        {
            if (toCopy == null)
            {
                return;
            }

            this.TargetId = toCopy.TargetId;
            this.HadExistingSceneBinding = toCopy.HadExistingSceneBinding;
            this.ExistingSceneObject = toCopy.ExistingSceneObject;
            this.HadCreatedSceneBinding = toCopy.HadCreatedSceneBinding;
            this.CreatedSceneObject = toCopy.CreatedSceneObject;
            this.HadExistingPrefabBinding = toCopy.HadExistingPrefabBinding;
            this.ExistingPrefabPath = toCopy.ExistingPrefabPath;
            this.HadCreatedPrefabBinding = toCopy.HadCreatedPrefabBinding;
            this.CreatedPrefabPath = toCopy.CreatedPrefabPath;
            this.IdsByPath = toCopy.IdsByPath == null
                ? new SerializableDictionary<string, string>()
                : new SerializableDictionary<string, string>(toCopy.IdsByPath);
            this.CreatedSceneObjectIds = toCopy.CreatedSceneObjectIds == null
                ? new List<string>()
                : new List<string>(toCopy.CreatedSceneObjectIds);
        }
    }
}
