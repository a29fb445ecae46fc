/*
 * Adds terrain texture entries to a ticket's asset basket. ImportTerrainTextures parses a terrain
 * assignment from the asset path and skips layers whose texture reference passes
 * IsTextureAssetPath or names an entry accepted by IsRegisteredTexture. Every other layer is added
 * once per case-insensitive name.
 */
using System;
using System.Collections.Generic;
using ElvoLia;
using ElvoLia.NimbleModifications;
using ElvoLia.Tickets;
using App.Config;
using Localization;

namespace AnimatorExport
{
    internal static class TerrainTextureImporter
    {
        internal static void ImportTerrainTextures(TicketProcessData data, string terrainAssetPath)
        {
            if (data.Ticket.AssetBasket == null || string.IsNullOrWhiteSpace(terrainAssetPath))
                return;

            try
            {
                // A null assignment ends the import without logging.
                TerrainAssignment? assignment =
                    TerrainAssignmentFactory.Parse(null, data.Ticket?.registry, terrainAssetPath);
                if (assignment == null)
                    return;

                if (assignment.Textures != null && assignment.Textures.Count > 0)
                {
                    HashSet<string> seenNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    foreach (NimbleTexture? texture in assignment.Textures)
                    {
                        TerrainTextureLayerInfo? info = texture?.LayerInfo;
                        if (info == null)
                            continue;

                        string? texturePath = info.TextureAsset?.Trim();
                        // References that match the asset-path form, or that name a registry entry
                        // of the checked file type, are skipped; only the remaining ones become
                        // basket textures.
                        if (IsTextureAssetPath(texturePath))
                            continue;
                        if (IsRegisteredTexture(data.Ticket?.registry, texturePath))
                            continue;

                        // The name falls back from the texture reference to Name, then to
                        // Description, and is trimmed. Because the dedupe ignores case, "Rock" and
                        // " rock" add a single entry.
                        string? textureName = info.TextureAsset;
                        if (string.IsNullOrWhiteSpace(textureName))
                            textureName = info.Name;
                        if (string.IsNullOrWhiteSpace(textureName))
                            textureName = info.Description;
                        textureName = textureName?.Trim();

                        if (string.IsNullOrWhiteSpace(textureName) || !seenNames.Add(textureName))
                            continue;

                        // The description falls back to the chosen name when blank.
                        string description = !string.IsNullOrWhiteSpace(info.Description)
                            ? info.Description
                            : textureName;
                        data.Ticket.AssetBasket.GetOrAddTexture(textureName, description,
                            ExtensionAssetHandler.secondaryExtension);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing, registry lookup or the basket is logged and ends the
                // loop; textures added before it stay in the basket.
                TicketProcessing.Logger.LogDetail(string.Format(StringTable.XQ(), ex));
            }
        }

        /// <summary>
        /// Returns true only for a trimmed path that starts and ends with the string-table markers
        /// and contains a colon; blank input gives false.
        /// </summary>
        internal static bool IsTextureAssetPath(string? path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;

            string trimmed = path.Trim();
            return trimmed.StartsWith(StringTable.hD(), StringComparison.Ordinal)
                   && trimmed.EndsWith(StringTable.Cj(), StringComparison.Ordinal)
                   && trimmed.IndexOf(':') >= 0;
        }

        internal static bool IsRegisteredTexture(NimbleRegistry? registry, string? path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;

            NimbleRegistryEntry? entry = registry.GetFileById(path.Trim());
            if (entry == null)
                return false;

            // The entry's file type is trimmed of spaces and leading dots and compared
            // case-insensitively, so a type stored with a leading dot still matches.
            return string.Equals(entry.FileType?.Trim().TrimStart('.'), StringTable.TG(),
                StringComparison.OrdinalIgnoreCase);
        }
    }
}
