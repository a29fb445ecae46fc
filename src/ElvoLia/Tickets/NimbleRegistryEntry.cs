/*
 * Plain serializable record for one registry entry, used by both file and directory registries.
 * Attributes fix the JSON property names, so renaming a field leaves the stored format unchanged.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace ElvoLia.Tickets
{
    [Serializable]
    internal class NimbleRegistryEntry
    {
        [JsonProperty("Id_NRE")]
        [SerializeField]
        internal string Id;

        [JsonProperty("FullFilePath_NRE")]
        [SerializeField]
        internal string FullFilePath;

        [JsonProperty("FileType_NRE")]
        [SerializeField]
        internal string FileType;

        [JsonProperty("AssetType_NRE")]
        [SerializeField]
        internal string AssetType;

        [JsonProperty("VirtualDataJson_NRE")]
        [SerializeField]
        internal string VirtualDataJson;

        /// <summary>
        /// Replaces a null path or type with an empty string and starts asset type and virtual data
        /// empty. The ID is kept as given and may be null.
        /// </summary>
        internal NimbleRegistryEntry(string fullFilePath, string fileType, string fileId)
        {
            FullFilePath = fullFilePath ?? string.Empty;
            FileType = fileType ?? string.Empty;
            Id = fileId;
            AssetType = string.Empty;
            VirtualDataJson = string.Empty;
        }

        /// <summary>
        /// Field-by-field copy; strings are immutable, so the copy and the original can change
        /// independently.
        /// </summary>
        internal NimbleRegistryEntry(NimbleRegistryEntry original)
        {
            FullFilePath = original.FullFilePath;
            FileType = original.FileType;
            Id = original.Id;
            AssetType = original.AssetType;
            VirtualDataJson = original.VirtualDataJson;
        }

        /// <summary>
        /// Json.NET assigns values as read, so absent properties stay null rather than becoming
        /// empty strings.
        /// </summary>
        [JsonConstructor]
        internal NimbleRegistryEntry([JsonProperty("Id_NRE")] string id, [JsonProperty("FullFilePath_NRE")] string fullFilePath,
            [JsonProperty("FileType_NRE")] string fileType,
            [JsonProperty("AssetType_NRE")] string assetType, [JsonProperty("VirtualDataJson_NRE")] string virtualDataJson)
        {
            Id = id;
            FullFilePath = fullFilePath;
            FileType = fileType;
            AssetType = assetType;
            VirtualDataJson = virtualDataJson;
        }
    }

}
