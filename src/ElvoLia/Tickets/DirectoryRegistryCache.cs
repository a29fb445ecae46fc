/*
 * Indexes directory entries by id and by stored path with ordinal keys, and records every id seen
 * in KnownIds. RebuildIndex resets all three and re-adds a list. IndexEntry adds one entry; when
 * an id or path is already indexed the first entry stays, though the id is still added to
 * KnownIds.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ElvoLia.Tickets
{
    [System.Serializable]
    internal sealed class DirectoryRegistryCache
    {
        [System.NonSerialized]
        [JsonIgnore]
        internal Dictionary<string, NimbleRegistryEntry> EntriesById;

        [System.NonSerialized]
        [JsonIgnore]
        internal Dictionary<string, NimbleRegistryEntry> EntriesByPath;

        [System.NonSerialized]
        [JsonIgnore]
        internal HashSet<string> KnownIds;

        internal DirectoryRegistryCache()
        {
            Ready();
        }

        /// <summary>
        /// A null entry adds nothing. An empty id or an empty path skips only the index that needs
        /// it.
        /// </summary>
        internal void IndexEntry(NimbleRegistryEntry entry)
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

        internal void RebuildIndex(List<NimbleRegistryEntry> entries)
        {
            Ready();
            if (entries == null)
            {
                return;
            }

            for (int index = 0; index < entries.Count; index++)
            {
                IndexEntry(entries[index]);
            }
        }

        /// <summary>
        /// Replaces all three collections with empty ones. The fields are not serialized, so the
        /// constructor must call this.
        /// </summary>
        private void Ready()
        {
            EntriesById = new Dictionary<string, NimbleRegistryEntry>(StringComparer.Ordinal);
            EntriesByPath = new Dictionary<string, NimbleRegistryEntry>(StringComparer.Ordinal);
            KnownIds = new HashSet<string>(StringComparer.Ordinal);
        }
    }
}
