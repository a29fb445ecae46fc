/*
 * Serializable data holders for planned assets, meshes and audio clips, with fields marked for
 * Unity serialization.
 */
using System;

namespace ElvoLia.Parsing
{
    [Serializable]
    internal class PlannedAsset
    {
        [UnityEngine.SerializeField] internal string Name;
        [UnityEngine.SerializeField] internal string Description;
        [UnityEngine.SerializeField] internal string AssetType;
        [UnityEngine.SerializeField] internal bool IsCharacter;
    }

    [Serializable]
    internal class PlannedMesh
    {
        /// <summary>
        /// Defaults keep Name and Description non-null when a plan gives no description; IsMinor
        /// comes from the heading the mesh was listed under.
        /// </summary>
        [UnityEngine.SerializeField] internal string Name = string.Empty;
        [UnityEngine.SerializeField] internal string Description = string.Empty;
        [UnityEngine.SerializeField] internal bool IsCharacter;
        [UnityEngine.SerializeField] internal bool IsMinor;
    }

    [Serializable]
    internal class PlannedAudioClip
    {
        [UnityEngine.SerializeField] internal string Name = string.Empty;
        [UnityEngine.SerializeField] internal string Description = string.Empty;
    }
}
