/*
 * Keeps a serializable list of directory entries, each holding an id and a resolved path, plus an
 * in-memory DirectoryRegistryCache that indexes them by id and by path. Constructors build the
 * cache from the list. Adds index the new entry directly, while removals and Clear rebuild the
 * whole cache. Find methods try the cache and fall back to a scan that indexes what it finds; the
 * Uncached variants only scan. Each change bumps ChangeSerial.
 */
using System.Collections.Generic;
using System.Text;
using App.AssetPaths;
using Execution;
using Localization;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Tickets
{
    [System.Serializable]
    internal class DirectoryRegistry
    {
        /// <summary>
        /// Built fresh on each read and skips null entries, but keeps each entry's Id as it is,
        /// even when null or empty.
        /// </summary>
        [JsonIgnore]
        internal List<string> allKnownDirectoryIds
        {
            get
            {
                var ids = new List<string>();
                if (DirectoriesOnDisk == null)
                {
                    return ids;
                }

                for (int i = 0; i < DirectoriesOnDisk.Count; i++)
                {
                    var entry = DirectoriesOnDisk[i];
                    if (entry != null)
                    {
                        ids.Add(entry.Id);
                    }
                }

                return ids;
            }
        }

        /// <summary>
        /// May hold null slots, and every reader in this class skips them.
        /// </summary>
        [JsonProperty("Entries_DR")]
        [SerializeField]
        internal List<NimbleRegistryEntry> DirectoriesOnDisk;

        /// <summary>
        /// Neither serializer fills this field, which is why every constructor creates and builds
        /// it.
        /// </summary>
        [System.NonSerialized]
        [JsonIgnore]
        private DirectoryRegistryCache _cache;

        /// <summary>
        /// Rises by one on each add, successful removal and non-empty Clear. It is not saved, so
        /// each instance, including a deserialized one, starts at 0.
        /// </summary>
        [System.NonSerialized]
        [JsonIgnore]
        internal int ChangeSerial;

        internal DirectoryRegistry()
        {
            DirectoriesOnDisk = new List<NimbleRegistryEntry>();
            _cache = new DirectoryRegistryCache();
            RebuildCache();
        }

        /// <summary>
        /// Each entry is built through the NimbleRegistryEntry constructor that takes an entry, and
        /// null slots stay null. A null source or null list gives an empty registry.
        /// </summary>
        internal DirectoryRegistry(DirectoryRegistry source)
        {
            DirectoriesOnDisk = new List<NimbleRegistryEntry>();
            if (source != null && source.DirectoriesOnDisk != null)
            {
                for (int i = 0; i < source.DirectoriesOnDisk.Count; i++)
                {
                    var entry = source.DirectoriesOnDisk[i];
                    DirectoriesOnDisk.Add(entry != null ? new NimbleRegistryEntry(entry) : null);
                }
            }

            _cache = new DirectoryRegistryCache();
            RebuildCache();
        }

        /// <summary>
        /// Newtonsoft.Json binds the "Entries_DR" property to this parameter. The list received is
        /// kept as the backing list, and null is replaced with an empty one.
        /// </summary>
        [JsonConstructor]
        internal DirectoryRegistry(
            [JsonProperty("Entries_DR")] List<NimbleRegistryEntry> entries)
        {
            DirectoriesOnDisk = entries ?? new List<NimbleRegistryEntry>();
            _cache = new DirectoryRegistryCache();
            RebuildCache();
        }

        /// <summary>
        /// Stores the resolved path with any trailing '/' trimmed, under an id from
        /// RegistryIdGenerator that is not already in KnownIds, and returns that id. An empty path
        /// adds nothing and returns an empty string. Adding a path twice creates two entries, and
        /// the path index keeps the first.
        /// </summary>
        internal string AddDirectory(string relativeFilePath)
        {
            if (string.IsNullOrEmpty(relativeFilePath))
            {
                return string.Empty;
            }

            EnsureTicketLists();
            string normalizedPath = AssetPathManager.ResolveFullPath(relativeFilePath).TrimEnd('/');
            string id = RegistryIdGenerator.GenerateUniqueIdFromSet(RegistryIdType.Directory, _cache.KnownIds, normalizedPath);
            var entry = new NimbleRegistryEntry(normalizedPath, string.Empty, id)
            {
                Id = id
            };

            DirectoriesOnDisk.Add(entry);
            _cache.IndexEntry(entry);
            MarkDirty();
            return id;
        }

        /// <summary>
        /// Takes the id as given rather than generating one. An empty path or id returns null. If
        /// the id already exists, the id index keeps the earlier entry.
        /// </summary>
        internal NimbleRegistryEntry AddDirectoryWithId(string relativeFilePath, string id)
        {
            if (string.IsNullOrEmpty(relativeFilePath) || string.IsNullOrEmpty(id))
            {
                return null;
            }

            EnsureTicketLists();
            var entry = new NimbleRegistryEntry(
                AssetPathManager.ResolveFullPath(relativeFilePath).TrimEnd('/'),
                string.Empty,
                id)
            {
                Id = id
            };
            DirectoriesOnDisk.Add(entry);
            _cache.IndexEntry(entry);
            MarkDirty();
            return entry;
        }

        /// <summary>
        /// On a cache miss, an ordinal scan finds entries the cache lacks and indexes the one it
        /// finds.
        /// </summary>
        internal NimbleRegistryEntry FindById(string id)
        {
            if (string.IsNullOrEmpty(id) || DirectoriesOnDisk == null)
            {
                return null;
            }

            NimbleRegistryEntry cachedEntry;
            if (_cache.EntriesById.TryGetValue(id, out cachedEntry) && cachedEntry != null)
            {
                return cachedEntry;
            }

            for (int i = 0; i < DirectoriesOnDisk.Count; i++)
            {
                var entry = DirectoriesOnDisk[i];
                if (entry != null && entry.Id == id)
                {
                    _cache.IndexEntry(entry);
                    return entry;
                }
            }

            return null;
        }

        /// <summary>
        /// The cache is keyed by each entry's stored FullFilePath, so a hit needs that to equal the
        /// resolved, trimmed query. The fallback scan resolves and trims both sides, so an entry
        /// stored in another form is still found.
        /// </summary>
        internal NimbleRegistryEntry FindByPath(string relativeFilePath)
        {
            if (string.IsNullOrEmpty(relativeFilePath) || DirectoriesOnDisk == null)
            {
                return null;
            }

            string normalizedPath = AssetPathManager.ResolveFullPath(relativeFilePath).TrimEnd('/');
            NimbleRegistryEntry cachedEntry;
            if (_cache.EntriesByPath.TryGetValue(normalizedPath, out cachedEntry) && cachedEntry != null)
            {
                return cachedEntry;
            }

            for (int i = 0; i < DirectoriesOnDisk.Count; i++)
            {
                var entry = DirectoriesOnDisk[i];
                if (entry != null &&
                    string.Equals(AssetPathManager.ResolveFullPath(entry.FullFilePath).TrimEnd('/'), normalizedPath, System.StringComparison.Ordinal))
                {
                    _cache.IndexEntry(entry);
                    return entry;
                }
            }

            return null;
        }

        /// <summary>
        /// Reads only the list, so its result does not depend on the cache.
        /// </summary>
        internal NimbleRegistryEntry FindByIdUncached(string id)
        {
            if (string.IsNullOrEmpty(id) || DirectoriesOnDisk == null)
            {
                return null;
            }

            for (int i = 0; i < DirectoriesOnDisk.Count; i++)
            {
                var entry = DirectoriesOnDisk[i];
                if (entry != null && entry.Id == id)
                {
                    return entry;
                }
            }

            return null;
        }

        internal NimbleRegistryEntry FindByPathUncached(string relativeFilePath)
        {
            if (string.IsNullOrEmpty(relativeFilePath) || DirectoriesOnDisk == null)
            {
                return null;
            }

            string normalizedPath = AssetPathManager.ResolveFullPath(relativeFilePath).TrimEnd('/');
            for (int i = 0; i < DirectoriesOnDisk.Count; i++)
            {
                var entry = DirectoriesOnDisk[i];
                if (entry != null &&
                    string.Equals(AssetPathManager.ResolveFullPath(entry.FullFilePath).TrimEnd('/'), normalizedPath, System.StringComparison.Ordinal))
                {
                    return entry;
                }
            }

            return null;
        }

        /// <summary>
        /// The cache cannot drop a single entry, so a successful removal rebuilds it from the list.
        /// Only the entry FindById returns is removed.
        /// </summary>
        internal bool RemoveById(string id)
        {
            if (string.IsNullOrEmpty(id) || DirectoriesOnDisk == null)
            {
                return false;
            }

            var entry = FindById(id);
            if (entry == null)
            {
                return false;
            }

            bool removed = DirectoriesOnDisk.Remove(entry);
            if (removed)
            {
                MarkDirty();
                RebuildCache();
            }

            return removed;
        }

        internal bool RemoveByPath(string relativeFilePath)
        {
            if (string.IsNullOrEmpty(relativeFilePath) || DirectoriesOnDisk == null)
            {
                return false;
            }

            var entry = FindByPath(relativeFilePath);
            if (entry == null)
            {
                return false;
            }

            bool removed = DirectoriesOnDisk.Remove(entry);
            if (removed)
            {
                MarkDirty();
                RebuildCache();
            }

            return removed;
        }

        /// <summary>
        /// Writes one line per non-null entry with its id and path. A null or empty list gives an
        /// empty string.
        /// </summary>
        internal string BuildSummary()
        {
            if (DirectoriesOnDisk == null || DirectoriesOnDisk.Count == 0)
            {
                return string.Empty;
            }

            var builder = new StringBuilder();
            for (int i = 0; i < DirectoriesOnDisk.Count; i++)
            {
                var entry = DirectoriesOnDisk[i];
                if (entry == null)
                {
                    continue;
                }

                builder.AppendLine(StringTable.hD() + entry.Id + StringTable.ke() + entry.FullFilePath);
            }

            return builder.ToString();
        }

        /// <summary>
        /// An already empty list returns early, so ChangeSerial does not move.
        /// </summary>
        internal void Clear()
        {
            EnsureTicketLists();
            if (DirectoriesOnDisk.Count == 0)
            {
                return;
            }

            DirectoriesOnDisk.Clear();
            MarkDirty();
            RebuildCache();
        }

        private void MarkDirty()
        {
            ChangeSerial++;
        }

        private void EnsureTicketLists()
        {
            if (DirectoriesOnDisk == null)
            {
                DirectoriesOnDisk = new List<NimbleRegistryEntry>();
            }
        }

        private void RebuildCache()
        {
            EnsureTicketLists();
            _cache.RebuildIndex(DirectoriesOnDisk);
        }
    }
}
