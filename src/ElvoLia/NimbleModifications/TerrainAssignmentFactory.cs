using System.Linq;
using App.AssetPaths;
using ElvoLia.Assets;
using ElvoLia.Tickets;
using Newtonsoft.Json;

namespace ElvoLia.NimbleModifications
{
    /// <summary>
    /// Reads the terrain generator's output into a TerrainAssignment and points its texture layers
    /// at the files the job knows.
    /// </summary>
    internal static class TerrainAssignmentFactory
    {
        /// <summary>
        /// Returns null for blank input. A layer whose TextureAsset names a registry entry takes
        /// that entry's file; otherwise a texture of the basket with that name (or the layer's
        /// name) gives its imported base-colour map, or its first imported map that is not a
        /// normal map. Layers that match neither keep the path they came with.
        /// </summary>
        internal static TerrainAssignment Parse(AssetBasket basket, NimbleRegistry registry, string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return null;

            TerrainAssignment assignment = JsonConvert.DeserializeObject<TerrainAssignment>(json);
            if (assignment?.Textures == null)
                return assignment;

            foreach (NimbleTexture texture in assignment.Textures)
            {
                TerrainTextureLayerInfo info = texture?.LayerInfo;
                if (info == null)
                    continue;

                string id = info.TextureAsset?.Trim();
                NimbleRegistryEntry entry = string.IsNullOrWhiteSpace(id) ? null : registry?.GetFileById(id);
                if (!string.IsNullOrWhiteSpace(entry?.FullFilePath))
                {
                    texture.Path = AssetPathManager.NormalizeSlashes(AssetPathManager.ToAssetPath(entry.FullFilePath));
                    continue;
                }

                NimbleTextureAsset basketTexture = basket?.FindTexture(id) ?? basket?.FindTexture(info.Name);
                var maps = basketTexture?.Textures?
                    .Where(map => map != null && map.IsImported && !string.IsNullOrWhiteSpace(map.FilePath))
                    .ToList();
                if (maps == null || maps.Count == 0)
                    continue;

                var baseMap = Common.MaterialTextureSync.FindBaseColorTexture(maps);
                if (baseMap == null)
                    continue;
                texture.Path = AssetPathManager.NormalizeAssetPath(baseMap.FilePath);
            }

            return assignment;
        }
    }
}
