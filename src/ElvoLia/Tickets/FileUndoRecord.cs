using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Tickets
{
    /// <summary>
    /// Stores undo state for one changed ticket target and any owned prefab/file changes.
    /// </summary>
    [Serializable]
    internal sealed class FileUndoRecord
    {
        /// <summary>
        /// Ticket target ID this record belongs to.
        /// </summary>
        [JsonProperty("TargetId")]
        [SerializeField]
        internal string TargetId;

        /// <summary>
        /// Binding snapshot captured before this ticket changed the target.
        /// </summary>
        [JsonProperty("BeforeBinding")]
        [SerializeField]
        internal BindingSnapshot BeforeBinding;

        /// <summary>
        /// Prefab assets created or updated by this ticket target that should be deleted on revert.
        /// </summary>
        [JsonProperty("CreatedAssetPathsToDeleteOnRevert")]
        [SerializeField]
        internal List<string> CreatedAssetPathsToDeleteOnRevert;

        /// <summary>
        /// Prefab asset path whose original content was backed up before modification.
        /// </summary>
        [JsonProperty("PrefabContentOriginalPath")]
        [SerializeField]
        internal string PrefabContentOriginalPath;

        /// <summary>
        /// Staging file path containing the original prefab content.
        /// </summary>
        [JsonProperty("PrefabContentBackupPath")]
        [SerializeField]
        internal string PrefabContentBackupPath;

        /// <summary>
        /// Creates an empty record for serializer use.
        /// </summary>
        internal FileUndoRecord()
        {
            // Backup paths stay null so that an empty record reads as having no prefab backup;
            // every check tests them with IsNullOrEmpty.
            this.TargetId = string.Empty;
            this.BeforeBinding = new BindingSnapshot();
            this.CreatedAssetPathsToDeleteOnRevert = new List<string>();
        }

        /// <summary>
        /// Creates a copy of the supplied file undo record.
        /// </summary>
        /// <param name="toCopy">Record to copy.</param>
        internal FileUndoRecord(FileUndoRecord toCopy)
        {
            // A null source gives the same state as the parameterless constructor, so a copy never
            // carries a null list or snapshot.
            if (toCopy == null)
            {
                this.TargetId = string.Empty;
                this.BeforeBinding = new BindingSnapshot();
                this.CreatedAssetPathsToDeleteOnRevert = new List<string>();
                return;
            }

            this.TargetId = toCopy.TargetId;
            // The snapshot and the list are copied rather than shared, so changing the copy leaves
            // the source's revert data untouched.
            this.BeforeBinding = new BindingSnapshot(toCopy.BeforeBinding);
            this.CreatedAssetPathsToDeleteOnRevert = new List<string>(toCopy.CreatedAssetPathsToDeleteOnRevert);
            this.PrefabContentOriginalPath = toCopy.PrefabContentOriginalPath;
            this.PrefabContentBackupPath = toCopy.PrefabContentBackupPath;
        }

        /// <summary>
        /// Creates a file undo record from serialized fields.
        /// </summary>
        /// <param name="targetId">Ticket target ID.</param>
        /// <param name="beforeBinding">Binding snapshot captured before this ticket changed the target.</param>
        /// <param name="createdAssetPathsToDeleteOnRevert">Prefab asset paths that should be deleted on revert.</param>
        /// <param name="prefabContentOriginalPath">Prefab asset path whose original content was backed up.</param>
        /// <param name="prefabContentBackupPath">Staging file path containing the original prefab content.</param>
        [JsonConstructor]
        internal FileUndoRecord(
            [JsonProperty("TargetId")] string targetId,
            [JsonProperty("BeforeBinding")] BindingSnapshot beforeBinding,
            [JsonProperty("CreatedAssetPathsToDeleteOnRevert")] List<string> createdAssetPathsToDeleteOnRevert,
            [JsonProperty("PrefabContentOriginalPath")] string prefabContentOriginalPath = null,
            [JsonProperty("PrefabContentBackupPath")] string prefabContentBackupPath = null)
        {
            // TargetId is kept as given even when null; IsValid rejects such a record instead of
            // it being repaired here.
            this.TargetId = targetId;
            // Missing JSON fields for the snapshot or list become empty instances so that later
            // code can read them without null checks.
            this.BeforeBinding = beforeBinding ?? new BindingSnapshot();
            this.CreatedAssetPathsToDeleteOnRevert = createdAssetPathsToDeleteOnRevert ?? new List<string>();
            this.PrefabContentOriginalPath = prefabContentOriginalPath;
            this.PrefabContentBackupPath = prefabContentBackupPath;
        }
    }
}
