/*
 * Links the material entries of a ticket to Unity material assets and their textures. For each
 * holder in MaterialDataHolders it settles a file key and checksum, and records the imported
 * texture maps from the ticket's asset basket in the NimbleRegistry. Those registry ids are built
 * from the checksum and a slot name, and the textures are then loaded back through them. Each
 * holder then gets a .mat asset in the backup folder, found or newly made with the shader of
 * Unity's default primitive material. That material receives the textures on whichever known
 * shader properties exist, plus matching keywords. Registration must precede loading, since both
 * share the registry. Assets are saved once, after all holders, and only when something changed.
 */
namespace Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using App.AssetPaths;
    using ElvoLia;
    using ElvoLia.Assets;
    using ElvoLia.Managers.Log;
    using ElvoLia.Tickets;
    using TicketProcessing;
    using UnityEditor;
    using UnityEngine;

    internal static class MaterialTextureSync
    {
        /// <summary>
        /// File type recorded for material entries. If a registry entry under a material's key has
        /// any other type, the entry is left untouched and that holder is skipped.
        /// </summary>
        private const string FileTypeMat = "mat";

        /// <summary>
        /// Case-insensitive set of texture types. An existing registry entry under a texture id is
        /// replaced only when its type is in this set or blank, so an entry of another kind that
        /// shares the id is kept.
        /// </summary>
        private static readonly HashSet<string> KnownTextureFileTypes = new HashSet<string>(new[]
        {
            "png",
            "jpg",
            "jpeg",
            "tga",
            "tif",
            "tiff",
            "psd",
            "bmp",
            "exr",
        }, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Returns without changes when there are no holders, no asset basket, no backup folder or
        /// no asset path for that folder.
        /// </summary>
        internal static void ApplyMaterialTextures(TicketProcessData data)
        {
            if (data.MaterialDataHolders == null || data.MaterialDataHolders.Count == 0)
            {
                // no data... 
                return;
            }

            var registry = data.Ticket.registry;
            var assetBasket = data.Ticket.AssetBasket;
            if (assetBasket == null)
            {
                return;
            }

            var materialFolder = data.fileUtils.GetBackupFolder();
            if (string.IsNullOrWhiteSpace(materialFolder))
            {
                return;
            }

            // The folder is created on disk first; if the AssetDatabase does not know it yet, a
            // refresh imports it so materials can be loaded from and created under it.
            Directory.CreateDirectory(materialFolder);
            var materialRelativeFolder = AssetPathManager.NormalizeAssetPath(materialFolder);
            if (string.IsNullOrWhiteSpace(materialRelativeFolder))
            {
                return;
            }

            if (!AssetDatabase.IsValidFolder(materialRelativeFolder))
            {
                AssetDatabase.Refresh();
            }

            // Resolved once per call. When it is null, holders whose material asset does not exist
            // yet are skipped, but existing materials are still updated.
            var shader = TryResolveShader();
            var materialsChanged = false;
            foreach (var holder in data.MaterialDataHolders)
            {
                // Must run before the lookups below, because it fills in a blank holder.Checksum,
                // and that checksum forms every registry id used here.
                if (!TryResolveMaterialFile(holder, out var filePath))
                {
                    continue;
                }

                var textureAsset = assetBasket.FindTexture(holder.Checksum);
                // Registration may record nothing, yet loading still reads the registry, so
                // entries stored earlier under the same ids are reused.
                RegisterTexturePaths(registry, holder, textureAsset);
                // Each id is the checksum joined with a slot name by
                // PathFormatter.JoinPathSegment; the slot name also picks the importer mode inside
                // LoadTexture.
                var baseColorTexture = LoadTexture(
                    registry,
                    PathFormatter.JoinPathSegment(holder.Checksum, GlobalState.Text30),
                    GlobalState.Text30);
                var normalTexture = LoadTexture(
                    registry,
                    PathFormatter.JoinPathSegment(holder.Checksum, GlobalState.Text29),
                    GlobalState.Text29);
                var metallicTexture = LoadTexture(
                    registry,
                    PathFormatter.JoinPathSegment(holder.Checksum, GlobalState.Text28),
                    GlobalState.Text28);
                var emissiveTexture = LoadTexture(
                    registry,
                    PathFormatter.JoinPathSegment(holder.Checksum, GlobalState.Text31),
                    GlobalState.Text31);

                // Textures are loaded before the material is resolved, so their importer settings
                // are adjusted even when this holder is then skipped.
                if (!TryResolveMaterial(registry.FileRegistry, filePath, materialRelativeFolder, shader, out var material,
                        out var createdMaterial))
                {
                    continue;
                }

                var materialChanged = ApplyMaterialData(material, baseColorTexture, normalTexture, metallicTexture,
                    emissiveTexture);

                // A newly created material is marked dirty even when no texture was set, so the
                // new asset is saved too.
                if (createdMaterial || materialChanged)
                {
                    EditorUtility.SetDirty(material);
                    materialsChanged = true;
                }
            }

            // One save and refresh after the loop covers every material changed in it.
            if (materialsChanged)
            {
                AssetDatabase.SaveAssets();
                AssetDatabase.Refresh();
            }
        }

        /// <summary>
        /// Succeeds only when the trimmed Key is non-blank and a checksum is present; filePath is
        /// that trimmed Key. A blank Checksum is derived from the key with
        /// PathFormatter.TrimWithSuffix and written back to the holder.
        /// </summary>
        private static bool TryResolveMaterialFile(ResourceLabel data, out string filePath)
        {
            filePath = string.Empty;

            if (data == null || string.IsNullOrWhiteSpace(data.Key))
            {
                return false;
            }

            filePath = data.Key.Trim();
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(data.Checksum))
            {
                data.Checksum = PathFormatter.TrimWithSuffix(filePath);
            }

            return !string.IsNullOrWhiteSpace(data.Checksum);
        }

        /// <summary>
        /// Only maps that are imported and have a FilePath count; each of the four slots is
        /// registered from the first map that matches it.
        /// </summary>
        private static void RegisterTexturePaths(NimbleRegistry registry, ResourceLabel data,
            NimbleTextureAsset mapData)
        {
            if (data == null || mapData?.Textures == null || mapData.Textures.Count == 0)
            {
                return;
            }

            var textureMaps = mapData.Textures
                .Where(i => i != null && i.IsImported && !string.IsNullOrWhiteSpace(i.FilePath)).ToList();
            if (textureMaps.Count == 0)
            {
                return;
            }

            // The other slots stay unset when not matched.
            RegisterTexturePath(registry, PathFormatter.JoinPathSegment(data.Checksum, GlobalState.Text30),
                FindBaseColorTexture(textureMaps));
            RegisterTexturePath(registry, PathFormatter.JoinPathSegment(data.Checksum, GlobalState.Text29),
                FindTexture(textureMaps, GlobalState.Text29));
            RegisterTexturePath(registry, PathFormatter.JoinPathSegment(data.Checksum, GlobalState.Text28),
                FindTexture(textureMaps, GlobalState.Text28));
            RegisterTexturePath(registry, PathFormatter.JoinPathSegment(data.Checksum, GlobalState.Text31),
                FindTexture(textureMaps, GlobalState.Text31));
        }

        /// <summary>
        /// Returns the first map in list order whose TextureType, passed through
        /// AssetFileImporter.MapExtensionToKind, equals the slot name ignoring case; null when
        /// there is no input, no slot or no match.
        /// </summary>
        internal static NimbleTextureMap FindTexture(IReadOnlyList<NimbleTextureMap> textures, string slot)
        {
            if (textures == null || textures.Count == 0 || string.IsNullOrWhiteSpace(slot))
            {
                return null;
            }

            return textures.FirstOrDefault(i => i != null && string.Equals(AssetFileImporter.MapExtensionToKind(i.TextureType, false), slot, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The base color map, or else the first map that is not a normal map; null when there is
        /// neither.
        /// </summary>
        internal static NimbleTextureMap FindBaseColorTexture(IReadOnlyList<NimbleTextureMap> textures)
        {
            // Example: with maps of kinds GlobalState.Text29 then GlobalState.Text28 and none of
            // GlobalState.Text30, the Text28 map is returned.
            return FindTexture(textures, GlobalState.Text30) ?? textures.FirstOrDefault(i =>
                !string.Equals(AssetFileImporter.MapExtensionToKind(i.TextureType, false), GlobalState.Text29,
                    StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Takes the file type from the full path's extension, falls back to the map's FileType,
        /// and registers nothing when both are blank.
        /// </summary>
        private static void RegisterTexturePath(NimbleRegistry registry, string registryId, NimbleTextureMap texture)
        {
            if (texture == null || string.IsNullOrWhiteSpace(registryId))
            {
                return;
            }

            var assetPath = AssetPathManager.NormalizeAssetPath(texture.FilePath);
            if (string.IsNullOrWhiteSpace(assetPath))
            {
                return;
            }

            // The registry stores the resolved full path with normalized slashes, not the asset
            // path; LoadTexture turns it back into an asset path.
            var fullPath = AssetPathManager.NormalizeSlashes(AssetPathManager.ResolveFullPath(assetPath));
            if (string.IsNullOrWhiteSpace(fullPath))
            {
                return;
            }

            var fileType = TicketTextHelpers.NormalizeExtension(Path.GetExtension(fullPath));
            if (string.IsNullOrWhiteSpace(fileType))
            {
                fileType = TicketTextHelpers.NormalizeExtension(texture.FileType);
            }

            if (string.IsNullOrWhiteSpace(fileType))
            {
                return;
            }

            // An entry under this id with a type outside KnownTextureFileTypes is kept as it is.
            var existingEntry = registry.GetFileById(registryId);
            if (existingEntry != null && !string.IsNullOrWhiteSpace(existingEntry.FileType) &&
                !KnownTextureFileTypes.Contains(TicketTextHelpers.NormalizeExtension(existingEntry.FileType)))
            {
                return;
            }

            UpsertRegistryEntry(registry.FileRegistry, registryId, fullPath, fileType);
        }

        /// <summary>
        /// Turns the registry entry into an asset path and loads it as a Texture; returns null when
        /// the id, entry, path or file is missing.
        /// </summary>
        private static Texture LoadTexture(NimbleRegistry registry, string registryId, string requestedSlot)
        {
            if (string.IsNullOrWhiteSpace(registryId))
            {
                return null;
            }

            var entry = registry.GetFileById(registryId);
            if (entry == null || string.IsNullOrWhiteSpace(entry.FullFilePath))
            {
                return null;
            }

            var assetPath = AssetPathManager.NormalizeAssetPath(entry.FullFilePath);
            if (string.IsNullOrWhiteSpace(assetPath))
            {
                return null;
            }

            // Importer settings are fixed before loading, so the texture returned already reflects
            // them.
            EnsureTextureImportMode(assetPath, requestedSlot);

            var texture = AssetDatabase.LoadAssetAtPath<Texture>(assetPath);
            if (texture != null)
            {
                return texture;
            }

            // When the asset does not load but the file exists on disk, it is force-imported, and
            // the import mode is applied again because the importer may exist only after that
            // import.
            var absolutePath = AssetPathManager.NormalizeSlashes(AssetPathManager.ResolveFullPath(assetPath));
            if (File.Exists(absolutePath))
            {
                AssetDatabase.ImportAsset(assetPath, ImportAssetOptions.ForceUpdate);
                EnsureTextureImportMode(assetPath, requestedSlot);
                return AssetDatabase.LoadAssetAtPath<Texture>(assetPath);
            }

            return null;
        }

        /// <summary>
        /// Every texture gets mipmaps and streaming mipmaps. Textures for the GlobalState.Text29
        /// slot become normal maps with sRGB off; all others become Default type and keep their
        /// sRGB setting.
        /// </summary>
        private static void EnsureTextureImportMode(string assetPath, string requestedSlot)
        {
            if (string.IsNullOrWhiteSpace(assetPath) || !(AssetImporter.GetAtPath(assetPath) is TextureImporter textureImporter))
            {
                return;
            }

            var isNormalSlot = string.Equals(requestedSlot, GlobalState.Text29,
                StringComparison.OrdinalIgnoreCase);
            var changed = false;
            if (!textureImporter.mipmapEnabled)
            {
                textureImporter.mipmapEnabled = true;
                changed = true;
            }

            if (!textureImporter.streamingMipmaps)
            {
                textureImporter.streamingMipmaps = true;
                changed = true;
            }

            if (isNormalSlot)
            {
                if (textureImporter.textureType != TextureImporterType.NormalMap)
                {
                    textureImporter.textureType = TextureImporterType.NormalMap;
                    changed = true;
                }

                if (textureImporter.sRGBTexture)
                {
                    textureImporter.sRGBTexture = false;
                    changed = true;
                }
            }
            else
            {
                if (textureImporter.textureType != TextureImporterType.Default)
                {
                    textureImporter.textureType = TextureImporterType.Default;
                    changed = true;
                }
            }

            // Reimports only when a setting changed, so calling this again for an already
            // configured texture does no import work.
            if (changed)
            {
                textureImporter.SaveAndReimport();
            }
        }

        /// <summary>
        /// The material's registry key is the file path. Fails when the registry holds that key
        /// with a type other than "mat", or when no material asset exists and no shader is
        /// available.
        /// </summary>
        private static bool TryResolveMaterial(FileRegistry registry, string filePath, string materialFolder,
            Shader shader, out Material material, out bool createdMaterial)
        {
            material = null;
            createdMaterial = false;

            if (string.IsNullOrWhiteSpace(filePath) || string.IsNullOrWhiteSpace(materialFolder))
            {
                return false;
            }

            var existingEntry = registry.GetById(filePath);
            if (existingEntry != null &&
                !string.IsNullOrWhiteSpace(existingEntry.FileType) &&
                !string.Equals(existingEntry.FileType, FileTypeMat,
                    StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Example: folder "Assets/Backup" and sanitized name "Rock" give
            // "Assets/Backup/Rock.mat"; an asset already at that path is reused, not replaced.
            var materialName = AssetFileImporter.SanitizeFileName(filePath);
            var materialPath = AssetPathManager.NormalizeSlashes(Path.Combine(materialFolder, materialName + ".mat"));
            material = AssetDatabase.LoadAssetAtPath<Material>(materialPath);
            if (material == null)
            {
                if (shader == null)
                {
                    return false;
                }

                material = new Material(shader)
                {
                    name = materialName,
                };
                AssetDatabase.CreateAsset(material, materialPath);
                createdMaterial = true;
            }

            // Written whether or not the material is new; UpsertRegistryEntry skips the write when
            // path and type already match.
            UpsertRegistryEntry(registry, filePath, AssetPathManager.NormalizeSlashes(AssetPathManager.ResolveFullPath(materialPath)),
                FileTypeMat);
            return true;
        }

        /// <summary>
        /// Reads the shader from the material Unity assigns to a new cube primitive. The temporary
        /// object is hidden and not saved, and the finally block destroys it even if reading fails.
        /// Returns null when the renderer or its material is missing.
        /// </summary>
        private static Shader TryResolveShader()
        {
            GameObject primitive = null;

            try
            {
                primitive = GameObject.CreatePrimitive(PrimitiveType.Cube);
                primitive.hideFlags = HideFlags.HideAndDontSave;

                var meshRenderer = primitive.GetComponent<Renderer>();
                var shader = meshRenderer?.sharedMaterial?.shader;

                return shader;
            }
            finally
            {
                if (primitive != null)
                {
                    UnityEngine.Object.DestroyImmediate(primitive);
                }
            }
        }

        /// <summary>
        /// Each non-null texture is set on every listed property the material has. Its keyword is
        /// enabled even when no property matched, and the result says whether anything changed.
        /// </summary>
        private static bool ApplyMaterialData(
            Material material,
            Texture baseColorTexture,
            Texture normalTexture,
            Texture metallicTexture,
            Texture emissiveTexture)
        {
            if (material == null)
            {
                return false;
            }

            var changed = false;

            if (baseColorTexture != null)
            {
                changed |= SetTextureIfAvailable(material, baseColorTexture, "_BaseMap", "_MainTex", "_Albedo");
            }

            if (normalTexture != null)
            {
                changed |= SetTextureIfAvailable(material, normalTexture, "_BumpMap", "_NormalMap");
                changed |= EnableKeywordIfNeeded(material, "_NORMALMAP");
            }

            if (metallicTexture != null)
            {
                changed |= SetTextureIfAvailable(material, metallicTexture, "_MetallicGlossMap", "_MetallicMap");
                changed |= EnableKeywordIfNeeded(material, "_METALLICGLOSSMAP");
            }

            if (emissiveTexture != null)
            {
                changed |= SetTextureIfAvailable(material, emissiveTexture, "_EmissionMap", Log.AssetMaterialEmissionMapAlias);
                changed |= EnableKeywordIfNeeded(material, "_EMISSION");
            }

            return changed;
        }

        /// <summary>
        /// Sets every matching property, not just the first: a material with both _BaseMap and
        /// _MainTex gets the texture in both. A property already holding this texture does not
        /// count as a change.
        /// </summary>
        private static bool SetTextureIfAvailable(Material material, Texture texture, params string[] propertyNames)
        {
            if (material == null || texture == null || propertyNames == null || propertyNames.Length == 0)
            {
                return false;
            }

            var changed = false;
            foreach (var propertyName in propertyNames)
            {
                if (string.IsNullOrWhiteSpace(propertyName) || !material.HasProperty(propertyName))
                {
                    continue;
                }

                var currentTexture = material.GetTexture(propertyName);
                if (currentTexture == texture)
                {
                    continue;
                }

                material.SetTexture(propertyName, texture);
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// Returns true only when it turned the keyword on; a blank or already enabled keyword
        /// reports no change.
        /// </summary>
        private static bool EnableKeywordIfNeeded(Material material, string keyword)
        {
            if (material == null || string.IsNullOrWhiteSpace(keyword) || material.IsKeywordEnabled(keyword))
            {
                return false;
            }

            material.EnableKeyword(keyword);
            return true;
        }

        /// <summary>
        /// Callers pass resolved full paths as relativeFilePath. The type falls back to the path's
        /// extension, and nothing is written without both a path and a type.
        /// </summary>
        private static void UpsertRegistryEntry(FileRegistry registry, string registryId, string relativeFilePath,
            string fileType)
        {
            if (string.IsNullOrWhiteSpace(registryId) || string.IsNullOrWhiteSpace(relativeFilePath))
            {
                return;
            }

            var normalizedRelativePath = AssetPathManager.NormalizeSlashes(relativeFilePath);
            var normalizedFileType = TicketTextHelpers.NormalizeExtension(fileType);
            if (string.IsNullOrWhiteSpace(normalizedFileType))
            {
                normalizedFileType = TicketTextHelpers.NormalizeExtension(Path.GetExtension(normalizedRelativePath));
            }

            if (string.IsNullOrWhiteSpace(normalizedFileType))
            {
                return;
            }

            var existingEntry = registry.GetById(registryId);
            // The same path and type, compared ignoring case, means no write, so repeated runs
            // leave the registry as it is.
            if (existingEntry != null &&
                string.Equals(AssetPathManager.NormalizeSlashes(existingEntry.FullFilePath), normalizedRelativePath,
                    StringComparison.OrdinalIgnoreCase) &&
                string.Equals(TicketTextHelpers.NormalizeExtension(existingEntry.FileType), normalizedFileType,
                    StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // RemoveById is called until it reports nothing removed, so every entry under the id
            // is cleared before the single add.
            while (registry.RemoveById(registryId))
            {
            }

            registry.AddFileWithId(normalizedRelativePath, normalizedFileType, registryId);
        }
    }
}
