/*
 * Turns JSON search responses into NimbleAsset and NimbleTextureAsset lists. ParseAssetSearch
 * expects a JSON array. ParseTextureSearch accepts an array, a single object, or either one
 * wrapped in a JSON string. Blank input, a JsonException, or no usable entries all give an empty
 * list rather than null. Texture results are summarized to the log through LogParsedTextures, and
 * asset results have their type fields normalized.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Localization;
using Newtonsoft.Json;

using ElvoLia.Assets;
using ElvoLia.WebDataTypes;

namespace Common
{
    internal static class AssetSearchParser
    {
        internal static global::System.Collections.Generic.List<global::ElvoLia.Assets.NimbleAsset> ParseAssetSearch(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return new global::System.Collections.Generic.List<NimbleAsset>();
            }

            global::System.Collections.Generic.List<global::ElvoLia.WebDataTypes.AssetSearchResult> results;
            try
            {
                // Only JsonException is caught, so any other exception from deserialization
                // propagates to the caller.
                results = JsonConvert.DeserializeObject<global::System.Collections.Generic.List<AssetSearchResult>>(json);
            }
            catch (JsonException)
            {
                return new global::System.Collections.Generic.List<NimbleAsset>();
            }

            if (results == null || results.Count == 0)
            {
                return new global::System.Collections.Generic.List<NimbleAsset>();
            }

            global::System.Collections.Generic.List<global::ElvoLia.Assets.NimbleAsset> assets = new global::System.Collections.Generic.List<NimbleAsset>(results.Count);
            foreach (AssetSearchResult result in results)
            {
                // An entry is dropped when it is null, has a blank Id, or converts to an asset
                // that is null or has a blank QueryID.
                if (result == null || string.IsNullOrWhiteSpace(result.Id))
                {
                    continue;
                }

                global::ElvoLia.Assets.NimbleAsset asset = result.ToNimbleAsset(false);
                if (asset == null || string.IsNullOrWhiteSpace(asset.QueryID))
                {
                    continue;
                }

                assets.Add(asset);
            }

            if (assets.Count <= 0)
            {
                return assets;
            }

            NormalizeAssetTypes(assets);
            return assets;
        }

        internal static System.Collections.Generic.List<NimbleTextureAsset> ParseTextureSearch(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return new global::System.Collections.Generic.List<NimbleTextureAsset>();
            }

            string trimmed = json.Trim();
            // When the trimmed text starts and ends with the same StringTable marker, the payload
            // is treated as a JSON-encoded string and deserialized once to unwrap the inner JSON.
            // If the unwrap fails, an empty list is returned.
            if (trimmed.StartsWith(StringTable.hc(), StringComparison.Ordinal) && trimmed.EndsWith(StringTable.hc(), StringComparison.Ordinal))
            {
                try
                {
                    json = JsonConvert.DeserializeObject<string>(json);
                    trimmed = json?.Trim() ?? string.Empty;
                }
                catch (JsonException)
                {
                    return new global::System.Collections.Generic.List<NimbleTextureAsset>();
                }
            }

            global::System.Collections.Generic.List<global::ElvoLia.WebDataTypes.TextureSearchResult> resultList = null;
            global::ElvoLia.WebDataTypes.TextureSearchResult singleResult = null;

            try
            {
                // A leading StringTable marker selects list parsing. Any other text is parsed as a
                // single TextureSearchResult.
                if (trimmed.StartsWith(StringTable.hD(), StringComparison.Ordinal))
                {
                    resultList = JsonConvert.DeserializeObject<global::System.Collections.Generic.List<global::ElvoLia.WebDataTypes.TextureSearchResult>>(json);
                }
                else
                {
                    singleResult = JsonConvert.DeserializeObject<global::ElvoLia.WebDataTypes.TextureSearchResult>(json);
                }
            }
            catch (JsonException ex)
            {
                // The log entry includes the parser message and at most 160 characters of the
                // trimmed input.
                global::TicketProcessing.Logger.LogFlagged(StringTable.hd() + ex.Message + StringTable.hE() + Truncate(trimmed, 160) + StringTable.Ci(), false);
                return new global::System.Collections.Generic.List<global::ElvoLia.Assets.NimbleTextureAsset>();
            }

            if (resultList != null)
            {
                // Entries are filtered both before and after conversion, so an entry survives only
                // if its converted asset also has at least one texture.
                global::System.Collections.Generic.List<global::ElvoLia.Assets.NimbleTextureAsset> textures = resultList.Where(c => c != null && c.Textures != null && c.Textures.Count > 0)
                                    .Select(c => c.ToNimbleTextureAsset())
                                    .Where(c => c != null && c.Textures != null && c.Textures.Count > 0)
                                    .ToList();

                LogParsedTextures(textures);
                return textures ?? new global::System.Collections.Generic.List<global::ElvoLia.Assets.NimbleTextureAsset>();
            }

            // A single result without textures gives an empty list, and LogParsedTextures is not
            // called for it.
            if (singleResult == null || singleResult.Textures == null || singleResult.Textures.Count == 0)
            {
                return new global::System.Collections.Generic.List<global::ElvoLia.Assets.NimbleTextureAsset>();
            }

            global::System.Collections.Generic.List<global::ElvoLia.Assets.NimbleTextureAsset> single = new global::System.Collections.Generic.List<NimbleTextureAsset>
            {
                singleResult.ToNimbleTextureAsset()
            };

            LogParsedTextures(single);
            return single;
        }

        private static void NormalizeAssetTypes(global::System.Collections.Generic.List<global::ElvoLia.Assets.NimbleAsset> assets)
        {
            // Runs only on a non-empty list and rewrites AssetType and FileType in place. Blank
            // values are left untouched rather than normalized.
            for (int index = 0; index < assets.Count; index++)
            {
                global::ElvoLia.Assets.NimbleAsset asset = assets[index];
                if (asset == null)
                {
                    continue;
                }

                if (!string.IsNullOrWhiteSpace(asset.AssetType))
                {
                    asset.AssetType = global::App.AssetPaths.AssetPathManager.NormalizeExtension(asset.AssetType);
                }

                if (!string.IsNullOrWhiteSpace(asset.FileType))
                {
                    asset.FileType = global::App.AssetPaths.AssetPathManager.NormalizeExtension(asset.FileType);
                }

                assets[index] = asset;
            }
        }

        private static void LogParsedTextures(global::System.Collections.Generic.IReadOnlyList<global::ElvoLia.Assets.NimbleTextureAsset> assets)
        {
            if (assets == null || assets.Count == 0)
            {
                global::TicketProcessing.Logger.LogFlagged(StringTable.he(), false);
                return;
            }

            // Each asset becomes its Id, or a placeholder when the Id is blank, joined by a
            // separator to its non-blank texture types, or a placeholder when there are none. For
            // example, Id "a1" with types "albedo" and "normal" yields "a1", a separator, then
            // "albedo" and "normal" joined.
            global::System.Collections.Generic.List<string> summaries = assets.Select(c =>
            {
                string id = string.IsNullOrWhiteSpace(c?.Id) ? StringTable.aAZ() : c.Id;
                global::System.Collections.Generic.List<string> types = c?.Textures?.Where(map => map != null && !string.IsNullOrWhiteSpace(map.TextureType))
                                                       .Select(map => map.TextureType)
                                                       .ToList() ?? new global::System.Collections.Generic.List<string>();
                string joined = types.Count > 0 ? string.Join(StringTable.Qa(), types) : StringTable.aAz();

                return id + StringTable.KP() + joined;
            }).ToList();

            global::TicketProcessing.Logger.LogFlagged(string.Format(StringTable.hF(), assets.Count, string.Join(StringTable.hf(), summaries)), false);
        }

        /// <summary>
        /// Null becomes empty, and blank or short text is returned as is. Longer text is cut to
        /// maxLength characters plus a StringTable suffix, so a 200-character input with a limit of
        /// 160 keeps its first 160 characters.
        /// </summary>
        private static string Truncate(string text, int maxLength)
        {
            if (string.IsNullOrWhiteSpace(text) || text.Length <= maxLength)
            {
                return text ?? string.Empty;
            }

            return text.Substring(0, maxLength) + StringTable.hG();
        }
    }
}
