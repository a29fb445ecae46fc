/*
 * Moves asset lists from the parsed response into the ticket's asset basket. Material entries
 * become textures keyed by checksum, and planned assets are added as they are, skipping null or
 * unnamed ones.
 */
using System;
using System.Collections.Generic;
using Common;
using AnimatorExport;
using ElvoLia;
using ElvoLia.Assets;
using ElvoLia.Parsing;
using ElvoLia.Tickets;

namespace TicketProcessing
{
    internal static class TicketAssetLoader
    {
        internal static void AddAssetEntries(TicketProcessData data, List<ResourceLabel> entries)
        {
            foreach (var asset in entries)
            {
                // Writes the fallback checksum back into the entry itself, so callers holding the
                // list see it, and BuildDescription can then fall back to it.
                if (string.IsNullOrWhiteSpace(asset.Checksum))
                    asset.Checksum = PathFormatter.TrimWithSuffix(asset.Key);

                var assetDescription = BuildDescription(asset);
                data.Ticket.AssetBasket.GetOrAddTexture(asset.Checksum, assetDescription, ExtensionAssetHandler.secondaryExtension);
            }
        }

        internal static void AddPlannedAssets(TicketProcessData data, List<PlannedAsset> plannedAssets)
        {
            if (plannedAssets == null || plannedAssets.Count == 0)
                return;

            foreach (var asset in plannedAssets)
            {
                if (asset == null || string.IsNullOrWhiteSpace(asset.Name))
                    continue;

                data.Ticket.AssetBasket.AddPlannedAsset(asset);
            }
        }

        private static string BuildDescription(ResourceLabel entry)
        {
            // The label comes first. Otherwise the key is used with underscores as spaces, so
            // "oak_bark" gives "oak bark" plus the material suffix, and hyphens stay as they are.
            // The checksum is used only when the key yields nothing.
            if (!string.IsNullOrWhiteSpace(entry.Label))
                return entry.Label.Trim();

            var displayName = (entry.Key ?? string.Empty)
                .Replace('_', ' ')
                .Trim();

            if (string.IsNullOrWhiteSpace(displayName))
                displayName = entry.Checksum ?? string.Empty;

            if (!string.IsNullOrWhiteSpace(displayName))
                return displayName + Localization.StringTable.MaterialDescriptionSuffix();

            return string.Empty;
        }
    }
}
