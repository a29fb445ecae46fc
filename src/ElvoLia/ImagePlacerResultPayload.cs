/*
 * Holds the shapes for image placer traffic: point-of-interest selections, a dev-tool request, a
 * screenshot upload reply, and the placer result with its placements. A placement may carry its
 * spot as pivot, center, screen or fallback UV points, and a world position under any of three
 * JSON keys. TryGetPlacementUv and TryGetWorldPos each take the first of these that is present, in
 * a fixed order, and report through a source label which one they used. The result's
 * ConvertUvToBottomLeft flips V on every placement when the origin matches one StringTable value,
 * then stores another value as the origin. UV reads should therefore follow that conversion.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia
{
    [Serializable]
    public class PointOfInterestSelectorQueryResult
    {
        [JsonProperty("aiResponse", NullValueHandling = NullValueHandling.Ignore)]
        public string AiResponse;

        /// <summary>
        /// Starts as an empty list, so a reply without this key gives no selections instead of
        /// null.
        /// </summary>
        [JsonProperty("selectedPointOfInterestIds")]
        public List<string> SelectedPointOfInterestIds = new List<string>();
    }

    [Serializable]
    public class ImagePlacerDevToolRequestData
    {
        [JsonProperty("userPrompt")]
        public string UserPrompt;

        [JsonProperty("sourceImageUrls")]
        public Dictionary<string, string> SourceImageUrls;
    }

    [Serializable]
    public class ScreenshotUploadResponsePayload
    {
        [JsonProperty("id")]
        public string Id;

        [JsonProperty("url")]
        public string Url;

        [JsonProperty("signed_url")]
        public string SignedUrl;
    }

    [Serializable]
    public class ImagePlacerResultPayload
    {
        [JsonProperty("text")]
        public string Text;

        [JsonProperty("imageUrl")]
        public string ImageUrl;

        [JsonProperty("originalImageUrl")]
        public string OriginalImageUrl;

        [JsonProperty("uvOrigin")]
        public string UvOrigin;

        [JsonProperty("coordinateOrigin")]
        public string CoordinateOrigin;

        [JsonProperty("placementPointSemantic")]
        public string PlacementPointSemantic;

        [JsonProperty("predictedDepthEncoding")]
        public string PredictedDepthEncoding;

        [JsonProperty("placements")]
        public List<ImagePlacerPlacementPayload> Placements;

        [JsonProperty("debugOverlayDataUri")]
        public string DebugOverlayDataUri;

        [JsonProperty("gridOverlayDataUri")]
        public string GridOverlayDataUri;

        [JsonProperty("depthMapDataUri")]
        public string DepthMapDataUri;

        /// <summary>
        /// Prefers UvOrigin, then CoordinateOrigin, and skips either one when it is null, empty or
        /// whitespace. With neither set it returns the StringTable.CL() value. A result with no
        /// origin fields is therefore treated as having that origin and gets flipped by
        /// ConvertUvToBottomLeft.
        /// </summary>
        public string GetUvOrigin()
        {
            if (!string.IsNullOrWhiteSpace(UvOrigin))
                return UvOrigin;
            if (!string.IsNullOrWhiteSpace(CoordinateOrigin))
                return CoordinateOrigin;
            return Localization.StringTable.CL();
        }

        /// <summary>
        /// Returns at once unless the effective origin equals StringTable.CL(), ignoring case.
        /// Otherwise it flips V on each non-null placement and then rewrites both origin fields.
        /// </summary>
        public void ConvertUvToBottomLeft()
        {
            if (!string.Equals(GetUvOrigin(), Localization.StringTable.CL(), StringComparison.OrdinalIgnoreCase))
                return;

            if (Placements != null)
            {
                for (int i = 0; i < Placements.Count; i++)
                {
                    if (Placements[i] != null)
                        Placements[i].ConvertUvToBottomLeft();
                }
            }

            // Both fields are overwritten because GetUvOrigin reads UvOrigin first and would
            // otherwise go on returning the old value.
            UvOrigin = Localization.StringTable.Bj();
            CoordinateOrigin = Localization.StringTable.Bj();
        }
    }

    [Serializable]
    public class ImagePlacerPlacementPayload
    {
        [JsonProperty("assetId")]
        public string AssetId;

        [JsonProperty("label")]
        public string Label;

        [JsonProperty("description")]
        public string Description;

        [JsonProperty("pivot")]
        public ImagePlacerPointPayload Pivot;

        [JsonProperty("center")]
        public ImagePlacerPointPayload Center;

        [JsonProperty("screen")]
        public ImagePlacerPointPayload Screen;

        /// <summary>
        /// Nullable, so a missing or null depth stays distinct from a depth of zero.
        /// </summary>
        [JsonProperty("predictedDepth")]
        public float? PredictedDepth;

        [JsonProperty("cubeSize")]
        public ImagePlacerCubeSizePayload CubeSize;

        [JsonProperty("yawDegrees")]
        public float YawDegrees;

        [JsonProperty("gridCell")]
        public string GridCell;

        [JsonProperty("confidence")]
        public float Confidence;

        [JsonProperty("reason")]
        public string Reason;

        [JsonProperty("fallbacks")]
        public List<ImagePlacerPointPayload> Fallbacks;

        /// <summary>
        /// These three fields accept a world position written as worldPos, worldPosition or
        /// world_position. TryGetWorldPos checks them in that order.
        /// </summary>
        [JsonProperty("worldPos")]
        public ImagePlacerWorldPointPayload WorldPos;

        [JsonProperty("worldPosition")]
        public ImagePlacerWorldPointPayload WorldPosition;

        [JsonProperty("world_position")]
        public ImagePlacerWorldPointPayload WorldPositionSnake;

        /// <summary>
        /// Returns the first non-null of WorldPos, WorldPosition and WorldPositionSnake as a
        /// Vector3, with source set to a matching StringTable label. When two keys are present, the
        /// earlier one wins. When all are null it returns false, with Vector3.zero and an empty
        /// source.
        /// </summary>
        public bool TryGetWorldPos(out Vector3 worldPos, out string source)
        {
            worldPos = Vector3.zero;
            source = string.Empty;

            if (WorldPos != null)
            {
                worldPos = WorldPos.ToVector3();
                source = Localization.StringTable.CP();
                return true;
            }

            if (WorldPosition != null)
            {
                worldPos = WorldPosition.ToVector3();
                source = Localization.StringTable.Cp();
                return true;
            }

            if (WorldPositionSnake != null)
            {
                worldPos = WorldPositionSnake.ToVector3();
                source = Localization.StringTable.CQ();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces V with 1 - V on Pivot, Center, Screen and every fallback, skipping nulls; U is
        /// left alone. For example, a pivot at (0.3, 0.2) becomes (0.3, 0.8). A second call would
        /// restore the old values, which is why the result-level method checks the origin before
        /// calling this.
        /// </summary>
        public void ConvertUvToBottomLeft()
        {
            FlipV(Pivot);
            FlipV(Center);
            FlipV(Screen);
            if (Fallbacks == null)
                return;
            for (int i = 0; i < Fallbacks.Count; i++)
                FlipV(Fallbacks[i]);
        }

        private static void FlipV(ImagePlacerPointPayload point)
        {
            if (point != null)
                point.V = 1f - point.V;
        }

        /// <summary>
        /// Takes the first non-null of Pivot, Center and Screen, then the first non-null fallback
        /// in list order. A fallback's source label is StringTable.CS(), then its index, then
        /// StringTable.Cj(). For example, with the three named points null and Fallbacks [null,
        /// (0.4, 0.6)], it returns true with u 0.4, v 0.6 and index 1 in the source. With nothing
        /// set it returns false, with zeros and an empty source.
        /// </summary>
        public bool TryGetPlacementUv(out float u, out float v, out string source)
        {
            u = 0f;
            v = 0f;
            source = string.Empty;

            if (Pivot != null)
            {
                u = Pivot.U;
                v = Pivot.V;
                source = Localization.StringTable.Cq();
                return true;
            }

            if (Center != null)
            {
                u = Center.U;
                v = Center.V;
                source = Localization.StringTable.CR();
                return true;
            }

            if (Screen != null)
            {
                u = Screen.U;
                v = Screen.V;
                source = Localization.StringTable.Cr();
                return true;
            }

            if (Fallbacks != null)
            {
                for (int i = 0; i < Fallbacks.Count; i++)
                {
                    ImagePlacerPointPayload fallback = Fallbacks[i];
                    if (fallback != null)
                    {
                        u = fallback.U;
                        v = fallback.V;
                        source = Localization.StringTable.CS() + i.ToString() + Localization.StringTable.Cj();
                        return true;
                    }
                }
            }

            return false;
        }
    }

    [Serializable]
    public class ImagePlacerPointPayload
    {
        [JsonProperty("u")]
        public float U;

        [JsonProperty("v")]
        public float V;
    }

    [Serializable]
    public class ImagePlacerWorldPointPayload
    {
        [JsonProperty("x")]
        public float X;

        [JsonProperty("y")]
        public float Y;

        [JsonProperty("z")]
        public float Z;

        public Vector3 ToVector3()
        {
            return new Vector3(X, Y, Z);
        }
    }

    [Serializable]
    public class ImagePlacerCubeSizePayload
    {
        [JsonProperty("x")]
        public float X;

        [JsonProperty("y")]
        public float Y;

        [JsonProperty("z")]
        public float Z;
    }
}
