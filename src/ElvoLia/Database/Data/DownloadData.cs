/*
 * Describes one pending asset download by asset ID and URL, with the URL stored under the JSON key
 * "URL". DownloadTask is runtime-only: JSON skips it and the copy constructor does not carry it,
 * so copied or reloaded entries start with no task.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace ElvoLia.Database.Data
{
    [Serializable]
    internal class DownloadData
    {
        [JsonProperty("AssetID")]
        [SerializeField]
        internal string AssetID;
        [JsonProperty("URL")]
        [SerializeField]
        internal string AssetDownloadURL;

        [JsonIgnore]
        internal Task DownloadTask;

        internal DownloadData() { }

        internal DownloadData(DownloadData other)
        {
            if (other == null)
            {
                return;
            }

            AssetID = other.AssetID;
            AssetDownloadURL = other.AssetDownloadURL;
        }

        [JsonConstructor]
        internal DownloadData([JsonProperty("AssetID")] string assetID, [JsonProperty("URL")] string assetDownloadURL)
        {
            AssetID = assetID;
            AssetDownloadURL = assetDownloadURL;
        }
    }
}
