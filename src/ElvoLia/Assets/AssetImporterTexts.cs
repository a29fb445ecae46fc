namespace ElvoLia.Assets
{
    /// <summary>
    /// Log texts of the texture asset import, and the separator of its generated names.
    /// </summary>
    internal static class AssetImporterTexts
    {
        internal const string NameSeparator = "_";
        internal const string NimbleError = "Texture asset {0} failed: {1}";
        internal const string NimbleTextureWarning = "Texture map ";
        internal const string TextureAssetAlreadyProcessedPrefix = "Texture asset ";
        internal const string TextureAssetAlreadyProcessedSuffix = " was already processed.";
        internal const string TextureAssetNoSignedUrlPrefix = "Texture asset without signed URL: ";
        internal const string TextureAssetNoTexturesPrefix = "Texture asset without textures: ";
        internal const string TextureAssetNoTexturesMiddle = " (";
        internal const string TextureAssetNoTexturesSuffix = ")";
        internal const string TextureMapDownloadError = "Texture map {0} download failed: {1}";
        internal const string TextureMapNoImportRequiredSuffix = " needs no import.";
        internal const string TextureMapSaveFailedPrefix = "Texture map save failed: ";
        internal const string TextureMapImportRetrySuffix = ", the import is tried again.";
    }

    internal static class TextureAssetDefaults
    {
        internal const string TextureAssetType = "Texture";
    }
}
