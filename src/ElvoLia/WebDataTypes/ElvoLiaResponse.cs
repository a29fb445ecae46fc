/*
 * Declares JSON contracts mapped with Newtonsoft attributes to camelCase or snake_case keys. Most
 * types are plain field holders. The search results convert into NimbleAsset and
 * NimbleTextureAsset, preferring signed URLs where present and turning nulls into empty values.
 * AssetRawData is an immutable struct that carries raw bytes and normalizes its file type on
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ElvoLia.Assets;
using UnityEngine;

namespace ElvoLia.WebDataTypes
{
    [Serializable]
    public class PromptEvaluation
    {
        [JsonProperty("promptType")]
        public string PromptType;

        /// <summary>
        /// Defaults to a string table value, so a response without a safety key still holds a value
        /// here.
        /// </summary>
        [JsonProperty("safety")] 
        public string Safety = Localization.StringTable.o();

        [JsonProperty("promptOverride")]
        public string PromptOverride;

        [JsonProperty("rawOutput")]
        public string RawOutput;

        /// <summary>
        /// Not serialized; true when PromptType matches the table value, ignoring case.
        /// </summary>
        [JsonIgnore]
        public bool IsChitChat => string.Equals(PromptType, Localization.StringTable.DF(), StringComparison.OrdinalIgnoreCase);

        [JsonIgnore]
        public bool IsContextualChat => string.Equals(PromptType, Localization.StringTable.vY(), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Concatenates each field after its label; a null field adds nothing to the text.
        /// </summary>
        public string GetPrintString()
        {
            return Localization.StringTable.vy() + PromptType + 
                   Localization.StringTable.vZ() + Safety + 
                   Localization.StringTable.vz() + PromptOverride + 
                   Localization.StringTable.WA() + RawOutput;
        }
    }

    [Serializable]
    public class PromptCategorizer
    {
        /// <summary>
        /// The string fields start empty, so keys missing from the JSON leave empty strings rather
        /// than null; the integer fields default to 0.
        /// </summary>
        [JsonProperty("intent")]
        public string Intent = string.Empty;

        [JsonProperty("confidence")]
        public int Confidence;

        [JsonProperty("scope")]
        public string Scope = string.Empty;

        [JsonProperty("context")]
        public string Context = string.Empty;

        [JsonProperty("complexity")]
        public string Complexity = string.Empty;

        [JsonProperty("massPlacement")]
        public int MassPlacement;
    }

    [Serializable]
    public class TicketContinuationScreenshotData
    {
        [JsonProperty("name")]
        public string Name;

        [JsonProperty("base64Png")]
        public string Base64Png;
    }

    [Serializable]
    public class UnifiedDownloadPayload
    {
        /// <summary>
        /// Each section stays null when its key is absent from the JSON; materials are keyed by
        /// string.
        /// </summary>
        [JsonProperty("models")]
        public Parsed3DModelsPayload Models;

        [JsonProperty("audioClips")]
        public ParsedAudioClipsPayload AudioClips;

        [JsonProperty("materials")]
        public Dictionary<string, UnifiedDownloadMaterialDto> Materials;
    }

    [Serializable]
    public class UnifiedPlanSummaryResponsePayload
    {
        [JsonProperty("planSummaryResponse")]
        public string PlanSummaryResponse;
    }

    [Serializable]
    public class ParsedAudioClipsPayload
    {
        [JsonProperty("clips")]
        public List<AudioClipSpec> Clips;
    }

    [Serializable]
    public class AudioClipSpec
    {
        [JsonProperty("name")]
        public string Name;

        [JsonProperty("description")]
        public string Description;
    }

    [Serializable]
    public class Parsed3DModelsPayload
    {
        [JsonProperty("models")]
        public Models3DSection Models;
    }

    [Serializable]
    public class Models3DSection
    {
        /// <summary>
        /// Main and minor model lists; either one stays null when its key is missing.
        /// </summary>
        [JsonProperty("main")]
        public List<Model3DSpec> Main;

        [JsonProperty("minor")]
        public List<Model3DSpec> Minor;
    }

    [Serializable]
    public class Model3DSpec
    {
        [JsonProperty("name")]
        public string Name;

        [JsonProperty("description")]
        public string Description;

        [JsonProperty("isCharacter")]
        public bool IsCharacter;
    }

    [Serializable]
    public class UnifiedDownloadMaterialDto
    {
        [JsonProperty("id")]
        public string Id;

        [JsonProperty("description")]
        public string Description;

        [JsonProperty("sourceStep")]
        public string SourceStep;
    }

    [Serializable]
    internal class AssetSearchResult
    {
        [JsonProperty("id")]
        public string Id;

        [JsonProperty("description")]
        public string Description;

        [JsonProperty("asset_type")]
        public string AssetType;

        [JsonProperty("file_type")]
        public string FileType;

        [JsonProperty("asset_url")]
        public string AssetUrl;

        [JsonProperty("signed_asset_url")]
        public string SignedAssetUrl;

        [JsonProperty("thumbnail_url")]
        public string ThumbnailUrl;

        [JsonProperty("signed_thumbnail_url")]
        public string SignedThumbnailUrl;

        /// <summary>
        /// Builds a NimbleAsset, preferring SignedAssetUrl and falling back to AssetUrl when the
        /// signed one is null or whitespace; for example, SignedAssetUrl " " and AssetUrl "u" give
        /// "u". The thumbnail follows the same rule afterwards.
        /// </summary>
        internal NimbleAsset ToNimbleAsset(bool addToPlacement)
        {
            string assetUrl = string.IsNullOrWhiteSpace(SignedAssetUrl) ? AssetUrl : SignedAssetUrl;

            // Name is left empty, and the query ID carries the search result's id.
            NimbleAsset nimbleAsset = new NimbleAsset(string.Empty, Description, AssetType, addToPlacement, false)
            {
                QueryDescription = string.Empty,
                QueryID = Id,
                FileType = FileType,
                SignedAssetUrl = assetUrl,
                ThumbnailUrl = ThumbnailUrl,
                SignedThumbnailUrl = SignedThumbnailUrl,
            };

            if (string.IsNullOrWhiteSpace(nimbleAsset.SignedThumbnailUrl))
            {
                nimbleAsset.SignedThumbnailUrl = nimbleAsset.ThumbnailUrl;
            }

            return nimbleAsset;
        }
    }

    [Serializable]
    internal class TextureSearchResult
    {
        [JsonProperty("id")]
        public string Id;

        [JsonProperty("description")]
        public string Description;

        [JsonProperty("textures")]
        public List<TextureMapResult> Textures;

        /// <summary>
        /// A null description or id becomes empty, a null texture list becomes empty, and null
        /// entries are dropped, so Textures is never null and holds no nulls.
        /// </summary>
        internal NimbleTextureAsset ToNimbleTextureAsset()
        {
            return new NimbleTextureAsset(string.Empty, Description ?? string.Empty, false)
            {
                QueryDescription = string.Empty,
                Id = Id ?? string.Empty,
                Textures = (Textures ?? new List<TextureMapResult>())
                    .Select(texture => texture?.ToNimbleTextureMap())
                    .Where(texture => texture != null)
                    .ToList()
            };
        }
    }

    [Serializable]
    internal class TextureMapResult
    {
        [JsonProperty("texture_type")]
        public string TextureType;

        [JsonProperty("file_type")]
        public string FileType;

        [JsonProperty("signed_url")]
        public string SignedUrl;

        /// <summary>
        /// Each null field becomes an empty string in the map.
        /// </summary>
        public NimbleTextureMap ToNimbleTextureMap()
        {
            return new NimbleTextureMap
            {
                TextureType = TextureType ?? string.Empty,
                FileType = FileType ?? string.Empty,
                SignedUrl = SignedUrl ?? string.Empty
            };
        }
    }

    [Serializable]
    internal readonly struct AssetRawData
    {
        [JsonProperty("Bytes")] [field: SerializeField]
        internal readonly byte[] Bytes;

        [JsonProperty("FileNameHint")] [field: SerializeField]
        internal readonly string FileNameHint;

        [JsonProperty("FileType")] [field: SerializeField]
        internal readonly string FileType;

        [JsonProperty("AssetType")] [field: SerializeField]
        internal readonly string AssetType;

        [JsonProperty("Guid")] [field: SerializeField]
        internal readonly string Guid;

        /// <summary>
        /// JsonConstructor makes Newtonsoft fill the readonly fields through this constructor,
        /// matching each parameter to its JSON key.
        /// </summary>
        [JsonConstructor]
        internal AssetRawData([JsonProperty("Bytes")] byte[] bytes,
                              [JsonProperty("FileNameHint")] string fileNameHint,
                              [JsonProperty("AssetType")] string assetType,
                              [JsonProperty("FileType")] string fileType,
                              [JsonProperty("Guid")] string guid = null)
        {
            Bytes = bytes;
            FileNameHint = fileNameHint;
            AssetType = assetType;
            Guid = guid;

            // The file type is trimmed, stripped of leading dots and lower-cased, so " .PNG "
            // becomes "png"; null stays null.
            if (fileType == null)
            {
                FileType = null;
            }
            else
            {
                string trimmedFileType = fileType.Trim();
                FileType = trimmedFileType.TrimStart('.').ToLowerInvariant();
            }
        }

        /// <summary>
        /// Copies each field as it is, including the byte array reference, and does not normalize
        /// FileType again.
        /// </summary>
        internal AssetRawData(AssetRawData other)
        {
            Bytes = other.Bytes;
            FileNameHint = other.FileNameHint;
            FileType = other.FileType;
            AssetType = other.AssetType;
            Guid = other.Guid;
        }

        /// <summary>
        /// False for a null array or a zero-length one.
        /// </summary>
        internal bool HasBytes
        {
            get { return !(Bytes == null || Bytes.Length == 0); }
        }
    }
}
