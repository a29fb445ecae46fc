/*
 * Describes one asset: its query, URLs, local file path, download and import flags, and raw bytes.
 * It is serialized both by Newtonsoft.Json, under the suffixed keys, and by Unity. In the usual
 * flow, IsResolvable gates FetchRawDataAsync, which asks the ticket's generative service for raw
 * data and sets IsDownloaded only when bytes arrive. ImportToProject then writes those bytes to a
 * temp file, registers the file with the ticket registry, hands it to the provider for its asset
 * type and marks the asset imported. Most steps first call SyncWithRegistry, which runs
 * AssetValidation.IsValidAsset on this instance.
 */
using System;
using System.Threading.Tasks;
using App.AssetPaths;
using Common;
using Newtonsoft.Json;
using ElvoLia.Tickets;
using ElvoLia.WebDataTypes;
using UnityEditor;
using UnityEngine;
using Logger = TicketProcessing.Logger;

#nullable enable

namespace ElvoLia.Assets
{
    /// <summary>
    /// JSON keys come from the JsonProperty names and do not depend on the field names, while Unity
    /// serialization uses the field names themselves.
    /// </summary>
    [Serializable]
    internal sealed class NimbleAsset
    {
        [JsonProperty("QueryID_NA"), SerializeField] internal string QueryID;

        [JsonProperty("Description_NA"), SerializeField] internal string ResultDescription;

        [JsonProperty("QueryDescription_NA"), SerializeField]
        internal string QueryDescription;


        [JsonProperty("AssetType_NA"), SerializeField]
        internal string AssetType;

        [JsonProperty("FileType_NA"), SerializeField]
        internal string FileType;

        [JsonProperty("SignedAssetUrl_NA"), SerializeField]
        internal string SignedAssetUrl;

        [JsonProperty("ThumbnailUrl_NA"), SerializeField]
        internal string ThumbnailUrl;

        [JsonProperty("SignedThumbnailUrl_NA"), SerializeField]
        internal string SignedThumbnailUrl;

        [JsonProperty("Name_NA"), SerializeField]
        internal string Name;

        [JsonProperty("IsCharacter_NA"), SerializeField]
        internal bool IsCharacter;

        [JsonProperty("FilePath_NA"), SerializeField]
        internal string FilePath;

        [JsonProperty("IsDownloaded_NA"), SerializeField]
        internal bool IsDownloaded;

        [JsonProperty("IsImported_NA"), SerializeField]
        internal bool IsImported;

        [JsonProperty("AssetRawData_NA"), SerializeField]
        internal AssetRawData AssetRawData;


        /// <summary>
        /// An alias for QueryID, so it is empty for assets built with the name-based constructor
        /// until a merge supplies an id.
        /// </summary>
        [JsonIgnore] internal string Id => QueryID;

        /// <summary>
        /// Excluded from JSON and not marked SerializeField, so it is null after deserialization.
        /// </summary>
        [JsonIgnore] internal Task DownloadTask;

        /// <summary>
        /// Creates a local asset with no query id, URLs or file path. The one description fills
        /// both description fields, and importedResult sets both IsDownloaded and IsImported.
        /// </summary>
        internal NimbleAsset(string name, string description, string assetType, bool isCharacter, bool importedResult)
        {
            QueryID = string.Empty;
            ResultDescription = description;
            QueryDescription = description;
            AssetType = assetType;
            FileType = string.Empty;
            SignedAssetUrl = string.Empty;
            ThumbnailUrl = string.Empty;
            SignedThumbnailUrl = string.Empty;
            Name = name;
            IsCharacter = isCharacter;
            FilePath = string.Empty;
            IsDownloaded = importedResult;
            IsImported = importedResult;
            AssetRawData = new AssetRawData();
        }

        internal NimbleAsset(NimbleAsset nAsset)
        {
            // Every field starts at its default, so with keepOriginal true an empty source string
            // stays null in the copy. For example, a source Name of "" gives a copy whose Name is
            // null, not "".
            MergeFrom(nAsset, true);
        }

        /// <summary>
        /// For each string field, keepOriginal true means a null or empty incoming value leaves the
        /// current value in place; with false, the incoming value always wins, even when empty.
        /// Example: with a current Name of "Rock" and an incoming "", the result stays "Rock" or
        /// becomes "". The bool flags are always taken from the source, and AssetRawData is always
        /// replaced by a copy made from the source's data.
        /// </summary>
        internal void MergeFrom(NimbleAsset nAsset, bool keepOriginal = true)
        {
            QueryID = string.IsNullOrEmpty(nAsset.QueryID) & keepOriginal ? QueryID : nAsset.QueryID;
            ResultDescription = string.IsNullOrEmpty(nAsset.ResultDescription) & keepOriginal
                ? ResultDescription
                : nAsset.ResultDescription;
            QueryDescription = string.IsNullOrEmpty(nAsset.QueryDescription) & keepOriginal
                ? QueryDescription
                : nAsset.QueryDescription;
            AssetType = string.IsNullOrEmpty(nAsset.AssetType) & keepOriginal ? AssetType : nAsset.AssetType;
            FileType = string.IsNullOrEmpty(nAsset.FileType) & keepOriginal ? FileType : nAsset.FileType;
            SignedAssetUrl = string.IsNullOrEmpty(nAsset.SignedAssetUrl) & keepOriginal
                ? SignedAssetUrl
                : nAsset.SignedAssetUrl;
            ThumbnailUrl = string.IsNullOrEmpty(nAsset.ThumbnailUrl) & keepOriginal
                ? ThumbnailUrl
                : nAsset.ThumbnailUrl;
            SignedThumbnailUrl = string.IsNullOrEmpty(nAsset.SignedThumbnailUrl) & keepOriginal
                ? SignedThumbnailUrl
                : nAsset.SignedThumbnailUrl;
            Name = string.IsNullOrEmpty(nAsset.Name) & keepOriginal ? Name : nAsset.Name;
            IsCharacter = nAsset.IsCharacter;
            FilePath = string.IsNullOrEmpty(nAsset.FilePath) & keepOriginal ? FilePath : nAsset.FilePath;
            IsDownloaded = nAsset.IsDownloaded;
            IsImported = nAsset.IsImported;
            AssetRawData = new AssetRawData(nAsset.AssetRawData);
        }

        /// <summary>
        /// Used by JSON deserialization. A blank QueryDescription falls back to the result
        /// description. IsDownloaded is recomputed instead of taken as stored: it is true when
        /// imported, or when the stored flag is set and the raw data has bytes. Example: stored
        /// true with empty raw data gives false. assetRawData is dereferenced, so it is expected to
        /// be present.
        /// </summary>
        [JsonConstructor]
        internal NimbleAsset(
            [JsonProperty("QueryID_NA")] string queryID,
            [JsonProperty("Description_NA")] string resultDescription,
            [JsonProperty("QueryDescription_NA")] string queryDescription,
            [JsonProperty("AssetType_NA")] string assetType,
            [JsonProperty("FileType_NA")] string fileType,
            [JsonProperty("SignedAssetUrl_NA")] string signedAssetUrl,
            [JsonProperty("ThumbnailUrl_NA")] string thumbnailUrl,
            [JsonProperty("SignedThumbnailUrl_NA")]
            string signedThumbnailUrl,
            [JsonProperty("Name_NA")] string name,
            [JsonProperty("IsCharacter_NA")] bool isCharacter,
            [JsonProperty("FilePath_NA")] string filePath,
            [JsonProperty("IsDownloaded_NA")] bool isDownloaded,
            [JsonProperty("IsImported_NA")] bool isImported,
            [JsonProperty("AssetRawData_NA")] AssetRawData assetRawData)
        {
            this.QueryID = queryID;
            this.ResultDescription = resultDescription;
            this.QueryDescription = string.IsNullOrWhiteSpace(queryDescription)
                ? resultDescription
                : queryDescription;
            this.AssetType = assetType;
            this.FileType = fileType;
            this.SignedAssetUrl = signedAssetUrl;
            this.ThumbnailUrl = thumbnailUrl;
            this.SignedThumbnailUrl = signedThumbnailUrl;
            this.Name = name;
            this.IsCharacter = isCharacter;
            this.FilePath = filePath;
            this.IsImported = isImported;
            this.AssetRawData = assetRawData;
            this.IsDownloaded = isImported || (isDownloaded && assetRawData.HasBytes);
        }

        /// <summary>
        /// True only when there is no signed URL and nothing has been downloaded yet. Validation
        /// runs before the flags are read.
        /// </summary>
        internal bool NeedsDownload()
        {
            SyncWithRegistry();
            return string.IsNullOrWhiteSpace(SignedAssetUrl) && !IsDownloaded;
        }

        internal async Task ImportAsync(TicketProcessData data, object locker)
        {
            // Delegates the whole import to AssetQueryResolver with the same ticket data and lock.
            await AssetQueryResolver.ResolveAssetQuery(this, data, locker);
        }

        internal bool IsResolvable()
        {
            SyncWithRegistry();
            // Either a query id or a signed URL is enough; only when both are blank does it log
            // and fail.
            if (string.IsNullOrWhiteSpace(QueryID) && string.IsNullOrWhiteSpace(SignedAssetUrl))
            {
                Logger.LogDetail("Asset '" + Name + "' was created with an invalid asset id '" + QueryID +
                                "' and invalid signed url '" + SignedAssetUrl + "'.");
                return false;
            }

            return true;
        }

        internal async Task FetchRawDataAsync(TicketProcessData data, object locker)
        {
            SyncWithRegistry();

            // Checked before any service call, so a cancelled ticket makes no request.
            if (data.CancellationToken.IsCancellationRequested)
                return;

            try
            {
                if (!IsResolvable())
                    return;

                // A fresh random tag for each fetch; it shows up in the failure log to identify
                // the request.
                var generationNonce = string.Format("BP001-{0}", Guid.NewGuid());

                var generatedAsset =
                    await data.GenerativeService.FetchAssetData(data.Ticket, this, generationNonce);
                // The service result replaces AssetRawData before cancellation or byte count is
                // checked, so an empty result still overwrites earlier data.
                AssetRawData = generatedAsset;

                if (data.CancellationToken.IsCancellationRequested)
                    return;

                if (!generatedAsset.HasBytes)
                {
                    Logger.LogDetail("Failed to generate asset '" + Name + "' with pointTag '" +
                                    generationNonce + "'");
                    return;
                }

                // IsDownloaded is set only when the result actually holds bytes.
                IsDownloaded = true;
                SyncWithRegistry();
                return;
            }
            catch (OperationCanceledException)
            {
                // Expected when the user cancels an in-flight ticket/request.
            }
            catch (Exception ex)
            {
                // Any other exception is logged with its full text and not rethrown, so callers
                // see a normal completion with IsDownloaded unchanged.
                Logger.LogNote(
                    $"Failed to generate asset '{Name}' (type '{AssetType}') due to an internal error: {ex}");
            }

            // Reached only after a caught exception; each return inside the try skips this call.
            SyncWithRegistry();
        }

        internal bool IsReadyToImport()
        {
            SyncWithRegistry();
            // Ready means downloaded, not yet imported, and holding at least one byte. Example:
            // downloaded, not imported and zero bytes gives false.
            return IsDownloaded && !IsImported && AssetRawData.Bytes != null &&
                   AssetRawData.Bytes.Length > 0;
        }

        internal void ImportToProject(TicketProcessData data, object locker)
        {
            SyncWithRegistry();

            // IsReadyToImport syncs again, so validation runs twice on this path.
            if (IsReadyToImport() == false)
            {
                Logger.LogNote($"Skipping import for asset '{Name}' because it is not ready to be imported.");
                return;
            }

            // Bytes are written before the cancellation check, so a cancel at this point leaves
            // the temp file written but FilePath unchanged.
            var tempFilePath = AssetProcessor.SaveRawAsset(data.fileUtils, this.Name, this.AssetRawData);

            if (data.CancellationToken.IsCancellationRequested)
                return;

            if (string.IsNullOrWhiteSpace(tempFilePath))
            {
                Logger.LogNote($"Failed to write raw asset data of {this.Name} to temp");
                return;
            }

            // Only the FilePath assignment is guarded by the shared lock; the registry and
            // provider calls below run outside it.
            lock (locker)
            {
                FilePath = AssetPathManager.NormalizeSlashes(tempFilePath);
            }


            var registry = data?.Ticket?.registry;

            if (string.IsNullOrWhiteSpace(this.Name))
            {
                Logger.LogNote($"Generated asset name wasn't set on asset at '{tempFilePath}'");
            }
            else
            {
                // The file is registered under the asset Name as its id, together with its
                // extension. When Name is blank, registration is skipped but the import still
                // continues.
                var tempFileName = AssetPathManager.NormalizeSlashes(AssetPathManager.ResolveFullPath(tempFilePath));
                var extension = System.IO.Path.GetExtension(tempFileName);
                registry.RegisterFileWithId(tempFileName, extension, this.Name);
            }


            // The provider is chosen by AssetType, falling back to the raw data's type when
            // AssetType is empty. Its Matches result decides only whether the asset database is
            // refreshed.
            var didAssetGetImported = ProviderRegistry
                .FindProvider(
                    !string.IsNullOrEmpty(this.AssetType) ? this.AssetType : this.AssetRawData.AssetType
                ).Matches(tempFilePath, IsCharacter);

            // Set whatever the provider returned, so IsReadyToImport reports false from now on
            // even if the provider did not take the file.
            IsImported = true;

            if (didAssetGetImported)
            {
                // The refresh is queued on the editor's delayCall, so it runs after the current
                // call returns instead of inside it.
                EditorApplication.delayCall += AssetDatabase.Refresh;
            }

            SyncWithRegistry();
        }

        /// <summary>
        /// Passes false as the second argument to the validation call; every sync in this class
        /// goes through here.
        /// </summary>
        internal void SyncWithRegistry()
        {
            AssetValidation.IsValidAsset(this, false);
        }
    }
}
