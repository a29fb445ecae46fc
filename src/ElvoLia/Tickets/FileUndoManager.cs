using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Newtonsoft.Json;
using App.AssetPaths;
using App.Factories;
using Localization;
using TicketProcessing;

namespace ElvoLia.Tickets
{
    /// <summary>
    /// Records and reverts file mutations owned by a ticket.
    /// </summary>
    [Serializable]
    internal sealed class FileUndoManager
    {
        /// <summary>
        /// Only the list is persisted; the lookup is rebuilt from it after load because it is
        /// marked NonSerialized and JsonIgnore.
        /// </summary>
        [JsonProperty("FileUndoRecords")]
        [SerializeField]
        private List<FileUndoRecord> _records;

        [NonSerialized]
        [JsonIgnore]
        private Dictionary<string, FileUndoRecord> _recordsByTargetId;

        /// <summary>
        /// Creates an empty file undo manager for serializer use.
        /// </summary>
        internal FileUndoManager()
        {
            this._records = new List<FileUndoRecord>();
            this._recordsByTargetId = new Dictionary<string, FileUndoRecord>(StringComparer.Ordinal);
        }

        /// <summary>
        /// Creates a copy of the supplied file undo manager.
        /// </summary>
        /// <param name="toCopy">Manager to copy.</param>
        internal FileUndoManager(FileUndoManager toCopy)
        {
            this._records = new List<FileUndoRecord>();
            this._recordsByTargetId = new Dictionary<string, FileUndoRecord>(StringComparer.Ordinal);
            // A null source, or one whose list is null, yields an empty manager rather than
            // throwing.
            if (toCopy == null || toCopy._records == null)
            {
                return;
            }

            for (int i = 0; i < toCopy._records.Count; i++)
            {
                FileUndoRecord copy = new FileUndoRecord(toCopy._records[i]);
                this._records.Add(copy);
                // The indexer overwrites on a duplicate TargetId, so the last copied record wins
                // here, whereas EnsureRecordsByTargetId keeps the first.
                this._recordsByTargetId[copy.TargetId] = copy;
            }
        }

        /// <summary>
        /// Creates a file undo manager from serialized fields.
        /// </summary>
        /// <param name="records">Recorded target changes.</param>
        [JsonConstructor]
        internal FileUndoManager([JsonProperty("FileUndoRecords")] List<FileUndoRecord> records)
        {
            this._records = records ?? new List<FileUndoRecord>();
            this._recordsByTargetId = new Dictionary<string, FileUndoRecord>(StringComparer.Ordinal);
            // A forced rebuild is needed because the lookup is not serialized and starts out empty
            // after deserialization.
            EnsureRecordsByTargetId(true);
        }

        /// <summary>
        /// Records the existing binding for a target before a ticket processor changes it.
        /// </summary>
        /// <param name="targetId">Ticket target ID.</param>
        /// <param name="registry">Runtime registry used to capture existing bindings.</param>
        internal void RegisterTarget(string targetId, GameObjectRegistry registry)
        {
            EnsureLookup();
            if (string.IsNullOrEmpty(targetId) || registry == null)
            {
                return;
            }

            // The first capture is kept, so the binding restored on revert is the one from before
            // the earliest change, not from a later call.
            FileUndoRecord existing = FindRecordByTargetId(targetId, false);
            if (existing != null)
            {
                return;
            }

            FileUndoRecord record = new FileUndoRecord
            {
                TargetId = targetId,
                BeforeBinding = registry.CaptureBinding(targetId)
            };
            this._records.Add(record);
            this._recordsByTargetId[targetId] = record;
        }

        /// <summary>
        /// Records a prefab asset that was created or overwritten by a ticket target and may need deletion during revert.
        /// </summary>
        /// <param name="targetId">Ticket target ID.</param>
        /// <param name="prefabAssetPath">Prefab asset path affected by the ticket.</param>
        internal void AddCreatedAssetPath(string targetId, string prefabAssetPath)
        {
            EnsureLookup();
            if (string.IsNullOrEmpty(targetId) || string.IsNullOrEmpty(prefabAssetPath))
            {
                return;
            }

            // This creates a record when none exists, and that record holds an empty snapshot, so
            // IsValid fails until RegisterTarget or RecordPrefabContent captures a binding.
            FileUndoRecord record = FindRecordByTargetId(targetId);
            if (!record.CreatedAssetPathsToDeleteOnRevert.Contains(prefabAssetPath))
            {
                record.CreatedAssetPathsToDeleteOnRevert.Add(prefabAssetPath);
            }
        }

        /// <summary>
        /// Records an existing prefab asset that may be affected by a ticket target.
        /// If the file exists, this backs up the original file content before it is modified.
        /// </summary>
        /// <param name="targetId">Ticket target ID.</param>
        /// <param name="prefabAsset">Prefab asset affected by the ticket.</param>
        /// <param name="registry">Runtime registry used to capture the binding snapshot.</param>
        /// <param name="assetPathManager">Asset path manager providing the cache directory.</param>
        internal void RecordPrefabContentFromObject(string targetId, GameObject prefabAsset, GameObjectRegistry registry, AssetPathManager assetPathManager)
        {
            string prefabAssetPath = PrefabHelpers.GetSafePrefabPath(prefabAsset);
            if (string.IsNullOrEmpty(prefabAssetPath))
            {
                PrefabHelpers.TryGetPrefabPathById(registry, targetId, out prefabAssetPath);
            }

            this.RecordPrefabContent(targetId, prefabAssetPath, registry, assetPathManager);
        }

        /// <summary>
        /// Records an existing prefab asset path that may be affected by a ticket target.
        /// If the file does not exist, only the target binding is recorded.
        /// If the file exists, this backs up the original file content before it is modified.
        /// </summary>
        /// <param name="targetId">Ticket target ID.</param>
        /// <param name="prefabAssetPath">Prefab asset path affected by the ticket.</param>
        /// <param name="registry">Runtime registry used to capture the binding snapshot.</param>
        /// <param name="assetPathManager">Asset path manager providing the cache directory.</param>
        internal void RecordPrefabContent(string targetId, string prefabAssetPath, GameObjectRegistry registry, AssetPathManager assetPathManager)
        {
            EnsureLookup();
            if (string.IsNullOrEmpty(targetId) || string.IsNullOrEmpty(prefabAssetPath) || registry == null || assetPathManager == null)
            {
                return;
            }
            this.RegisterTarget(targetId, registry);
            FileUndoRecord record = FindRecordByTargetId(targetId);
            // This covers a record first created by AddCreatedAssetPath: RegisterTarget skips it
            // as existing, so its binding is captured here.
            if (record.BeforeBinding == null || string.IsNullOrEmpty(record.BeforeBinding.TargetId))
            {
                record.BeforeBinding = registry.CaptureBinding(targetId);
            }
            // One backup per record: once a backup path is set, later calls never replace it, so
            // it keeps the earliest content.
            if (!string.IsNullOrEmpty(record.PrefabContentBackupPath))
            {
                return;
            }

            prefabAssetPath = AssetPathManager.NormalizeSlashes(prefabAssetPath);

            // A prefab this target created itself is deleted on revert rather than restored, so
            // backing it up would be wasted.
            if (IsBackupByPath(record, prefabAssetPath))
            {
                return;
            }

            // Another target already backed up this path, so this record shares that file instead
            // of copying content that may already be modified.
            if (TryGetExistingBackupForPrefabPath(prefabAssetPath, out string existingBackupPath))
            {
                record.PrefabContentOriginalPath = prefabAssetPath;
                record.PrefabContentBackupPath = existingBackupPath;
                return;
            }

            string absolutePrefabPath = AssetPathManager.ResolveFullPath(prefabAssetPath);
            // A prefab that does not exist yet has nothing to restore; only the binding recorded
            // above applies.
            if (!File.Exists(absolutePrefabPath))
            {
                return;
            }

            // A fresh GUID in the file name keeps backups of different prefabs, or of the same
            // prefab at different times, from colliding.
            string backupPath = AssetPathManager.NormalizeSlashes(Path.Combine(
                assetPathManager.CacheDirectory,
                GlobalState.Text51,
                string.Format(StringTable.Wn(), Guid.NewGuid())));
            AssetPathManager.EnsureParentDirectory(backupPath);
            // With overwrite set to false, an existing file at the backup path throws rather than
            // being replaced.
            File.Copy(absolutePrefabPath, backupPath, false);

            record.PrefabContentOriginalPath = prefabAssetPath;
            // The backup is stored as a project-relative asset path so that it can be resolved
            // again with ResolveFullPath after reload.
            record.PrefabContentBackupPath = AssetPathManager.ToAssetPath(backupPath);
        }

        /// <summary>
        /// Checks whether this manager can revert all recorded target changes.
        /// </summary>
        /// <param name="requireSceneObjectReferences">Whether recorded scene targets must still have scene object references.</param>
        /// <returns>True when revert can proceed; otherwise false.</returns>
        internal bool IsValid(bool requireSceneObjectReferences = false)
        {
            EnsureLookup();
            // A non-forced rebuild only fills the lookup when it is empty; an already populated
            // lookup is not checked against the list.
            EnsureRecordsByTargetId(false);

            if (this._records == null || this._recordsByTargetId == null)
            {
                return false;
            }

            // An empty manager is always valid, so Revert on it does nothing.
            if (this._records.Count == 0)
            {
                return true;
            }

            for (int i = 0; i < this._records.Count; i++)
            {
                FileUndoRecord record = this._records[i];
                if (record == null)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(record.TargetId))
                {
                    return false;
                }

                if (record.CreatedAssetPathsToDeleteOnRevert == null)
                {
                    return false;
                }

                BindingSnapshot beforeBinding = record.BeforeBinding;
                if (beforeBinding == null || string.IsNullOrEmpty(beforeBinding.TargetId))
                {
                    return false;
                }

                // A snapshot captured for another target would restore the wrong binding, so any
                // mismatch blocks the whole revert.
                if (!string.Equals(beforeBinding.TargetId, record.TargetId, StringComparison.Ordinal))
                {
                    return false;
                }

                if (requireSceneObjectReferences)
                {
                    // Scene references can be lost after a reload, so this check runs only when
                    // the caller asks for it.
                    if (beforeBinding.HadExistingSceneBinding && beforeBinding.ExistingSceneObject == null)
                    {
                        return false;
                    }
                }

                if (beforeBinding.HadExistingPrefabBinding && string.IsNullOrEmpty(beforeBinding.ExistingPrefabPath))
                {
                    return false;
                }

                if (beforeBinding.HadCreatedPrefabBinding && string.IsNullOrEmpty(beforeBinding.CreatedPrefabPath))
                {
                    return false;
                }

                // A backup with no original path could not be copied back anywhere.
                if (!string.IsNullOrEmpty(record.PrefabContentBackupPath) &&
                    string.IsNullOrEmpty(record.PrefabContentOriginalPath))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reverts all recorded target changes.
        /// </summary>
        /// <param name="registry">Runtime registry to restore target bindings into.</param>
        /// <param name="assetPathManager">Asset path manager used when restoring bindings.</param>
        /// <param name="saveAfterRevert">Whether to clear the recorded changes after reverting.</param>
        /// <param name="requireSceneObjectReferences">Whether recorded scene targets must still have scene object references.</param>
        internal void Revert(NimbleRegistry registry, AssetPathManager assetPathManager, bool saveAfterRevert = true, bool requireSceneObjectReferences = false)
        {
            EnsureLookup();
            if (!this.IsValid(requireSceneObjectReferences))
            {
                // Validation covers every record before anything is touched, so one bad record
                // stops all changes instead of leaving a partial revert.
                throw new InvalidOperationException(StringTable.WO());
            }

            if (this._records.Count == 0)
            {
                return;
            }

            // Several records can share one backup file (see TryGetExistingBackupForPrefabPath),
            // so each file is restored only once; the comparison ignores case, as the path
            // matching does.
            HashSet<string> restoredBackupPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Reverse order undoes the latest recorded change first, so bindings go back to the
            // earliest state last.
            for (int i = this._records.Count - 1; i >= 0; i--)
            {
                FileUndoRecord record = this._records[i];

                for (int j = 0; j < record.CreatedAssetPathsToDeleteOnRevert.Count; j++)
                {
                    string prefabAssetPath = record.CreatedAssetPathsToDeleteOnRevert[j];
                    if (string.IsNullOrEmpty(prefabAssetPath))
                    {
                        continue;
                    }

                    // Paths that no longer load are skipped, so an asset that was already deleted
                    // does not stop the revert.
                    if (AssetDatabase.LoadAssetAtPath<UnityEngine.Object>(prefabAssetPath) == null)
                    {
                        continue;
                    }

                    AssetPathManager.DeleteAssetAt(prefabAssetPath, false);
                }

                // If the original path is also listed as created, it was just deleted above and
                // must not be restored from backup.
                if (!IsBackupByPath(record, record.PrefabContentOriginalPath))
                {
                    if (!string.IsNullOrEmpty(record.PrefabContentBackupPath))
                    {
                        string backupPath = AssetPathManager.NormalizeSlashes(record.PrefabContentBackupPath);
                        // Restore failures are only logged; the binding below is still restored.
                        if (restoredBackupPaths.Add(backupPath) && !TryRestorePrefabBackup(record, registry.GameObjectRegistry))
                        {
                            TicketProcessing.Logger.LogDetail(StringTable.Wo() + record.PrefabContentBackupPath);
                        }
                    }
                }

                registry.GameObjectRegistry.RestoreBinding(record.BeforeBinding, assetPathManager);
            }

            // With saveAfterRevert false the records stay, so the same revert could run again.
            if (saveAfterRevert)
            {
                Clear();
            }
        }

        /// <summary>
        /// Tries to find an existing prefab backup for the provided original prefab asset path.
        /// </summary>
        /// <param name="prefabAssetPath">Original prefab asset path to find.</param>
        /// <param name="backupPath">Matching backup path when found.</param>
        /// <returns>Whether a matching backup was found.</returns>
        private bool TryGetExistingBackupForPrefabPath(string prefabAssetPath, out string backupPath)
        {
            backupPath = null;
            if (string.IsNullOrEmpty(prefabAssetPath))
            {
                return false;
            }

            for (int i = 0; i < this._records.Count; i++)
            {
                FileUndoRecord record = this._records[i];
                if (string.IsNullOrEmpty(record.PrefabContentOriginalPath) ||
                    string.IsNullOrEmpty(record.PrefabContentBackupPath))
                {
                    continue;
                }

                // Comparison ignores case, so paths that differ only in letter case count as the
                // same prefab.
                if (!string.Equals(record.PrefabContentOriginalPath, prefabAssetPath, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string stagedBackupPath = AssetPathManager.ResolveFullPath(record.PrefabContentBackupPath);
                // A record whose backup file is gone is ignored, so a fresh backup is taken
                // instead of pointing at a missing file.
                if (!File.Exists(stagedBackupPath))
                {
                    continue;
                }

                backupPath = record.PrefabContentBackupPath;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks whether a record has a prefab backup for the provided prefab asset path.
        /// </summary>
        /// <param name="record">The record to check.</param>
        /// <param name="prefabAssetPath">The prefab asset path to check against.</param>
        /// <returns>Whether the record has a matching backup path.</returns>
        private static bool IsBackupByPath(FileUndoRecord record, string prefabAssetPath)
        {
            if (record == null ||
                string.IsNullOrEmpty(prefabAssetPath))
            {
                return false;
            }

            prefabAssetPath = AssetPathManager.NormalizeSlashes(prefabAssetPath);

            // The caller normalizes the path before this check but not the stored entries, so
            // stored paths with backslashes do not match.
            return record?.CreatedAssetPathsToDeleteOnRevert?.
                Any(p => !string.IsNullOrEmpty(p) && string.Equals(p, prefabAssetPath, StringComparison.OrdinalIgnoreCase)) ?? false;
        }

        /// <summary>
        /// Deletes a record's backup, through the asset database if Unity has imported it,
        /// otherwise straight from disk; returns false when nothing was deleted.
        /// </summary>
        private static bool CleanupBackupForRecord(FileUndoRecord record)
        {
            if (record == null || string.IsNullOrEmpty(record.PrefabContentBackupPath))
            {
                return false;
            }

            string normalizedBackupAssetPath = AssetPathManager.NormalizeSlashes(record.PrefabContentBackupPath);

            // A backup under the asset folder may have been imported, and deleting it through the
            // asset database also removes its meta data.
            if (AssetDatabase.LoadAssetAtPath<UnityEngine.Object>(normalizedBackupAssetPath) != null)
            {
                return AssetPathManager.DeleteAssetAt(normalizedBackupAssetPath, false);
            }

            string absoluteBackupPath = AssetPathManager.ResolveFullPath(normalizedBackupAssetPath);
            if (!File.Exists(absoluteBackupPath))
            {
                return false;
            }

            File.Delete(absoluteBackupPath);

            return true;
        }

        /// <summary>
        /// Deletes the staged prefab backups of all recorded target changes.
        /// </summary>
        internal void DeleteAllBackups()
        {
            EnsureLookup();

            for (int i = 0; i < this._records.Count; i++)
            {
                CleanupBackupForRecord(this._records[i]);
            }
        }

        /// <summary>
        /// Clears all recorded file mutations.
        /// </summary>
        internal void Clear()
        {
            EnsureLookup();
            // Only the records are dropped; backup files stay on disk unless DeleteAllBackups ran
            // first.
            this._records.Clear();
            this._recordsByTargetId.Clear();
        }

        /// <summary>
        /// Finds or optionally creates the record for a target ID.
        /// </summary>
        /// <param name="targetId">Ticket target ID.</param>
        /// <param name="createIfMissing">Whether to create the record when missing.</param>
        /// <returns>Existing or created record, or null when missing and createIfMissing is false.</returns>
        private FileUndoRecord FindRecordByTargetId(string targetId, bool createIfMissing = true)
        {
            EnsureLookup();
            EnsureRecordsByTargetId(false);

            if (this._recordsByTargetId.TryGetValue(targetId, out FileUndoRecord record))
            {
                return record;
            }

            if (!createIfMissing)
            {
                return null;
            }

            // A new record gets an empty snapshot from the record constructor; callers fill in the
            // binding.
            FileUndoRecord newRecord = new FileUndoRecord { TargetId = targetId };
            this._records.Add(newRecord);
            this._recordsByTargetId[targetId] = newRecord;

            return newRecord;
        }

        /// <summary>
        /// Rebuilds the target lookup from the serialized records when it is empty or a rebuild is requested.
        /// </summary>
        private void EnsureRecordsByTargetId(bool rebuild = false)
        {
            EnsureLookup();

            // A lookup that is already non-empty is trusted as current; only an empty one is
            // filled from the list.
            if (!rebuild && this._recordsByTargetId.Count > 0)
            {
                return;
            }

            this._recordsByTargetId.Clear();

            for (int i = 0; i < this._records.Count; i++)
            {
                FileUndoRecord record = this._records[i];
                if (record == null || string.IsNullOrEmpty(record.TargetId))
                {
                    continue;
                }

                // The first record for a duplicate TargetId wins in the lookup; the later one
                // stays in the list and is still reverted.
                if (!this._recordsByTargetId.ContainsKey(record.TargetId))
                {
                    this._recordsByTargetId.Add(record.TargetId, record);
                }
            }
        }

        /// <summary>
        /// Ensures serialized lookup helpers are initialized.
        /// </summary>
        private void EnsureLookup()
        {
            // Unity's serializer can leave these fields null because it bypasses the constructors,
            // so every entry point calls this first.
            if (_records == null)
            {
                _records = new List<FileUndoRecord>();
            }

            if (_recordsByTargetId == null)
            {
                _recordsByTargetId = new Dictionary<string, FileUndoRecord>(StringComparer.Ordinal);
            }
        }

        /// <summary>
        /// Restores a prefab backup for the provided undo record.
        /// </summary>
        /// <param name="record">Undo record containing the backup and original paths.</param>
        /// <param name="registry">Runtime registry of the target.</param>
        /// <returns>True when the backup was restored; otherwise false.</returns>
        private static bool TryRestorePrefabBackup(FileUndoRecord record, GameObjectRegistry registry)
        {
            if (record == null || registry == null || string.IsNullOrEmpty(record.TargetId))
            {
                return false;
            }

            if (string.IsNullOrEmpty(record.PrefabContentOriginalPath) ||
                string.IsNullOrEmpty(record.PrefabContentBackupPath))
            {
                return false;
            }

            string absoluteOriginalPath = AssetPathManager.ResolveFullPath(record.PrefabContentOriginalPath);
            string absoluteBackupPath = AssetPathManager.ResolveFullPath(record.PrefabContentBackupPath);

            if (!File.Exists(absoluteBackupPath))
            {
                return false;
            }

            // The original is overwritten, then reimported so that Unity picks up the restored
            // content.
            File.Copy(absoluteBackupPath, absoluteOriginalPath, true);
            AssetDatabase.ImportAsset(record.PrefabContentOriginalPath);
            // The backup is deleted after a restore; other records sharing it are covered by the
            // restoredBackupPaths check in Revert.
            CleanupBackupForRecord(record);

            return true;
        }
    }
}
