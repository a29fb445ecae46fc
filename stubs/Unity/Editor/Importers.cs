// A plain stand-in for the Unity host: the import settings of model and texture files, kept per path for the run.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEditor
{
    public enum ModelImporterMaterialName { BasedOnTextureName, BasedOnModelNameAndMaterialName }
    public enum ModelImporterMaterialSearch { Local }
    public enum ModelImporterMaterialImportMode { ImportStandard, ImportViaMaterialDescription }
    public enum ModelImporterMaterialLocation { External, InPrefab }
    public enum ModelImporterAnimationType { Generic, Human }
    public enum ModelImporterAvatarSetup { NoAvatar, CreateFromThisModel }
    public enum TextureImporterType { Default, NormalMap }

    public class AssetImporter
    {
        private static readonly Dictionary<string, AssetImporter> Importers = new Dictionary<string, AssetImporter>(StringComparer.OrdinalIgnoreCase);
        internal static readonly string[] ModelExtensions = { ".fbx", ".obj", ".blend", ".dae", ".3ds", ".max", ".gltf", ".glb" };
        internal static readonly string[] TextureExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif", ".exr", ".hdr", ".tif", ".tiff" };

        internal string assetPath;

        /// <summary>The importer of the file at the path (one per path for the run), or null when there is no such file.</summary>
        public static AssetImporter GetAtPath(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(AssetDatabase.FullPath(path)))
                return null;
            if (Importers.TryGetValue(path, out AssetImporter importer))
                return importer;
            string extension = Path.GetExtension(path);
            importer = Array.IndexOf(ModelExtensions, extension.ToLowerInvariant()) >= 0 ? new ModelImporter()
                : Array.IndexOf(TextureExtensions, extension.ToLowerInvariant()) >= 0 ? new TextureImporter()
                : new AssetImporter();
            importer.assetPath = path;
            Importers[path] = importer;
            return importer;
        }

        public void SaveAndReimport()
        {
            AssetDatabase.ImportAsset(assetPath, ImportAssetOptions.ForceUpdate);
        }
    }

    public class ModelImporter : AssetImporter
    {
        public ModelImporterMaterialName materialName { get; set; }
        public ModelImporterMaterialSearch materialSearch { get; set; }
        public ModelImporterMaterialImportMode materialImportMode { get; set; } = ModelImporterMaterialImportMode.ImportViaMaterialDescription;
        public ModelImporterMaterialLocation materialLocation { get; set; }
        public ModelImporterAnimationType animationType { get; set; } = ModelImporterAnimationType.Generic;
        public ModelImporterAvatarSetup avatarSetup { get; set; }
        public bool autoGenerateAvatarMappingIfUnspecified { get; set; } = true;
        public bool optimizeMeshPolygons { get; set; } = true;
        public bool optimizeMeshVertices { get; set; } = true;

        /// <summary>The stand-in reads no textures out of model files: nothing is extracted.</summary>
        public bool ExtractTextures(string path)
        {
            return false;
        }

        /// <summary>The stand-in reads no material slots out of model files: nothing is remapped.</summary>
        public bool SearchAndRemapMaterials(ModelImporterMaterialName nameOption, ModelImporterMaterialSearch searchOption)
        {
            return false;
        }
    }

    public class TextureImporter : AssetImporter
    {
        public TextureImporterType textureType { get; set; }
        public bool mipmapEnabled { get; set; } = true;
        public bool streamingMipmaps { get; set; }
        public bool sRGBTexture { get; set; } = true;
    }
}
