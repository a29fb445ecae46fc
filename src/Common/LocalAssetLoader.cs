/*
 * Builds NimbleAsset entries for files already on disk from a JSON list of paths. Every asset
 * shares the given id, origin, kind and option, is marked as downloaded, and carries its trimmed
 * path and a lowercased extension without the dot. ParsePathList falls back to treating the whole
 * input as one path when it is not a JSON string array or deserializes to null. NormalizePath
 * drops blank paths and paths ending in a StringTable suffix, compared case-insensitively.
 */
using System;
using System.Collections.Generic;

using Localization;
using Newtonsoft.Json;

using ElvoLia.Assets;

namespace Common
{
    internal static class LocalAssetLoader
    {
        internal static System.Collections.Generic.List<global::ElvoLia.Assets.NimbleAsset> LoadLocalAssets(string pathsJson,
                                                                      string id,
                                                                      string kind,
                                                                      string origin,
                                                                      bool option)
        {
            global::System.Collections.Generic.List<global::ElvoLia.Assets.NimbleAsset> assets = new global::System.Collections.Generic.List<NimbleAsset>();
            foreach (string rawPath in ParsePathList(pathsJson))
            {
                string path = NormalizePath(rawPath);
                if (string.IsNullOrWhiteSpace(path))
                {
                    continue;
                }

                // For " C:/x/Model.FBX " the trimmed path gives the extension "fbx". A path with
                // no extension gives an empty string.
                string extension = System.IO.Path.GetExtension(path)?.Trim().TrimStart('.').ToLowerInvariant() ?? string.Empty;
                global::ElvoLia.Assets.NimbleAsset asset = new global::ElvoLia.Assets.NimbleAsset(id, origin, kind, option, true)
                {
                    FilePath = path,
                    FileType = extension,
                    IsDownloaded = true
                };

                assets.Add(asset);
            }

            return assets;
        }

        private static System.Collections.Generic.List<string> ParsePathList(string pathsJson)
        {
            if (string.IsNullOrWhiteSpace(pathsJson))
            {
                return new global::System.Collections.Generic.List<string>();
            }

            try
            {
                global::System.Collections.Generic.List<string> paths = JsonConvert.DeserializeObject<global::System.Collections.Generic.List<string>>(pathsJson);
                if (paths != null)
                {
                    return paths;
                }
            }
            catch
            {
            }

            return new global::System.Collections.Generic.List<string>
            {
                pathsJson
            };
        }

        private static string NormalizePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }

            string trimmed = path.Trim();
            if (trimmed.EndsWith(StringTable.hH(), StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }

            return trimmed;
        }
    }
}
