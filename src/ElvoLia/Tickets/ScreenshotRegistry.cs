using System;
using System.Collections.Generic;
using ElvoLia.Interactors.Commands;
using Newtonsoft.Json;

namespace ElvoLia.Tickets
{
    /// <summary>
    /// Camera frames of the screenshots taken in a ticket, by screenshot id. Frames are copied in
    /// and out, so callers never share one with the registry.
    /// </summary>
    [Serializable]
    internal sealed class ScreenshotRegistry
    {
        [JsonProperty("Entries_SR")]
        [UnityEngine.SerializeField]
        internal List<ScreenshotRegistryEntry> Entries;

        internal ScreenshotRegistry()
        {
            Entries = new List<ScreenshotRegistryEntry>();
        }

        internal ScreenshotRegistry(ScreenshotRegistry other)
        {
            Entries = new List<ScreenshotRegistryEntry>();
            if (other?.Entries == null)
            {
                return;
            }

            for (int i = 0; i < other.Entries.Count; i++)
            {
                if (other.Entries[i] != null)
                {
                    Entries.Add(new ScreenshotRegistryEntry(other.Entries[i].Id, other.Entries[i].Frame));
                }
            }
        }

        /// <summary>
        /// Saving under an id that is already present replaces that entry's frame.
        /// </summary>
        internal void Save(string id, ScreenshotCameraFrame frame)
        {
            Entries ??= new List<ScreenshotRegistryEntry>();
            for (int i = 0; i < Entries.Count; i++)
            {
                if (Entries[i] != null && string.Equals(Entries[i].Id, id, StringComparison.Ordinal))
                {
                    Entries[i] = new ScreenshotRegistryEntry(id, frame);
                    return;
                }
            }

            Entries.Add(new ScreenshotRegistryEntry(id, frame));
        }

        internal bool TryLoad(string id, out ScreenshotCameraFrame frame)
        {
            frame = null;
            if (Entries == null)
            {
                return false;
            }

            for (int i = 0; i < Entries.Count; i++)
            {
                if (Entries[i] != null && string.Equals(Entries[i].Id, id, StringComparison.Ordinal))
                {
                    frame = new ScreenshotCameraFrame(Entries[i].Frame);
                    return true;
                }
            }

            return false;
        }

        internal void Clear()
        {
            Entries ??= new List<ScreenshotRegistryEntry>();
            Entries.Clear();
        }
    }

    [Serializable]
    internal sealed class ScreenshotRegistryEntry
    {
        [JsonProperty("Id_SRE")]
        [UnityEngine.SerializeField]
        internal string Id;

        [JsonProperty("Frame_SRE")]
        [UnityEngine.SerializeField]
        internal ScreenshotCameraFrame Frame;

        [JsonConstructor]
        internal ScreenshotRegistryEntry([JsonProperty("Id_SRE")] string id, [JsonProperty("Frame_SRE")] ScreenshotCameraFrame frame)
        {
            Id = id ?? string.Empty;
            Frame = new ScreenshotCameraFrame(frame);
        }
    }
}
