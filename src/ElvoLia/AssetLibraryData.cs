/*
 * Keeps placer settings per GameObject in a dictionary that Unity serializes with this object.
 * GetPlacerSettings creates and stores a default entry on first lookup. SetPlacerSettings adds a
 * new entry or replaces an existing one.
 */
using System;
using ElvoLia.UI;
using UnityEditor;
using UnityEngine;

namespace ElvoLia
{
    [Serializable]
    class AssetLibraryData
    {
        [SerializeField]
        SerializableDictionary<GameObject, AssetPlacerSettingsData> assetPlacerDatas = new SerializableDictionary<GameObject, AssetPlacerSettingsData>();

        /// <summary>
        /// Lookup has a side effect: an asset without an entry gets a new default instance stored
        /// for it, so later calls return that same instance.
        /// </summary>
        internal AssetPlacerSettingsData GetPlacerSettings(GameObject asset)
        {
            if(!assetPlacerDatas.TryGetValue(asset, out AssetPlacerSettingsData apsData))
            {
                apsData = new AssetPlacerSettingsData();
                assetPlacerDatas.Add(asset, apsData);
            }

            return apsData;
        }

        /// <summary>
        /// Both branches end with asset mapped to apsData. Add is used only when the key is absent,
        /// and the indexer overwrites an existing mapping.
        /// </summary>
        internal void SetPlacerSettings(GameObject asset, AssetPlacerSettingsData apsData)
        {
            if (!assetPlacerDatas.ContainsKey(asset))
            {
                assetPlacerDatas.Add(asset, apsData);
                return;
            }

            assetPlacerDatas[asset] = apsData;
        }
    }
}
