using System;
using System.Collections.Generic;
using App.Config;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ElvoLia.Interactors.Commands
{
    /// <summary>
    /// Arguments of the foliage command: the terrain by object name (blank for the first active
    /// terrain), the prefab to place and the instances in world x/z.
    /// </summary>
    [Serializable]
    internal sealed class TerrainAddFoliageInstancesPayload
    {
        [JsonProperty("terrain_name")]
        [SerializeField]
        internal string TerrainName;

        [JsonProperty("prefab_path")]
        [SerializeField]
        internal string PrefabPath;

        [JsonProperty("instances")]
        [SerializeField]
        internal List<FoliageInstanceData> Instances;
    }

    [Serializable]
    internal sealed class FoliageInstanceData
    {
        [JsonProperty("x")]
        [SerializeField]
        internal float X;

        [JsonProperty("z")]
        [SerializeField]
        internal float Z;

        [JsonProperty("rotation")]
        [SerializeField]
        internal float Rotation;

        [JsonProperty("width_scale")]
        [SerializeField]
        internal float WidthScale = 1f;

        [JsonProperty("height_scale")]
        [SerializeField]
        internal float HeightScale = 1f;
    }

    /// <summary>
    /// Adds tree instances of one prefab to a terrain. The prefab becomes a tree prototype of the
    /// terrain when it is not one yet; instances outside the terrain are skipped and counted.
    /// </summary>
    [Serializable]
    internal sealed class TerrainAddFoliageInstances : IResultProvider<object>
    {
        [JsonProperty("Payload_TAFI")]
        [SerializeField]
        internal string Payload;

        [JsonProperty("Result_TAFI")]
        [SerializeField]
        internal TerrainAddFoliageInstancesResult Result;

        [JsonProperty("ErrorMessage_TAFI")]
        [SerializeField]
        internal string ErrorMessage;

        [JsonIgnore]
        private TerrainAddFoliageInstancesPayload arguments;

        internal TerrainAddFoliageInstances(string payload)
        {
            Payload = payload ?? string.Empty;
            Result = null;
            ErrorMessage = string.Empty;
            try
            {
                arguments = JsonConvert.DeserializeObject<TerrainAddFoliageInstancesPayload>(Payload);
                if (arguments == null || string.IsNullOrWhiteSpace(arguments.PrefabPath))
                    ErrorMessage = "[ERROR] terrain.add-foliage-instances: missing prefab_path.";
            }
            catch (Exception ex)
            {
                ErrorMessage = "[ERROR] terrain.add-foliage-instances: " + ex.Message;
            }
        }

        public bool CanProcess(TicketProcessData data)
        {
            if (!string.IsNullOrEmpty(ErrorMessage))
                return false;

            UnityEngine.Terrain terrain = FindTerrain(arguments.TerrainName);
            if (terrain == null || terrain.terrainData == null)
            {
                ErrorMessage = "[ERROR] terrain.add-foliage-instances: terrain not found.";
                return false;
            }

            GameObject prefab = AssetDatabase.LoadAssetAtPath<GameObject>(arguments.PrefabPath.Trim());
            if (prefab == null)
            {
                ErrorMessage = "[ERROR] terrain.add-foliage-instances: prefab not found.";
                return false;
            }

            TerrainData terrainData = terrain.terrainData;
            var prototypes = new List<TreePrototype>(terrainData.treePrototypes ?? Array.Empty<TreePrototype>());
            int prototypeIndex = prototypes.FindIndex(p => p != null && p.prefab == prefab);
            if (prototypeIndex < 0)
            {
                prototypes.Add(new TreePrototype { prefab = prefab });
                prototypeIndex = prototypes.Count - 1;
                terrainData.treePrototypes = prototypes.ToArray();
            }

            Vector3 origin = terrain.GetPosition();
            Vector3 size = terrainData.size;
            var trees = new List<TreeInstance>(terrainData.treeInstances);
            int added = 0, skipped = 0;
            foreach (FoliageInstanceData instance in arguments.Instances ?? new List<FoliageInstanceData>())
            {
                float u = size.x > 0f && instance != null ? (instance.X - origin.x) / size.x : -1f;
                float v = size.z > 0f && instance != null ? (instance.Z - origin.z) / size.z : -1f;
                if (u < 0f || u > 1f || v < 0f || v > 1f)
                {
                    skipped++;
                    continue;
                }

                trees.Add(new TreeInstance
                {
                    position = new Vector3(u, terrainData.GetInterpolatedHeight(u, v) / Mathf.Max(0.0001f, size.y), v),
                    rotation = instance.Rotation,
                    widthScale = instance.WidthScale,
                    heightScale = instance.HeightScale,
                    prototypeIndex = prototypeIndex
                });
                added++;
            }

            terrainData.treeInstances = trees.ToArray();
            terrain.Flush();

            Result = new TerrainAddFoliageInstancesResult
            {
                Message = "Added " + added + " foliage instances.",
                TerrainName = terrain.gameObject.name,
                AddedCount = added,
                SkippedCount = skipped
            };
            return true;
        }

        public string GetName() => string.IsNullOrEmpty(ErrorMessage) ? "terrain.add-foliage-instances" : ErrorMessage;

        public object GetResult() => Result;

        private static UnityEngine.Terrain FindTerrain(string name)
        {
            foreach (UnityEngine.Terrain terrain in UnityEngine.Terrain.activeTerrains)
            {
                if (string.IsNullOrWhiteSpace(name) ||
                    string.Equals(terrain.gameObject.name, name.Trim(), StringComparison.OrdinalIgnoreCase))
                    return terrain;
            }

            return null;
        }
    }
}
