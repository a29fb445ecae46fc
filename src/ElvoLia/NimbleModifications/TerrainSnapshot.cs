/*
 * Captures a Terrain's TerrainData into plain fields and lists that serialise to JSON, and writes
 * that data back later. It stores the asset's GUID and path, heightmap and alphamap resolution,
 * layer count, size, layer asset references and the flattened height and alpha arrays.
 * CaptureFromTerrain fills a snapshot, saving any unsaved TerrainLayer as a new asset so it can be
 * referenced by path. ApplyToTerrain loads the captured asset, places a copy on the terrain and
 * hands it to ApplyToTerrainData. That method sets resolution and size first, then layers, then
 * heights and alphamaps, each guarded so one failure does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using App.AssetPaths;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.NimbleModifications
{
    using Terrain = UnityEngine.Terrain;

    /// <summary>
    /// Custom snapshot for TerrainData to preserve terrain heights, resolution,
    /// textures (TerrainLayers), and alpha maps. Stored as plain asset paths and
    /// list data so that it can be serialised to JSON.
    /// </summary>
    [Serializable]
    internal class TerrainSnapshot
    {
        #region Properties

        /// <summary>
        /// Preferred over TerrainDataPath when loading, since a GUID still resolves after the asset
        /// has been moved or renamed.
        /// </summary>
        [JsonProperty("TerrainDataGuid_TS"), SerializeField]
        internal string TerrainDataGuid;

        [JsonProperty("TerrainDataPath_TS"), SerializeField]
        internal string TerrainDataPath;

        [JsonProperty("HeightRes_TS"), SerializeField]
        internal int HeightmapResolution;

        [JsonProperty("AlphaRes_TS"), SerializeField]
        internal int AlphamapResolution;

        /// <summary>
        /// Number of alphamap channels at capture time. ApplyToTerrainData uses it to unflatten
        /// Alphas and only writes them when the target has the same layer count.
        /// </summary>
        [JsonProperty("AlphaLayers_TS"), SerializeField]
        internal int AlphamapLayers;

        /// <summary>
        /// True only when layer capture did not throw. When false, ApplyTerrainLayers leaves the
        /// target's layers untouched.
        /// </summary>
        [JsonProperty("LayersCaptured_TS"), SerializeField]
        internal bool TerrainLayersCaptured;

        /// <summary>
        /// Parallel to TerrainLayerPaths: index i in both lists describes layer i. An empty string
        /// marks a layer whose path or GUID could not be obtained.
        /// </summary>
        [JsonProperty("LayerGuids_TS"), SerializeField]
        internal List<string> TerrainLayerGuids;

        [JsonProperty("LayerPaths_TS"), SerializeField]
        internal List<string> TerrainLayerPaths;

        [JsonProperty("Size_TS"), SerializeField]
        internal Vector3 Size;

        /// <summary>
        /// Heightmap rows flattened row by row, HeightmapResolution squared entries. For example,
        /// resolution 33 gives 1089 floats.
        /// </summary>
        [JsonProperty("Heights_TS"), SerializeField]
        internal List<float> Heights;

        /// <summary>
        /// Alphamap flattened by row, then column, then layer, AlphamapResolution squared times
        /// AlphamapLayers entries. Entry (y, x, k) sits at index (y * resolution + x) * layers + k.
        /// </summary>
        [JsonProperty("Alphas_TS"), SerializeField]
        internal List<float> Alphas;

        #endregion

        internal TerrainSnapshot()
        {
            TerrainDataGuid = string.Empty;
            TerrainDataPath = string.Empty;
            HeightmapResolution = 0;
            AlphamapResolution = 0;
            AlphamapLayers = 0;
            TerrainLayersCaptured = false;
            TerrainLayerGuids = new List<string>();
            TerrainLayerPaths = new List<string>();
            Size = Vector3.zero;
            Heights = new List<float>();
            Alphas = new List<float>();
        }

        [JsonConstructor]
        internal TerrainSnapshot(
            [JsonProperty("TerrainDataGuid_TS")] string terrainDataGuid,
            [JsonProperty("TerrainDataPath_TS")] string terrainDataPath,
            [JsonProperty("HeightRes_TS")] int heightmapResolution,
            [JsonProperty("AlphaRes_TS")] int alphamapResolution,
            [JsonProperty("AlphaLayers_TS")] int alphamapLayers,
            [JsonProperty("LayersCaptured_TS")] bool terrainLayersCaptured,
            [JsonProperty("LayerGuids_TS")] List<string> terrainLayerGuids,
            [JsonProperty("LayerPaths_TS")] List<string> terrainLayerPaths,
            [JsonProperty("Size_TS")] Vector3 size,
            [JsonProperty("Heights_TS")] List<float> heights,
            [JsonProperty("Alphas_TS")] List<float> alphas)
        {
            TerrainDataGuid = terrainDataGuid;
            TerrainDataPath = terrainDataPath;
            HeightmapResolution = heightmapResolution;
            AlphamapResolution = alphamapResolution;
            AlphamapLayers = alphamapLayers;
            TerrainLayersCaptured = terrainLayersCaptured;
            // Incoming lists are copied and null lists become empty ones, so later code can rely
            // on non-null lists from this constructor.
            TerrainLayerGuids = terrainLayerGuids != null ? new List<string>(terrainLayerGuids) : new List<string>();
            TerrainLayerPaths = terrainLayerPaths != null ? new List<string>(terrainLayerPaths) : new List<string>();
            Size = size;
            Heights = heights != null ? new List<float>(heights) : new List<float>();
            Alphas = alphas != null ? new List<float>(alphas) : new List<float>();
        }

        internal TerrainSnapshot(TerrainSnapshot other)
        {
            // With a null source every field keeps its default: null strings and lists, zeros and
            // false.
            if (other == null) return;

            TerrainDataGuid = other.TerrainDataGuid;
            TerrainDataPath = other.TerrainDataPath;
            HeightmapResolution = other.HeightmapResolution;
            AlphamapResolution = other.AlphamapResolution;
            AlphamapLayers = other.AlphamapLayers;
            TerrainLayersCaptured = other.TerrainLayersCaptured;
            TerrainLayerGuids = other.TerrainLayerGuids != null ? new List<string>(other.TerrainLayerGuids) : new List<string>();
            TerrainLayerPaths = other.TerrainLayerPaths != null ? new List<string>(other.TerrainLayerPaths) : new List<string>();
            Size = other.Size;
            Heights = other.Heights != null ? new List<float>(other.Heights) : new List<float>();
            Alphas = other.Alphas != null ? new List<float>(other.Alphas) : new List<float>();
        }

        #region Capture

        internal static TerrainSnapshot CaptureFromTerrain(Terrain terrain, AssetPathManager config)
        {
            // No snapshot is produced for a missing terrain or one without TerrainData.
            if (terrain == null || terrain.terrainData == null)
            {
                return null;
            }

            TerrainData tData = terrain.terrainData;
            // An in-memory TerrainData has no asset path; the GUID is then left empty and
            // LoadTerrainData finds nothing.
            string dataPath = AssetDatabase.GetAssetPath(tData);

            TerrainSnapshot snapshot = new TerrainSnapshot
            {
                TerrainDataPath = dataPath,
                TerrainDataGuid = string.IsNullOrWhiteSpace(dataPath) ? string.Empty : AssetDatabase.AssetPathToGUID(dataPath),
                HeightmapResolution = tData.heightmapResolution,
                AlphamapResolution = tData.alphamapResolution,
                AlphamapLayers = tData.alphamapLayers,
                Size = tData.size
            };

            try
            {
                // The flag is set before capturing and reset in the catch, so it only stays true
                // when layer capture finished without throwing.
                snapshot.TerrainLayersCaptured = true;
                snapshot.TerrainLayerGuids.Clear();
                snapshot.TerrainLayerPaths.Clear();
                CaptureTerrainLayers(tData, snapshot, config);
            }
            catch (Exception ex)
            {
                Logger.LogDetail("[TerrainSnapshot Exception]: " + ex.Message);
                snapshot.TerrainLayersCaptured = false;
                snapshot.TerrainLayerGuids.Clear();
                snapshot.TerrainLayerPaths.Clear();
            }

            // Heights and alphamaps are captured in separate try blocks. A failure leaves that
            // list empty, ApplyToTerrainData skips empty lists, and the rest of the snapshot is
            // still returned.
            try
            {
                // The whole heightmap is read from the origin, so the list holds resolution by
                // resolution samples.
                FlattenHeights(tData.GetHeights(0, 0, tData.heightmapResolution, tData.heightmapResolution), snapshot.Heights);
            }
            catch (Exception ex)
            {
                Logger.LogDetail("[TerrainSnapshot Exception]: " + ex.Message);
            }

            try
            {
                FlattenAlphas(tData.GetAlphamaps(0, 0, tData.alphamapResolution, tData.alphamapResolution), snapshot.Alphas);
            }
            catch (Exception ex)
            {
                Logger.LogDetail("[TerrainSnapshot Exception]: " + ex.Message);
            }

            return snapshot;
        }

        internal TerrainData LoadTerrainData()
        {
            TerrainData? fresh = null;

            // The GUID is tried first. The stored path is the fallback when the GUID is empty,
            // unknown or does not load as TerrainData. A null result means neither worked.
            if (!string.IsNullOrWhiteSpace(TerrainDataGuid))
            {
                string? path = AssetDatabase.GUIDToAssetPath(TerrainDataGuid);
                if (!string.IsNullOrWhiteSpace(path))
                {
                    fresh = AssetDatabase.LoadAssetAtPath<TerrainData>(path);
                }
            }

            if (fresh == null && !string.IsNullOrWhiteSpace(TerrainDataPath))
            {
                fresh = AssetDatabase.LoadAssetAtPath<TerrainData>(TerrainDataPath);
            }

            return fresh;
        }

        #endregion

        #region Apply

        /// <summary>
        /// Applies captured terrain data to a real Terrain component.
        /// </summary>
        /// <remarks>
        /// When the captured <see cref="TerrainData"/> asset can be loaded, a copy of it is
        /// assigned to the terrain and its collider and the captured data is applied to that
        /// copy. Otherwise the captured data is applied to the terrain's current data.
        /// </remarks>
        internal bool ApplyToTerrain(Terrain terrain)
        {
            if (terrain == null)
            {
                return false;
            }

            TerrainData? fresh = LoadTerrainData();
            if (fresh != null)
            {
                // A copy of the loaded asset is assigned, so the writes below go to that copy
                // rather than to the asset loaded from the project.
                TerrainData instance = UnityEngine.Object.Instantiate(fresh);
                terrain.terrainData = instance;
                TerrainCollider collider = terrain.GetComponent<TerrainCollider>();
                if (collider != null)
                {
                    // The collider gets the same copy, so its shape follows the restored heights.
                    collider.terrainData = instance;
                }

                try
                {
                    ApplyToTerrainData(instance);
                }
                catch (Exception ex)
                {
                    Logger.LogDetail("[TerrainSnapshot Exception]: " + ex.Message);
                }

                // Once a copy has been assigned the terrain counts as changed, even when applying
                // the data threw or reported no change.
                return true;
            }

            // Without a loadable captured asset, the terrain's current TerrainData is written in
            // place.
            return ApplyToTerrainData(terrain.terrainData);
        }

        /// <summary>
        /// Applies captured terrain data to an already-resolved <see cref="TerrainData"/>
        /// asset — height, alphamap resolution, size, heightmap, alphamaps and texture
        /// layers.
        /// </summary>
        internal bool ApplyToTerrainData(TerrainData td)
        {
            if (td == null)
            {
                return false;
            }

            bool changed = false;

            // Resolution must be set first — SetHeights/SetAlphamaps are bounded by it.
            if (HeightmapResolution > 0 && td.heightmapResolution != HeightmapResolution)
            {
                // Resolutions below 33 are raised to 33. For example, a captured 17 is set as 33.
                td.heightmapResolution = Mathf.Max(33, HeightmapResolution);
                changed = true;
            }

            // A zero size means nothing was captured and is skipped.
            if (Size != Vector3.zero && td.size != Size)
            {
                td.size = Size;
                changed = true;
            }

            try
            {
                // Layers are applied before the alphamaps, since the target's alphamap layer count
                // follows its assigned layers and is compared with the captured layer count below.
                if (ApplyTerrainLayers(td))
                {
                    changed = true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogDetail("[TerrainSnapshot Exception]: " + ex.Message);
            }

            if (Heights != null && Heights.Count > 0)
            {
                // Unflattening uses the captured resolution. A list whose length is not that
                // resolution squared yields null, and the heights are left alone.
                float[,] hm = UnflattenHeights(Heights, HeightmapResolution, HeightmapResolution);
                if (hm != null)
                {
                    td.SetHeights(0, 0, hm);
                    changed = true;
                }
            }

            if (Alphas != null && Alphas.Count > 0 && AlphamapLayers > 0 && AlphamapResolution > 0)
            {
                try
                {
                    // The alphamap resolution is set before writing, since the arrays are sized
                    // from the captured resolution.
                    if (td.alphamapResolution != AlphamapResolution)
                    {
                        td.alphamapResolution = AlphamapResolution;
                    }

                    float[,,] maps = UnflattenAlphas(Alphas, AlphamapResolution, AlphamapResolution, AlphamapLayers);
                    // The alphamaps are written only when the captured layer count equals the
                    // target's current count. Otherwise the target keeps its existing maps.
                    if (maps != null && maps.GetLength(2) == td.alphamapLayers)
                    {
                        td.SetAlphamaps(0, 0, maps);
                        changed = true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogDetail("[TerrainSnapshot Exception]: " + ex.Message);
                }
            }

            return changed;
        }

        #endregion

        #region Terrain Layers (textures)

        /// <summary>
        /// Restores <see cref="TerrainData.terrainLayers"/> from the captured asset references.
        /// All layers must resolve; on a missing layer the whole restore is aborted so that
        /// <c>alphamapLayers</c> always matches the assigned layer count.
        /// </summary>
        private bool ApplyTerrainLayers(TerrainData td)
        {
            if (td == null || !TerrainLayersCaptured)
            {
                return false;
            }

            try
            {
                if (TerrainLayerPaths == null)
                {
                    TerrainLayerPaths = new List<string>();
                }

                if (TerrainLayerGuids == null)
                {
                    TerrainLayerGuids = new List<string>();
                }

                // The longer list sets the layer count; a missing entry in the shorter list is
                // read as an empty string. Two empty lists assign an empty layer array and count
                // as a change.
                int count = Math.Max(TerrainLayerPaths.Count, TerrainLayerGuids.Count);
                if (count == 0)
                {
                    td.terrainLayers = Array.Empty<TerrainLayer>();
                    return true;
                }

                TerrainLayer[] resolved = new TerrainLayer[count];
                for (int i = 0; i < count; i++)
                {
                    string guid = i < TerrainLayerGuids.Count ? TerrainLayerGuids[i] : string.Empty;
                    string path = i < TerrainLayerPaths.Count ? TerrainLayerPaths[i] : string.Empty;

                    // Each layer is resolved by GUID first, then by path. The first layer that
                    // resolves to nothing ends the restore without assigning any layers.
                    TerrainLayer? layer = ResolveTerrainLayer(guid, path);
                    if (layer == null)
                    {
                        Logger.LogDetail(
                            $"[TerrainSnapshot Exception]: Layer {i + 1}/{count} could not be resolved — " +
                            $"terrain layer restore skipped to avoid mismatched alphamap layer count.");
                        return false;
                    }

                    resolved[i] = layer;
                }

                // The array is assigned only after every entry resolved, so the target's layers
                // are replaced in one step or not at all.
                td.terrainLayers = resolved;
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogDetail("[TerrainSnapshot Exception]: " + ex.Message);
                return false;
            }
        }

        private static TerrainLayer? ResolveTerrainLayer(string guid, string path)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(guid))
                {
                    string? guidPath = AssetDatabase.GUIDToAssetPath(guid);
                    if (!string.IsNullOrWhiteSpace(guidPath))
                    {
                        TerrainLayer? fromGuid = AssetDatabase.LoadAssetAtPath<TerrainLayer>(guidPath);
                        if (fromGuid != null)
                        {
                            return fromGuid;
                        }
                    }
                }

                if (!string.IsNullOrWhiteSpace(path))
                {
                    // The normalised path is tried first; the raw path is tried only if
                    // normalisation changed it.
                    string canonicalPath = AssetPathManager.NormalizeAssetPath(path.Trim());
                    TerrainLayer? fromPath = AssetDatabase.LoadAssetAtPath<TerrainLayer>(canonicalPath);
                    if (fromPath == null && !string.Equals(canonicalPath, path, StringComparison.Ordinal))
                    {
                        fromPath = AssetDatabase.LoadAssetAtPath<TerrainLayer>(path);
                    }

                    // An empty GUID and an empty path both fall through to null.
                    return fromPath;
                }
            }
            catch (Exception ex)
            {
                Logger.LogDetail("[TerrainSnapshot Exception]: " + ex.Message);
            }

            return null;
        }

        private static void CaptureTerrainLayers(TerrainData td, TerrainSnapshot snapshot, AssetPathManager config)
        {
            if (td == null || snapshot == null)
            {
                return;
            }

            try
            {
                TerrainLayer[] layers = td.terrainLayers;
                if (layers == null)
                {
                    return;
                }

                // Each layer adds exactly one path and one GUID, even when a value is empty, so
                // the two lists stay index-aligned with the layers.
                foreach (var layer in layers)
                {
                    string? layerPath = GetTerrainLayerPath(layer, config);
                    snapshot.TerrainLayerPaths.Add(layerPath ?? string.Empty);
                    // The GUID is read from the path just returned, which may be a newly saved
                    // copy.
                    snapshot.TerrainLayerGuids.Add(string.IsNullOrWhiteSpace(layerPath)
                        ? string.Empty
                        : AssetDatabase.AssetPathToGUID(layerPath));
                }
            }
            catch (Exception ex)
            {
                Logger.LogDetail("[TerrainSnapshot Exception]: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the project-relative asset path for a terrain layer, saving a copy of
        /// the layer as a new asset under the snapshot folder when it has no asset path of
        /// its own.
        /// </summary>
        private static string? GetTerrainLayerPath(TerrainLayer layer, AssetPathManager config)
        {
            if (layer == null)
            {
                // A null layer slot gives an empty path and GUID; ResolveTerrainLayer then returns
                // null for it, which ends ApplyTerrainLayers' restore.
                return string.Empty;
            }

            string assetPath = string.Empty;
            try
            {
                assetPath = AssetDatabase.GetAssetPath(layer);
                if (!string.IsNullOrWhiteSpace(assetPath))
                {
                    // A layer already saved in the project is referenced where it is, and no copy
                    // is made.
                    return AssetPathManager.NormalizeSlashes(assetPath);
                }
            }
            catch (Exception ex)
            {
                Logger.LogDetail("[TerrainSnapshot Exception]: " + ex.Message);
                return string.Empty;
            }

            // No saved asset yet — store a copy of the layer as a new asset.
            try
            {
                // The snapshot folder is created on disk if needed before the copy is saved into
                // it.
                string dir = config.GetSnapshotPath();
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // A new GUID in the file name keeps names distinct. GenerateUniqueAssetPath still
                // guards against a clash with an existing asset.
                string fileName = $"{Guid.NewGuid()}_TNM.asset";
                string combinedPath = AssetPathManager.NormalizeSlashes(Path.Combine(dir, fileName));
                // The full path is converted to a project-relative one because AssetDatabase works
                // with project-relative asset paths.
                string converted = AssetPathManager.NormalizeSlashes(AssetPathManager.ToAssetPath(combinedPath));
                string uniquePath = AssetDatabase.GenerateUniqueAssetPath(converted);

                // The copy keeps the layer's name, so the saved asset shows the same name as the
                // layer.
                UnityEngine.Object? newTerrainAsset = UnityEngine.Object.Instantiate(layer);
                newTerrainAsset.name = layer.name;
                AssetDatabase.CreateAsset(newTerrainAsset, uniquePath);
                // Assets are saved at once, so the new layer exists on disk before its path is
                // returned and its GUID read.
                AssetDatabase.SaveAssets();

                return uniquePath;
            }
            catch (Exception ex)
            {
                Logger.LogDetail("[TerrainSnapshot Exception]: " + ex.Message);
                return string.Empty;
            }
        }

        #endregion

        #region Flatten helpers

        private static void FlattenHeights(float[,] src, List<float> dst)
        {
            if (src == null || dst == null)
            {
                return;
            }

            int h = src.GetLength(0);
            int w = src.GetLength(1);
            // Capacity is reserved for every sample, which avoids growing the list while
            // appending.
            dst.Capacity = h * w;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    dst.Add(src[y, x]);
                }
            }
        }

        private static float[,]? UnflattenHeights(List<float> flat, int height, int width)
        {
            // The list length must match exactly; for example, 1089 entries fit 33 by 33, and
            // anything else returns null.
            if (flat == null || flat.Count != height * width)
            {
                return null;
            }

            float[,] result = new float[height, width];
            int i = 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    result[y, x] = flat[i++];
                }
            }

            return result;
        }

        private static void FlattenAlphas(float[,,] src, List<float> dst)
        {
            if (src == null || dst == null)
            {
                return;
            }

            int h = src.GetLength(0);
            int w = src.GetLength(1);
            int l = src.GetLength(2);
            // The innermost loop runs over layers, so all channel weights of one texel are stored
            // next to each other.
            dst.Capacity = h * w * l;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    for (int k = 0; k < l; k++)
                    {
                        dst.Add(src[y, x, k]);
                    }
                }
            }
        }

        private static float[,,]? UnflattenAlphas(List<float> flat, int height, int width, int layers)
        {
            // The list length must equal height times width times layers. For example, resolution
            // 4 with 2 layers needs 32 entries, or the result is null.
            if (flat == null || flat.Count != height * width * layers)
            {
                return null;
            }

            float[,,] result = new float[height, width, layers];
            int i = 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    for (int k = 0; k < layers; k++)
                    {
                        result[y, x, k] = flat[i++];
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
