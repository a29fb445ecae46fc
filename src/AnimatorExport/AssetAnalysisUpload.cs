/*
 * Packs a batch of raw assets into a multipart form for analysis upload, and turns the analysis
 * response back into PointOfInterest objects. BuildUploadContent checks the list as a whole, then
 * checks each asset's bytes, normalised file type and guid, and adds a guid field and a file part
 * per asset. Any failed check logs a note, disposes the partial form and returns null, so callers
 * must test for null and own the content that is returned. ExtractPointsOfInterest flattens every
 * result's points through ToPointOfInterest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using ElvoLia;
using ElvoLia.Placement;
using ElvoLia.WebDataTypes;
using UnityEngine;

namespace AnimatorExport
{
    internal static class AssetAnalysisUpload
    {
        /// <summary>
        /// Returns null instead of throwing for every rejected input, including a null list, an
        /// empty list or one with more than 25 assets; a list of exactly 25 passes the size check.
        /// </summary>
        internal static MultipartFormDataContent BuildUploadContent(IReadOnlyList<AssetRawData> assets)
        {
            if (assets == null)
            {
                TicketProcessing.Logger.LogNote(Localization.StringTable.wO());

                return null;
            }

            if (assets.Count == 0)
            {
                TicketProcessing.Logger.LogNote(Localization.StringTable.wo());

                return null;
            }

            if (assets.Count > 25)
            {
                TicketProcessing.Logger.LogNote(Localization.StringTable.wP());

                return null;
            }

            MultipartFormDataContent content = new MultipartFormDataContent();
            content.Add(new StringContent(Localization.StringTable.bJ()), Localization.StringTable.wp());
            for (int index = 0; index < assets.Count; index++)
            {
                AssetRawData asset = assets[index];
                if (!asset.HasBytes)
                {
                    TicketProcessing.Logger.LogNote(string.Format(Localization.StringTable.wQ(), index));
                    // The form already holds parts from earlier assets, so it is disposed here;
                    // one bad asset rejects the whole batch, not just that asset.
                    content.Dispose();
                    return null;
                }

                // The type is normalised before both the check and the file naming. For example, "
                // .Abc " trims to ".Abc", loses its dot to become "Abc", and lowers to "abc"; a
                // null FileType becomes an empty string.
                string fileType = (asset.FileType ?? string.Empty).Trim().TrimStart('.').ToLowerInvariant();
                if (!IsSupportedFileType(fileType))
                {
                    TicketProcessing.Logger.LogNote(Localization.StringTable.wq() + fileType + Localization.StringTable.wR());
                    content.Dispose();
                    return null;
                }

                if (string.IsNullOrWhiteSpace(asset.Guid))
                {
                    TicketProcessing.Logger.LogNote(string.Format(Localization.StringTable.wr(), index));
                    content.Dispose();
                    return null;
                }

                string fileName = BuildFileName(asset, index, fileType);
                content.Add(new StringContent(asset.Guid), Localization.StringTable.gv());
                ByteArrayContent fileContent = new ByteArrayContent(asset.Bytes);
                fileContent.Headers.TryAddWithoutValidation(Localization.StringTable.wS(), Localization.StringTable.ua());
                content.Add(fileContent, Localization.StringTable.ws(), fileName);
            }

            return content;
        }

        /// <summary>
        /// Copies the per-point values from point and turns null strings into empty ones.
        /// FrontViewDescription and DirectionVector come from the shared payload, so every point
        /// from one payload carries the same values; a null payload gives an empty description and
        /// a null vector. The vector goes into a new DTO for each point, and MeshGUID is left empty
        /// here.
        /// </summary>
        internal static PointOfInterest ToPointOfInterest(AssetAnalysisPayloadDto payload, AssetAnalysisPointOfInterestDto point)
        {
            var poi = new PointOfInterest
            {
                ID = point.Id ?? string.Empty,
                MeshGUID = string.Empty,
                Name = point.Name ?? string.Empty,
                Description = point.Description ?? string.Empty,
                FrontViewDescription = payload != null ? (payload.FrontViewDescription ?? string.Empty) : string.Empty,
                DirectionVector = payload != null && payload.DirectionVector != null ? new AssetAnalysisDirectionVectorDto
                {
                    X = payload.DirectionVector.X,
                    Y = payload.DirectionVector.Y,
                    Z = payload.DirectionVector.Z,
                    Description = payload.DirectionVector.Description
                } : null,
                Confidence = point.Confidence,
                PointOfInterestOffsetFromBoundingBoxPivot = new Vector3(point.X, point.Y, point.Z)
            };
            return poi;
        }

        /// <summary>
        /// Appends points in result order, then in point order, and skips results whose Analysis is
        /// null. The response, its Results list, each result and each non-null payload's
        /// PointsOfInterest list must be non-null, or indexing throws.
        /// </summary>
        internal static List<PointOfInterest> ExtractPointsOfInterest(AssetAnalysisBatchResponseDto response)
        {
            List<PointOfInterest> pointsOfInterest = new List<PointOfInterest>();
            for (int resultIndex = 0; resultIndex < response.Results.Count; resultIndex++)
            {
                AssetAnalysisPayloadDto payload = response.Results[resultIndex].Analysis;
                if (payload == null)
                {
                    continue;
                }

                for (int pointIndex = 0; pointIndex < payload.PointsOfInterest.Count; pointIndex++)
                {
                    pointsOfInterest.Add(ToPointOfInterest(payload, payload.PointsOfInterest[pointIndex]));
                }
            }

            return pointsOfInterest;
        }

        private static bool IsSupportedFileType(string fileType)
        {
            return string.Equals(fileType, Localization.StringTable.Ho(), StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(fileType, Localization.StringTable.wT(), StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(fileType, Localization.StringTable.wt(), StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(fileType, Localization.StringTable.wU(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Uses the trimmed hint, or a name formatted from the index if the hint is blank, then
        /// appends the separator and the type unless the name already has that extension. For
        /// example, "scan.bin" with type "abc" has extension "bin", which differs, so the type is
        /// appended; "scan.ABC" matches ignoring case and stays as it is.
        /// </summary>
        private static string BuildFileName(AssetRawData asset, int index, string fileType)
        {
            string fileName = (asset.FileNameHint ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(fileName))
            {
                fileName = string.Format(Localization.StringTable.wu(), index);
            }

            if (!string.IsNullOrWhiteSpace(fileType))
            {
                // Path.GetExtension returns an empty string for a name with no dot, which never
                // equals a non-blank type, so such names always get the suffix.
                string extension = Path.GetExtension(fileName)?.TrimStart('.');
                if (!string.Equals(extension, fileType, StringComparison.OrdinalIgnoreCase))
                {
                    fileName = fileName + Localization.StringTable.HP() + fileType;
                }
            }

            return fileName;
        }
    }
}
