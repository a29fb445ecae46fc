/*
 * Turns the asset library of a parsed builder output into two lists: material entries as
 * ResourceLabel items and visual 3D models as PlannedAsset items. Both methods name each asset the
 * same way. They take the value's Id if it has text, otherwise the dictionary key, then trim it,
 * skip it when blank, and keep it only the first time a name appears, ignoring case. A null
 * output, library or dictionary gives an empty list. Model entries without a description get one
 * built from their name.
 */
using System;
using System.Collections.Generic;
using Common;
using ElvoLia;
using ElvoLia.Parsing;

namespace TicketProcessing
{
    internal static class AssetListBuilder
    {
        internal static List<ResourceLabel> ExtractMaterialEntries(UnifiedBuilderOutputContentsDto contents)
        {
            var assets = new List<ResourceLabel>();
            Dictionary<string, ElvoLia.WebDataTypes.UnifiedDownloadMaterialDto> materials = contents?.AssetClassLibrary?.Materials;
            if (materials == null || materials.Count == 0)
                return assets;

            // Case-insensitive, so keys "Crate" and "crate" yield one entry, and whichever the
            // dictionary enumerates first wins.
            var seenAssetNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var entry in materials)
            {
                var material = entry.Value;
                // A null material still produces an entry, named by its key and with a null
                // description and source step.
                var assetName = material?.Id;
                if (string.IsNullOrWhiteSpace(assetName))
                    assetName = entry.Key;

                assetName = assetName?.Trim();
                if (string.IsNullOrWhiteSpace(assetName))
                    continue;

                if (!seenAssetNames.Add(assetName))
                    continue;

                assets.Add(
                    new ResourceLabel(
                        assetName,
                        material?.Description,
                        material?.SourceStep
                    )
                );
            }

            return assets;
        }

        internal static List<PlannedAsset> ExtractVisualAssets(UnifiedBuilderOutputContentsDto contents)
        {
            var plannedAssets = new List<PlannedAsset>();
            Dictionary<string, UnifiedBuilderVisual3DModelDto> modelAssets = contents?.AssetClassLibrary?.Visual3DModels;
            if (modelAssets == null || modelAssets.Count == 0)
                return plannedAssets;

            var seenAssetNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var entry in modelAssets)
            {
                var visual3DModel = entry.Value;
                var assetName = visual3DModel?.Id;
                if (string.IsNullOrWhiteSpace(assetName))
                    assetName = entry.Key;

                assetName = assetName?.Trim();
                if (string.IsNullOrWhiteSpace(assetName))
                    continue;

                if (!seenAssetNames.Add(assetName))
                    continue;

                plannedAssets.Add(
                    new PlannedAsset
                    {
                        Name = assetName,
                        Description = BuildDescription(assetName, visual3DModel?.Description),
                        AssetType = Localization.StringTable.Visual3DModelAssetType(),
                        IsCharacter = false
                    }
                );
            }

            return plannedAssets;
        }

        private static string BuildDescription(string assetName, string providedDescription)
        {
            // A supplied description wins after trimming. Otherwise the name becomes words, so
            // "rusty-metal_panel" gives "rusty metal panel" plus the localized model suffix. A
            // name that is blank after this gives an empty string with no suffix.
            if (!string.IsNullOrWhiteSpace(providedDescription))
                return providedDescription.Trim();

            var normalized = (assetName ?? string.Empty)
                .Replace('_', ' ')
                .Replace('-', ' ')
                .Trim();

            if (string.IsNullOrWhiteSpace(normalized))
                return string.Empty;

            return normalized + Localization.StringTable.ModelDescriptionSuffix();
        }
    }
}
