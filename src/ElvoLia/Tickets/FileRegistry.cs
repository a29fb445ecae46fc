/*
 * Keeps the list of registered files as serialized data, together with an in-memory lookup cache.
 * FilesOnDisk is the only serialized state. FileRegistryCache indexes its entries by ID and by
 * path and tracks known IDs. Every constructor rebuilds the cache from the list, and so does any
 * change that alters or removes an entry; additions index the new entry incrementally instead.
 * Each mutation bumps ChangeSerial. Lookups try the cache first and fall back to scanning the
 * list, indexing whatever they find.
 */
using App.AssetPaths;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Newtonsoft.Json;
using Execution;
using Localization;

namespace ElvoLia.Tickets
{
    [Serializable]
    internal sealed class FileRegistryCache
    {
        /// <summary>
        /// Excluded from both Unity and JSON serialization; these indexes exist only in memory and
        /// are rebuilt from the entry list.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        internal Dictionary<string, NimbleRegistryEntry> EntriesById;

        [NonSerialized]
        [JsonIgnore]
        internal Dictionary<string, NimbleRegistryEntry> EntriesByPath;

        /// <summary>
        /// Every non-empty ID passed to Index goes here, and it serves as the exclusion set when
        /// AddFile generates a new ID.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        internal HashSet<string> KnownIds;

        internal FileRegistryCache()
        {
            ResetIndexes();
        }

        /// <summary>
        /// The first entry wins: an ID or path that is already indexed keeps its earlier entry, so
        /// a later duplicate can be reached only by scanning the list. An empty ID or path is left
        /// out of its index. Index never removes a key, which is why removals rebuild the whole
        /// cache.
        /// </summary>
        internal void Index(NimbleRegistryEntry entry)
        {
            if (entry == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(entry.Id))
            {
                KnownIds.Add(entry.Id);
                if (!EntriesById.ContainsKey(entry.Id))
                {
                    EntriesById[entry.Id] = entry;
                }
            }

            if (!string.IsNullOrEmpty(entry.FullFilePath) && !EntriesByPath.ContainsKey(entry.FullFilePath))
            {
                EntriesByPath[entry.FullFilePath] = entry;
            }
        }

        /// <summary>
        /// Starts from empty indexes, so afterward the cache reflects exactly the given list. A
        /// null list leaves every index empty.
        /// </summary>
        internal void IndexAll(List<NimbleRegistryEntry> entries)
        {
            ResetIndexes();
            if (entries == null)
            {
                return;
            }

            for (int i = 0; i < entries.Count; i++)
            {
                Index(entries[i]);
            }
        }

        /// <summary>
        /// This always allocates fresh collections, discarding whatever was
        /// indexed before. Ordinal comparers make ids and paths case-sensitive here.
        /// </summary>
        private void ResetIndexes()
        {
            EntriesById = new Dictionary<string, NimbleRegistryEntry>(StringComparer.Ordinal);
            EntriesByPath = new Dictionary<string, NimbleRegistryEntry>(StringComparer.Ordinal);
            KnownIds = new HashSet<string>(StringComparer.Ordinal);
        }
    }

    [Serializable]
    internal class FileRegistry
    {
        [JsonProperty("Entries_NR")]
        [SerializeField]
        internal List<NimbleRegistryEntry> FilesOnDisk;

        /// <summary>
        /// Created and filled by each constructor.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        private FileRegistryCache _cache;

        /// <summary>
        /// Incremented on every mutation that changes the list, so two readings that differ mean
        /// the registry changed in between. It is not persisted and starts at zero for each
        /// instance.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        internal int ChangeSerial;

        /// <summary>
        /// Returns a new list in entry order. Null entries are skipped, but an entry with a null or
        /// empty Id still contributes that value.
        /// </summary>
        [JsonIgnore]
        internal List<string> allKnownFileIds
        {
            get
            {
                List<string> ids = new List<string>();
                if (FilesOnDisk == null)
                {
                    return ids;
                }

                for (int i = 0; i < FilesOnDisk.Count; i++)
                {
                    NimbleRegistryEntry entry = FilesOnDisk[i];
                    if (entry == null)
                    {
                        continue;
                    }

                    ids.Add(entry.Id);
                }

                return ids;
            }
        }

        internal FileRegistry()
        {
            FilesOnDisk = new List<NimbleRegistryEntry>();
            _cache = new FileRegistryCache();
            RebuildCache();
        }

        /// <summary>
        /// Deep copy: each entry is cloned and null slots stay null, so edits to the copy's entries
        /// do not reach the original.
        /// </summary>
        internal FileRegistry(FileRegistry original)
        {
            FilesOnDisk = new List<NimbleRegistryEntry>();
            for (int i = 0; i < original.FilesOnDisk.Count; i++)
            {
                NimbleRegistryEntry entry = original.FilesOnDisk[i];

                FilesOnDisk.Add((entry != null) ? new NimbleRegistryEntry(entry) : null);
            }

            _cache = new FileRegistryCache();
            RebuildCache();
        }

        /// <summary>
        /// Json.NET entry point; a missing or null entry list becomes an empty one.
        /// </summary>
        [JsonConstructor]
        internal FileRegistry([JsonProperty("Entries_NR")]List<NimbleRegistryEntry> entries)
        {
            FilesOnDisk = entries ?? new List<NimbleRegistryEntry>();
            _cache = new FileRegistryCache();
            RebuildCache();
        }

        /// <summary>
        /// An empty path returns an empty string. Otherwise the path is resolved to full form and
        /// the type normalized before storing, so later path lookups must resolve the same way. The
        /// ID is generated against the known IDs, seeded with the resolved path, and is then
        /// indexed so the next call sees it.
        /// </summary>
        internal string AddFile(string fullFilePath, string fileType = null)
        {
            if (string.IsNullOrEmpty(fullFilePath))
            {
                return string.Empty;
            }

            EnsureCollections();
            fullFilePath = AssetPathManager.ResolveFullPath(fullFilePath);
            fileType = TicketTextHelpers.NormalizeExtension(fileType);
            string fileId = RegistryIdGenerator.GenerateUniqueIdFromSet(RegistryIdType.File, _cache.KnownIds, fullFilePath);
            NimbleRegistryEntry newEntry = new NimbleRegistryEntry(fullFilePath, fileType, fileId);
            FilesOnDisk.Add(newEntry);
            _cache.Index(newEntry);
            NotifyChanged();
            return fileId;
        }

        /// <summary>
        /// Stores the caller's ID as given and returns the new entry, or null for an empty path or
        /// ID. When the ID or path is already indexed, the indexes keep the earlier entry.
        /// </summary>
        internal NimbleRegistryEntry AddFileWithId(string fullFilePath, string fileType, string fileId)
        {
            if (string.IsNullOrEmpty(fullFilePath) || string.IsNullOrEmpty(fileId))
            {
                return null;
            }

            EnsureCollections();
            fullFilePath = AssetPathManager.ResolveFullPath(fullFilePath);
            fileType = TicketTextHelpers.NormalizeExtension(fileType);
            NimbleRegistryEntry newEntry = new NimbleRegistryEntry(fullFilePath, fileType, fileId);
            FilesOnDisk.Add(newEntry);
            _cache.Index(newEntry);
            NotifyChanged();
            return newEntry;
        }

        internal NimbleRegistryEntry UpsertFile(string fullFilePath, string fileType, string assetType = null)
        {
            if (string.IsNullOrWhiteSpace(fullFilePath) || string.IsNullOrWhiteSpace(fileType))
            {
                return null;
            }

            EnsureCollections();
            string normalizedFilePath = fullFilePath.Trim();
            string normalizedFileType = TicketTextHelpers.NormalizeExtension(fileType);
            string normalizedAssetType = (assetType ?? string.Empty).Trim();

            NimbleRegistryEntry existingEntry = GetById(normalizedFilePath);
            if (existingEntry != null)
            {
                bool changed = false;

                if (!string.IsNullOrEmpty(existingEntry.FullFilePath))
                {
                    existingEntry.FullFilePath = string.Empty;
                    changed = true;
                }

                if (!string.Equals(existingEntry.FileType, normalizedFileType, StringComparison.Ordinal))
                {
                    existingEntry.FileType = normalizedFileType;
                    changed = true;
                }

                if (!string.IsNullOrEmpty(normalizedAssetType) &&
                    !string.Equals(existingEntry.AssetType, normalizedAssetType, StringComparison.Ordinal))
                {
                    existingEntry.AssetType = normalizedAssetType;
                    changed = true;
                }

                // The cache is rebuilt only when something changed, because a cleared path has to
                // leave EntriesByPath and Index cannot remove keys.
                if (changed)
                {
                    NotifyChanged();
                    RebuildCache();
                }

                return existingEntry;
            }

            // The new entry has an empty path, so Index adds it by ID only.
            NimbleRegistryEntry newEntry = new NimbleRegistryEntry(string.Empty, normalizedFileType, normalizedFilePath)
            {
                Id = normalizedFilePath,
                AssetType = normalizedAssetType
            };
            
            FilesOnDisk.Add(newEntry);
            _cache.Index(newEntry);
            NotifyChanged();
            return newEntry;
        }

        /// <summary>
        /// Tries the cache first, then a linear scan with exact ordinal comparison. A found entry
        /// is indexed so the next lookup hits the cache.
        /// </summary>
        internal NimbleRegistryEntry GetById(string fileId)
        {
            if (string.IsNullOrEmpty(fileId) || FilesOnDisk == null)
            {
                return null;
            }

            NimbleRegistryEntry cachedEntry;
            if (_cache.EntriesById.TryGetValue(fileId, out cachedEntry) && cachedEntry != null)
            {
                return cachedEntry;
            }

            for (int i = 0; i < FilesOnDisk.Count; i++)
            {
                NimbleRegistryEntry entry = FilesOnDisk[i];
                if (entry != null && entry.Id == fileId)
                {
                    _cache.Index(entry);
                    return entry;
                }
            }

            return null;
        }

        internal NimbleRegistryEntry GetByPath(string path)
        {
            if (string.IsNullOrEmpty(path) || FilesOnDisk == null)
            {
                TicketProcessing.Logger.LogDetail(StringTable.PathLookupMessageStart() + (path ?? StringTable.NullPathText()) + StringTable.PathLookupMessageEnd());
                return null;
            }

            // Resolved the same way AddFile resolves paths, so the cache key matches. The fallback
            // scan uses ordinal equality.
            path = AssetPathManager.ResolveFullPath(path);
            NimbleRegistryEntry cachedEntry;
            if (_cache.EntriesByPath.TryGetValue(path, out cachedEntry) && cachedEntry != null)
            {
                return cachedEntry;
            }

            for (int i = 0; i < FilesOnDisk.Count; i++)
            {
                NimbleRegistryEntry entry = FilesOnDisk[i];
                if (entry != null && string.Equals(entry.FullFilePath, path))
                {
                    _cache.Index(entry);
                    return entry;
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike GetById, this always scans the list and neither reads nor updates the cache.
        /// </summary>
        internal NimbleRegistryEntry FindById(string gameObjId)
        {
            if (string.IsNullOrEmpty(gameObjId) || FilesOnDisk == null)
            {
                return null;
            }

            for (int i = 0; i < FilesOnDisk.Count; i++)
            {
                NimbleRegistryEntry entry = FilesOnDisk[i];
                if (entry != null && entry.Id == gameObjId)
                {
                    return entry;
                }
            }

            return null;
        }

        /// <summary>
        /// Also bypasses the cache, and it resolves each stored path as well as the argument before
        /// comparing.
        /// </summary>
        internal NimbleRegistryEntry FindByFullPath(string fullFilePath)
        {
            if (string.IsNullOrEmpty(fullFilePath) || FilesOnDisk == null)
            {
                return null;
            }

            fullFilePath = AssetPathManager.ResolveFullPath(fullFilePath);

            for (int i = 0; i < FilesOnDisk.Count; i++)
            {
                NimbleRegistryEntry entry = FilesOnDisk[i];
                if (entry != null && string.Equals(AssetPathManager.ResolveFullPath(entry.FullFilePath), fullFilePath))
                {
                    return entry;
                }
            }

            return null;
        }

        /// <summary>
        /// List.Remove drops the exact instance GetById returned, because NimbleRegistryEntry does
        /// not override Equals. The cache is then rebuilt because Index cannot drop keys.
        /// </summary>
        internal bool RemoveById(string fileId)
        {
            if (string.IsNullOrEmpty(fileId) || FilesOnDisk == null)
            {
                return false;
            }

            NimbleRegistryEntry entry = GetById(fileId);
            if (entry == null)
            {
                return false;
            }

            bool removed = FilesOnDisk.Remove(entry);
            if (removed)
            {
                NotifyChanged();
                RebuildCache();
            }

            return removed;
        }

        /// <summary>
        /// Only the entry GetByPath finds is removed; any other entry with the same path stays.
        /// </summary>
        internal bool RemoveByPath(string path)
        {
            if (string.IsNullOrEmpty(path) || FilesOnDisk == null)
            {
                return false;
            }

            NimbleRegistryEntry entry = GetByPath(path);
            if (entry == null)
            {
                return false;
            }

            bool removed = FilesOnDisk.Remove(entry);
            if (removed)
            {
                NotifyChanged();
                RebuildCache();
            }

            return removed;
        }

        /// <summary>
        /// Produces one line per non-null entry, with its ID and path.
        /// </summary>
        internal string Describe()
        {
            if (FilesOnDisk == null || FilesOnDisk.Count == 0)
            {
                return string.Empty;
            }

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (int i = 0; i < FilesOnDisk.Count; i++)
            {
                NimbleRegistryEntry entry = FilesOnDisk[i];
                if (entry == null)
                {
                    continue;
                }

                builder.AppendLine(StringTable.SummaryIdLabel() + entry.Id + StringTable.SummaryPathLabel() + entry.FullFilePath);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Returns early on an empty list, so ChangeSerial moves only when entries were actually
        /// dropped.
        /// </summary>
        internal void Clear()
        {
            EnsureCollections();
            if (FilesOnDisk.Count == 0)
            {
                return;
            }

            FilesOnDisk.Clear();
            NotifyChanged();
            RebuildCache();
        }

        private void NotifyChanged()
        {
            ChangeSerial++;
        }

        /// <summary>
        /// FilesOnDisk is an assignable field, so mutators and RebuildCache restore an empty list
        /// instead of failing on null.
        /// </summary>
        private void EnsureCollections()
        {
            if (FilesOnDisk == null)
            {
                FilesOnDisk = new List<NimbleRegistryEntry>();
            }
        }

        private void RebuildCache()
        {
            EnsureCollections();
            _cache.IndexAll(FilesOnDisk);
        }

        /// <summary>
        /// Twenty-one extensions read from the string table; FileRegistrySync builds its
        /// case-insensitive filter from this array.
        /// </summary>
        internal static readonly string[] SupportedFileExtensions = new string[]
        {
            StringTable.SupportedExtension1(),
            StringTable.SupportedExtension2(),
            StringTable.SupportedExtension3(),
            StringTable.SupportedExtension4(),
            StringTable.SupportedExtension5(),
            StringTable.SupportedExtension6(),
            StringTable.SupportedExtension7(),
            StringTable.SupportedExtension8(),
            StringTable.SupportedExtension9(),
            StringTable.SupportedExtension10(),
            StringTable.SupportedExtension11(),
            StringTable.SupportedExtension12(),
            StringTable.SupportedExtension13(),
            StringTable.SupportedExtension14(),
            StringTable.SupportedExtension15(),
            StringTable.SupportedExtension16(),
            StringTable.SupportedExtension17(),
            StringTable.SupportedExtension18(),
            StringTable.SupportedExtension19(),
            StringTable.SupportedExtension20(),
            StringTable.SupportedExtension21()
        };
    }
}
