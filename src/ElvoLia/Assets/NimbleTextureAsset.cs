/*
 * Keeps a texture search result and its list of texture maps, then drives them in stages:
 * ImportAsync hands the asset to AssetQueryResolver, DownloadTextures fetches every map that has a
 * signed URL at the same time, and ImportTextures saves the downloaded bytes as project files.
 * Each map keeps its own downloaded and imported flags, and the asset rolls these up into its own
 * flags after each stage. Callers pass one shared gate object, and every write made after an await
 * or during a save is done under a lock on it. Most public methods call RefreshState, which runs
 * AssetValidation, both before and after their work.
 */
using AnimatorExport;
using App.AssetPaths;
using Common;
using Newtonsoft.Json;
using ElvoLia.WebDataTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TicketProcessing;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.Assets
{
    /// <summary>
    /// Both Unity (SerializeField) and Newtonsoft JSON can serialize this type. The JSON names
    /// carry an _NTA suffix, and the JsonConstructor parameters must use the same names to be
    /// filled.
    /// </summary>
    [Serializable]
    internal sealed class NimbleTextureAsset
    {
        [JsonProperty("Id_NTA")][SerializeField] internal string Id;
        [JsonProperty("Description_NTA")][SerializeField] internal string ResultDescription;
        [JsonProperty("QueryDescription_NTA")][SerializeField] internal string QueryDescription;
        [JsonProperty("Textures_NTA")][SerializeField] internal List<NimbleTextureMap> Textures;
        [JsonProperty("Name_NTA")][SerializeField] internal string Name;
        [JsonProperty("IsDownloaded_NTA")][SerializeField] internal bool IsDownloaded;
        [JsonProperty("IsImported_NTA")][SerializeField] internal bool IsImported;
        /// <summary>
        /// This field is never serialized, so the JsonConstructor resets it to the fallback
        /// extension and only CopyFrom carries it over.
        /// </summary>
        [JsonIgnore][NonSerialized] private string _requestedTextureSearchType;
        /// <summary>
        /// The value is normalized when read as well as in SetSearchType, so a raw value copied by
        /// CopyFrom still comes out normalized.
        /// </summary>
        [JsonIgnore] internal string RequestedTextureSearchType => ExtensionAssetHandler.NormalizeExtension(_requestedTextureSearchType);
        /// <summary>
        /// Description is an alias for ResultDescription only; QueryDescription is set separately.
        /// </summary>
        [JsonIgnore]
        internal string Description
        {
            get => ResultDescription;
            set => ResultDescription = value;
        }

        /// <summary>
        /// Both descriptions start with the same text, and IsImported copies downloaded, so an
        /// asset created as downloaded also counts as imported.
        /// </summary>
        internal NimbleTextureAsset(string name, string description, bool downloaded)
        {
            Id = string.Empty;
            ResultDescription = description;
            QueryDescription = description;
            Textures = new List<NimbleTextureMap>();
            Name = name;
            IsDownloaded = downloaded;
            IsImported = downloaded;
            _requestedTextureSearchType = ExtensionAssetHandler.fallbackExtension;
        }

        internal NimbleTextureAsset(NimbleTextureAsset other)
        {
            CopyFrom(other);
        }

        /// <summary>
        /// other must not be null. A blank or whitespace Name in other leaves the current Name in
        /// place. Each map is copied through the NimbleTextureMap copy constructor, and null
        /// entries stay null so positions still line up. A null list becomes an empty one.
        /// </summary>
        internal void CopyFrom(NimbleTextureAsset other)
        {
            Id = other.Id;
            ResultDescription = other.ResultDescription;
            QueryDescription = other.QueryDescription;

            if (!string.IsNullOrWhiteSpace(other.Name))
                Name = other.Name;

            IsDownloaded = other.IsDownloaded;
            IsImported = other.IsImported;
            _requestedTextureSearchType = other._requestedTextureSearchType;

            var textures = other.Textures ?? new List<NimbleTextureMap>();
            Textures = textures.Select(texture => texture == null ? null : new NimbleTextureMap(texture))
                .ToList();
        }

        /// <summary>
        /// A blank queryDescription falls back to resultDescription, so JSON without
        /// QueryDescription_NTA ends up with both descriptions equal. The textures list is kept as
        /// given, and only null is replaced. The search type is not serialized and starts at the
        /// fallback extension.
        /// </summary>
        [JsonConstructor]
                internal NimbleTextureAsset(
            [JsonProperty("Id_NTA")] string id,
            [JsonProperty("Description_NTA")] string resultDescription,
            [JsonProperty("QueryDescription_NTA")] string queryDescription,
            [JsonProperty("Textures_NTA")] List<NimbleTextureMap> textures,
            [JsonProperty("Name_NTA")] string name,
            [JsonProperty("IsDownloaded_NTA")] bool isDownloaded,
            [JsonProperty("IsImported_NTA")] bool isImported
        )
        {
            Id = id;
            ResultDescription = resultDescription;
            QueryDescription = string.IsNullOrWhiteSpace(queryDescription) ? resultDescription : queryDescription;
            Textures = textures ?? new List<NimbleTextureMap>();
            Name = name;
            IsDownloaded = isDownloaded;
            IsImported = isImported;
            _requestedTextureSearchType = ExtensionAssetHandler.fallbackExtension;
        }

        internal void SetSearchType(string searchType)
        {
            _requestedTextureSearchType = ExtensionAssetHandler.NormalizeExtension(searchType);
        }

        /// <summary>
        /// An asset already marked downloaded never reports missing URLs. Otherwise the result is
        /// true when the list is null or empty, or when no non-null map has a signed URL.
        /// </summary>
        internal bool IsMissingUrls()
        {
            RefreshState();

            if (IsDownloaded)
                return false;

            return Textures == null || Textures.Count == 0
                || !Textures.Any(texture => texture != null && texture.HasSignedUrl());
        }

        internal async Task ImportAsync(TicketProcessData data, object gate)
        {
            await AssetQueryResolver.ResolveTextureQuery(this, data, gate);
        }

        /// <summary>
        /// If validation fails, the method returns early and skips the final RefreshState. When the
        /// downloads finish, or when an exception other than cancellation is caught and logged with
        /// the asset Name, the method falls through to that RefreshState. Cancellation is swallowed
        /// silently.
        /// </summary>
        internal async Task DownloadTextures(TicketProcessData data, object gate)
        {
            RefreshState();

            try
            {
                if (!ValidateTextures())
                    return;

                // Each map's DownloadAsync writes its own fields under gate, so the downloads can
                // run concurrently and are awaited together.
                var tasks = new List<Task>();
                foreach (var map in Textures)
                {
                    if (map != null && map.CanDownload())
                        tasks.Add(map.DownloadAsync(data, gate, Id, Name, ResultDescription));
                }

                if (tasks.Count > 0)
                    await Task.WhenAll(tasks);

                // The map flags were written under the same gate by the download tasks, so the
                // roll-up reads them under it too.
                lock (gate)
                {
                    RefreshTextureState();
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                Logger.LogNote(string.Format(AssetImporterTexts.NimbleError, Name, e));
            }

            RefreshState();
        }

        /// <summary>
        /// A list is valid when it has at least one non-null map with a signed URL. An empty list
        /// and a list with no URLs are logged with different prefixes.
        /// </summary>
        internal bool ValidateTextures()
        {
            RefreshState();

            if (Textures == null || Textures.Count == 0)
            {
                Logger.LogDetail(AssetImporterTexts.TextureAssetNoTexturesPrefix + Name + AssetImporterTexts.TextureAssetNoTexturesMiddle + Id + AssetImporterTexts.TextureAssetNoTexturesSuffix);
                return false;
            }

            if (!Textures.Any(texture => texture != null && texture.HasSignedUrl()))
            {
                Logger.LogDetail(AssetImporterTexts.TextureAssetNoSignedUrlPrefix + Name + AssetImporterTexts.TextureAssetNoTexturesMiddle + Id + AssetImporterTexts.TextureAssetNoTexturesSuffix);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The result is true if any map NeedsImport; a null list gives false.
        /// </summary>
        internal bool HasPendingImport()
        {
            RefreshState();

            if (Textures == null)
                return false;

            return Textures.Any(texture => texture != null && texture.NeedsImport());
        }

        /// <summary>
        /// When nothing is pending, the method logs a note but still runs the loop, which then
        /// skips every map. The AssetDatabase refresh is only scheduled when at least one map's
        /// provider Matches the saved file, and it runs later through EditorApplication.delayCall
        /// instead of here.
        /// </summary>
        internal void ImportTextures(TicketProcessData data, object gate)
        {
            RefreshState();

            if (!HasPendingImport())
                Logger.LogNote(AssetImporterTexts.TextureAssetAlreadyProcessedPrefix + Name + AssetImporterTexts.TextureAssetAlreadyProcessedSuffix);

            var refreshAssetDatabase = false;

            foreach (var texture in Textures ?? new List<NimbleTextureMap>())
            {
                if (texture == null || !texture.NeedsImport())
                    continue;

                // The base name joins the asset Name and the texture type, so each map of one
                // asset gets its own file name.
                var preferredBaseName = BuildPreferredTextureImportBaseName(texture);
                if (texture.ImportDownloaded(data, gate, preferredBaseName))
                    refreshAssetDatabase = true;
            }

            lock (gate)
            {
                RefreshTextureState();
            }

            if (refreshAssetDatabase)
                EditorApplication.delayCall += AssetDatabase.Refresh;

            RefreshState();
        }

        internal void RefreshState()
        {
            AssetValidation.IsValidTexture(this, true);
        }

        /// <summary>
        /// For example, Name "Brick" with TextureType "Normal" gives "Brick", NameSeparator,
        /// "Normal". A null map or a blank type gives just "Brick".
        /// </summary>
        private string BuildPreferredTextureImportBaseName(NimbleTextureMap texture)
        {
            if (texture == null || string.IsNullOrWhiteSpace(texture.TextureType))
                return Name;

            return Name + AssetImporterTexts.NameSeparator + texture.TextureType;
        }

        /// <summary>
        /// The asset flags and each map's bytes, file path, flags and task are cleared. Signed
        /// URLs, types and file types stay, so the asset can be downloaded again.
        /// </summary>
        internal void ResetDownloads()
        {
            IsDownloaded = false;
            IsImported = false;

            foreach (var map in Textures ?? new List<NimbleTextureMap>())
                map?.ResetDownload();
        }

        /// <summary>
        /// A null or empty list clears both flags. IsDownloaded needs every map to be non-null,
        /// downloaded and holding bytes. IsImported needs every map to be imported with a file
        /// path. An imported asset is then forced to count as downloaded, even if its bytes are
        /// gone. For example, with two maps that both have bytes, where only the first is imported,
        /// IsDownloaded is true and IsImported is false.
        /// </summary>
        private void RefreshTextureState()
        {
            if (Textures == null || Textures.Count == 0)
            {
                IsDownloaded = false;
                IsImported = false;
                return;
            }

            IsDownloaded = Textures.All(texture => texture != null && texture.IsDownloaded && texture.AssetRawData.HasBytes);
            IsImported = Textures.All(texture => texture != null && texture.IsImported && !string.IsNullOrWhiteSpace(texture.FilePath));
            if (IsImported)
                IsDownloaded = true;
        }
    }

    /// <summary>
    /// One texture channel of an asset. JSON names carry an _NTM suffix, and DownloadTask is not
    /// serialized.
    /// </summary>
    [Serializable]
    internal sealed class NimbleTextureMap
    {
        /// <summary>
        /// This type labels each download request and is the provider lookup key when the raw data
        /// has no asset type.
        /// </summary>
        [JsonIgnore] internal static readonly string TextureAssetType = TextureAssetDefaults.TextureAssetType;
        [JsonProperty("TextureType_NTM")][SerializeField] internal string TextureType;
        [JsonProperty("FileType_NTM")][SerializeField] internal string FileType;
        [JsonProperty("SignedUrl_NTM")][SerializeField] internal string SignedUrl;
        [JsonProperty("AssetRawData_NTM")][SerializeField] internal AssetRawData AssetRawData;
        [JsonProperty("FilePath_NTM")][SerializeField] internal string FilePath;
        [JsonProperty("IsDownloaded_NTM")][SerializeField] internal bool IsDownloaded;
        [JsonProperty("IsImported_NTM")][SerializeField] internal bool IsImported;
        [JsonIgnore] internal Task DownloadTask;

        internal NimbleTextureMap()
        {
            TextureType = string.Empty;
            FileType = string.Empty;
            SignedUrl = string.Empty;
            AssetRawData = default;
            FilePath = string.Empty;
            IsDownloaded = false;
            IsImported = false;
        }

        internal NimbleTextureMap(NimbleTextureMap other)
        {
            CopyFrom(other);
        }

        /// <summary>
        /// other must not be null. The raw data goes through the AssetRawData copy constructor,
        /// while DownloadTask is assigned, so both maps refer to the same Task object.
        /// </summary>
        internal void CopyFrom(NimbleTextureMap other)
        {
            TextureType = other.TextureType;
            FileType = other.FileType;
            SignedUrl = other.SignedUrl;
            AssetRawData = new AssetRawData(other.AssetRawData);
            FilePath = other.FilePath;
            IsDownloaded = other.IsDownloaded;
            IsImported = other.IsImported;
            DownloadTask = other.DownloadTask;
        }

        /// <summary>
        /// Unlike the parameterless constructor, null strings are kept as they are here, and
        /// DownloadTask starts null.
        /// </summary>
        [JsonConstructor]
                internal NimbleTextureMap(
            [JsonProperty("TextureType_NTM")] string textureType,
            [JsonProperty("FileType_NTM")] string fileType,
            [JsonProperty("SignedUrl_NTM")] string signedUrl,
            [JsonProperty("AssetRawData_NTM")] AssetRawData assetRawData,
            [JsonProperty("FilePath_NTM")] string filePath,
            [JsonProperty("IsDownloaded_NTM")] bool isDownloaded,
            [JsonProperty("IsImported_NTM")] bool isImported
        )
        {
            TextureType = textureType;
            FileType = fileType;
            SignedUrl = signedUrl;
            AssetRawData = assetRawData;
            FilePath = filePath;
            IsDownloaded = isDownloaded;
            IsImported = isImported;
        }

        /// <summary>
        /// TextureType, FileType and SignedUrl stay, so CanDownload can succeed again afterwards.
        /// </summary>
        internal void ResetDownload()
        {
            AssetRawData = default;
            FilePath = string.Empty;
            IsDownloaded = false;
            IsImported = false;
            DownloadTask = null;
        }

        internal bool HasSignedUrl()
        {
            RefreshState();
            return !string.IsNullOrEmpty(SignedUrl);
        }

        /// <summary>
        /// A map that is flagged downloaded but has no bytes can download again; a missing signed
        /// URL always blocks it.
        /// </summary>
        internal bool CanDownload()
        {
            RefreshState();

            if (IsDownloaded && AssetRawData.HasBytes)
                return false;

            if (string.IsNullOrEmpty(SignedUrl))
                return false;

            return true;
        }

        internal async Task DownloadAsync(
            TicketProcessData data,
            object gate,
            string textureAssetId,
            string textureName,
            string textureDescription
        )
        {
            RefreshState();

            // Cancellation is checked before the fetch and again after it, and results that arrive
            // after a cancel are dropped.
            if (data.CancellationToken.IsCancellationRequested)
                return;

            try
            {
                if (!CanDownload())
                    return;

                // For example, textureName "Brick" with TextureType "Normal" requests "Brick",
                // NameSeparator, "Normal".
                var requestName = string.IsNullOrWhiteSpace(TextureType)
                    ? textureName
                    : textureName + AssetImporterTexts.NameSeparator + TextureType;
                // QueryID is built from the asset id and the texture type when both are present.
                // Otherwise it is a new hyphenated GUID, unique to this request.
                var nimbleAsset = new NimbleAsset(requestName, textureDescription, TextureAssetType, false, false)
                {
                    QueryID = string.IsNullOrWhiteSpace(textureAssetId) || string.IsNullOrWhiteSpace(TextureType)
                        ? Guid.NewGuid().ToString("D")
                        : textureAssetId + AssetImporterTexts.NameSeparator + TextureType,
                    FileType = FileType,
                    SignedAssetUrl = SignedUrl
                };
                // The in-flight task is stored under gate before it is awaited.
                var downloadTask = nimbleAsset.FetchRawDataAsync(data, gate);
                lock (gate)
                    DownloadTask = downloadTask;

                await downloadTask;

                if (data.CancellationToken.IsCancellationRequested)
                    return;

                // An empty fetch leaves the map unchanged, still not downloaded.
                if (!nimbleAsset.AssetRawData.HasBytes)
                    return;

                lock (gate)
                {
                    var rawData = nimbleAsset.AssetRawData;
                    // The file type is taken from the raw data first, then from this map's
                    // FileType, then from the request's FileType.
                    var resolvedFileType = !string.IsNullOrWhiteSpace(rawData.FileType)
                        ? rawData.FileType
                        : FileType;
                    if (string.IsNullOrWhiteSpace(resolvedFileType))
                        resolvedFileType = nimbleAsset.FileType;
                    // For example, raw data with no file type and a map FileType of "png" are
                    // rebuilt as raw data with "png", keeping the bytes, name hint and asset type.
                    if (!string.IsNullOrWhiteSpace(resolvedFileType) && string.IsNullOrWhiteSpace(rawData.FileType))
                        rawData = new AssetRawData(rawData.Bytes, rawData.FileNameHint, rawData.AssetType, resolvedFileType, null);

                    AssetRawData = rawData;
                    FileType = resolvedFileType;

                    IsDownloaded = true;
                    // Fresh bytes reset IsImported, so NeedsImport picks the map up again.
                    IsImported = false;
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                Logger.LogNote(string.Format(AssetImporterTexts.TextureMapDownloadError, TextureType, e));
            }

            RefreshState();
        }

        internal bool NeedsImport()
        {
            RefreshState();
            // Once a file path has been recorded, the map is never imported again, even if its
            // flags are cleared.
            return IsDownloaded && !IsImported && AssetRawData.HasBytes && string.IsNullOrWhiteSpace(FilePath);
        }

        internal bool ImportDownloaded(TicketProcessData data, object gate, string assetFileName)
        {
            RefreshState();

            if (data.CancellationToken.IsCancellationRequested)
                return false;

            // When no import is needed, the method only logs a note and still saves the bytes.
            if (!NeedsImport())
                Logger.LogNote(AssetImporterTexts.NimbleTextureWarning + assetFileName + AssetImporterTexts.TextureMapNoImportRequiredSuffix);

            var savedFile = AssetProcessor.SaveRawAsset(data.fileUtils, assetFileName, AssetRawData);
            if (data.CancellationToken.IsCancellationRequested)
                return false;

            // A failed save returns false and leaves FilePath and the flags untouched, so the
            // import can be retried.
            if (string.IsNullOrWhiteSpace(savedFile))
            {
                Logger.LogNote(AssetImporterTexts.TextureMapSaveFailedPrefix + assetFileName + AssetImporterTexts.TextureMapImportRetrySuffix);
                return false;
            }

            lock (gate)
            {
                FilePath = AssetPathManager.NormalizeSlashes(savedFile);
            }

            // The return value reports only whether the provider Matches the saved file. The map
            // is marked imported and downloaded either way.
            var imported = ProviderRegistry.FindProvider(
                !string.IsNullOrEmpty(AssetRawData.AssetType) ? AssetRawData.AssetType : TextureAssetType)
                .Matches(savedFile, false);
            lock (gate)
            {
                IsImported = true;
                IsDownloaded = true;
            }

            RefreshState();
            return imported;
        }

        internal void RefreshState()
        {
            AssetValidation.IsValidTextureMap(this, true, null, -1);
        }
    }
}
