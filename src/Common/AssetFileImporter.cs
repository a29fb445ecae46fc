/*
 * Saves downloaded asset bytes into the project's asset folders and turns file extensions into
 * folder names, search names and asset kinds, all through ProviderRegistry. SaveBytesWithHint
 * normalizes the extension and builds a sanitized file name. It asks the registry for a base
 * folder, writes the file, and queues a forced AssetDatabase import. ResolveDirectory,
 * ResolveSearchPath and MapExtensionToKind share WarnIfResolvedAssetTypeChanged, which logs a note
 * when the resolved value differs from the caller's input. AddPlannedAssets separately registers
 * planned meshes and audio clips in an AssetBasket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.AssetPaths;
using Localization;
using ElvoLia.Assets;
using ElvoLia.Parsing;
using TicketProcessing;
using UnityEditor;


namespace Common {
    internal static class AssetFileImporter {

        /// <summary>
        /// Null lists and null entries are skipped. A mesh is added only when IsMinor is true and
        /// its description is non-empty. The mesh check uses IsNullOrEmpty, so a whitespace-only
        /// mesh description still passes, while audio uses IsNullOrWhiteSpace. Audio clips are
        /// always added with false as the last argument, whereas meshes pass their IsCharacter
        /// value.
        /// </summary>
        internal static void AddPlannedAssets(AssetBasket assetBasket,
            List<PlannedMesh> meshes, List<PlannedAudioClip> audioClips)
        {
            if (meshes != null) {
                foreach (var mesh in meshes) {
                    if (mesh == null) {
                        continue;
                    }

                    if (string.IsNullOrEmpty(mesh.Description) || !mesh.IsMinor) {
                        continue;
                    }

                    assetBasket.GetOrAddAsset(
                        mesh.Name,
                        mesh.Description,
                        StringTable.ca(),
                        mesh.IsCharacter
                    );
                }
            }

            // A null audio list ends the method here, after any meshes have already been added.
            if (audioClips == null) {
                return;
            }

            foreach (var audio in audioClips) {
                if (audio == null) {
                    continue;
                }

                if (string.IsNullOrWhiteSpace(audio.Description)) {
                    continue;
                }

                assetBasket.GetOrAddAsset(
                    audio.Name,
                    audio.Description,
                    StringTable.Hn(),
                    false 
                );
            }
        }

        /// <summary>
        /// Same as SaveBytesWithHint with no name hint, so a blank strPath falls straight back to a
        /// new GUID.
        /// </summary>
        internal static string SaveBytes(AssetPathManager paths, byte[] dat, string strPath,
            string assFileType)
        {
            return SaveBytesWithHint(paths, dat, strPath, assFileType, null);
        }

        /// <summary>
        /// Returns string.Empty for null or zero-length data or a blank normalized extension, and
        /// writes nothing in those cases. The name comes from strPath, else assetNameHint, else a
        /// fresh GUID, and is then sanitized.
        /// </summary>
        internal static string SaveBytesWithHint(AssetPathManager paths, byte[] dat, string strPath,
            string assFileType, string assetNameHint)
        {
            if (dat == null || dat.Length == 0)
                return string.Empty;

            var resolvedAssetType = AssetPathManager.NormalizeExtension(assFileType);
            if (string.IsNullOrWhiteSpace(resolvedAssetType))
                return string.Empty;

            var sanitizedPath = SanitizeFileName(!string.IsNullOrWhiteSpace(strPath)
                ? strPath
                : !string.IsNullOrWhiteSpace(assetNameHint) ? assetNameHint : Guid.NewGuid().ToString());

            var basePath = ProviderRegistry.ResolveProviderPath(paths, resolvedAssetType);
            // For the extension matching StringTable.Ho(), each save gets its own subfolder named
            // after the sanitized name. GetUniquePath makes that subfolder distinct from existing
            // ones.
            if (string.Equals(resolvedAssetType, StringTable.Ho(), StringComparison.OrdinalIgnoreCase)) {
                basePath = AssetPathManager.NormalizeSlashes(Path.Combine(basePath, sanitizedPath));
                basePath = AssetPathManager.GetUniquePath(basePath, 0);
            }

            var fileName = sanitizedPath + StringTable.HP() + resolvedAssetType;
            var finalPath = AssetPathManager.NormalizeSlashes(Path.Combine(basePath, fileName));
            // When FindFileInDirectory reports an existing file for this name, the write goes to
            // the path it returned instead of the composed one.
            var existingPath = AssetPathManager.FindFileInDirectory(basePath, fileName);
            if (!string.IsNullOrWhiteSpace(existingPath)) {
                finalPath = AssetPathManager.NormalizeSlashes(existingPath);
            }

            // CreateDirectory does nothing if the folder already exists, and it must run before
            // WriteAllBytes, which fails on a missing directory.
            Directory.CreateDirectory(basePath);
            File.WriteAllBytes(finalPath, dat);
            var processedPath = AssetPathManager.ToAssetPath(finalPath);

            // The import runs later through EditorApplication.delayCall, so the path returned
            // below may not be imported yet when the caller receives it.
            EditorApplication.delayCall += () =>
                AssetDatabase.ImportAsset(processedPath, ImportAssetOptions.ForceUpdate);

            return processedPath;
        }

        /// <summary>
        /// A blank or unnormalizable type returns the normalized value unchanged, without a
        /// provider lookup. Otherwise the provider's Title is returned, or the normalized extension
        /// if the title is null. A difference introduced by normalization alone is enough to
        /// trigger the note.
        /// </summary>
        internal static string ResolveDirectory(string assetType) {
            var requestedAssetType = assetType ?? string.Empty;
            var normalizedAssetType = AssetPathManager.NormalizeExtension(assetType);
            var result = string.IsNullOrWhiteSpace(normalizedAssetType)
                ? normalizedAssetType
                : ProviderRegistry.ResolvePath(normalizedAssetType);
            WarnIfResolvedAssetTypeChanged(requestedAssetType, result, StringTable.Hp());
            return result;
        }

        /// <summary>
        /// Only IsValid is consulted, so this can return false for a type that FindProvider would
        /// still match through its IsKnown fallback.
        /// </summary>
        internal static bool IsKnownProvider(string assetType) {
            return ProviderRegistry.HasProvider(AssetPathManager.NormalizeExtension(assetType));
        }

        /// <summary>
        /// Works like ResolveDirectory but returns the provider's Description instead of its Title.
        /// </summary>
        internal static string ResolveSearchPath(string assetType) {
            var requestedAssetType = assetType ?? string.Empty;
            var normalizedAssetType = AssetPathManager.NormalizeExtension(assetType);
            var result = string.IsNullOrWhiteSpace(normalizedAssetType)
                ? normalizedAssetType
                : ProviderRegistry.ResolveName(normalizedAssetType);
            WarnIfResolvedAssetTypeChanged(requestedAssetType, result, StringTable.HQ());
            return result;
        }
        
        /// <summary>
        /// Matches use ==, which is an ordinal, case-sensitive comparison against the normalized
        /// extension. The first group that matches decides which GlobalState text is returned. An
        /// unlisted extension yields null, and a blank one returns null before any warning.
        /// </summary>
        internal static string MapExtensionToKind(string extension, bool warn = true) {
            var assetType = extension ?? string.Empty;
            var normalizedAssetType = AssetPathManager.NormalizeExtension(extension);
            if (string.IsNullOrWhiteSpace(normalizedAssetType)) {
                return null;
            }

            string result;
            if (normalizedAssetType == StringTable.Hq() || normalizedAssetType == StringTable.HR() ||
                normalizedAssetType == StringTable.Hr() || normalizedAssetType == StringTable.HS() ||
                normalizedAssetType == StringTable.Hs() || normalizedAssetType == StringTable.HT() ||
                normalizedAssetType == StringTable.Ht()) {
                result = GlobalState.Text30;
            }
            else if (normalizedAssetType == StringTable.HU() || normalizedAssetType == StringTable.Hu()) {
                result = GlobalState.Text28;
            }
            else if (normalizedAssetType == StringTable.cv() || normalizedAssetType == StringTable.HV() ||
                     normalizedAssetType == StringTable.Hv()) {
                result = GlobalState.Text29;
            }
            else if (normalizedAssetType == StringTable.HW() || normalizedAssetType == StringTable.Hw() ||
                     normalizedAssetType == StringTable.HX() || normalizedAssetType == StringTable.Hx() ||
                     normalizedAssetType == StringTable.HY() || normalizedAssetType == StringTable.Hy() ||
                     normalizedAssetType == StringTable.Ew() || normalizedAssetType == StringTable.HZ() ||
                     normalizedAssetType == StringTable.Hz()) {
                result = GlobalState.Text31;
            }
            else {
                result = null;
            }

            if (warn) {
                WarnIfResolvedAssetTypeChanged(assetType, result, StringTable.hA());
            }

            return result;
        }

        /// <summary>
        /// The name must not be null, because Select on a null string throws. Each invalid
        /// file-name character becomes '_', so "a/b" becomes "a_b". A whitespace-only result is
        /// replaced by StringTable.ha().
        /// </summary>
        internal static string SanitizeFileName(string name)
        {
            var invalid = Path.GetInvalidFileNameChars();
            var sanitized = new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            return string.IsNullOrWhiteSpace(sanitized) ? StringTable.ha() : sanitized;
        }

        /// <summary>
        /// Nothing is logged when either value is blank or the two are ordinally identical.
        /// Otherwise one note records the context, the requested value and the resolved value.
        /// </summary>
        private static void WarnIfResolvedAssetTypeChanged(string requestedAssetType, string resolvedAssetType,
            string context) {
            if (string.IsNullOrWhiteSpace(requestedAssetType) || string.IsNullOrWhiteSpace(resolvedAssetType)) {
                return;
            }

            if (string.Equals(requestedAssetType, resolvedAssetType, StringComparison.Ordinal)) {
                return;
            }

            Logger.LogNote(StringTable.hB() + context + StringTable.hb() + requestedAssetType +
                           StringTable.hC() + resolvedAssetType + StringTable.bH());
        }
    }
}
