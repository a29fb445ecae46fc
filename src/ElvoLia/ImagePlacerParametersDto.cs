/*
 * Holds the parameters for an image placer request: optional source image URLs keyed by string, a
 * grid given as columns, rows and line thickness, and placement targets. Each target names an
 * asset, a description, a count, an anchor type and free-text rules. Every field has both
 * JsonProperty and Unity's SerializeField, so the same object can go out as JSON and be kept by
 * Unity.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia
{
    [Serializable]
    public class ImagePlacerParametersDto
    {
        /// <summary>
        /// Left out of the JSON when null instead of being sent as an explicit null.
        /// </summary>
        [JsonProperty("sourceImageUrls", NullValueHandling = NullValueHandling.Ignore)]
        [SerializeField]
        public Dictionary<string, string> SourceImageUrls;

        [JsonProperty("grid")]
        [SerializeField]
        public ImagePlacerGridDto Grid;

        [JsonProperty("placementTargets")]
        [SerializeField]
        public List<ImagePlacerPlacementTargetDto> PlacementTargets;

        [JsonProperty("returnSummary")]
        [SerializeField]
        public bool ReturnSummary;
    }

    [Serializable]
    public class ImagePlacerGridDto
    {
        [JsonProperty("columns")]
        [SerializeField]
        public int Columns;

        [JsonProperty("rows")]
        [SerializeField]
        public int Rows;

        [JsonProperty("lineThickness")]
        [SerializeField]
        public int LineThickness;
    }

    [Serializable]
    public class ImagePlacerPlacementTargetDto
    {
        [JsonProperty("assetId")]
        [SerializeField]
        public string AssetId;

        [JsonProperty("description")]
        [SerializeField]
        public string Description;

        [JsonProperty("count")]
        [SerializeField]
        public int Count;

        [JsonProperty("anchorType")]
        [SerializeField]
        public string AnchorType;

        [JsonProperty("rules")]
        [SerializeField]
        public string Rules;
    }
}
