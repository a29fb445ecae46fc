/*
 * Serialisable choice of a point of interest by ID, plus four render flags for its name,
 * description, offset and confidence. Every constructor path replaces a null ID with an empty
 * string.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using UnityEngine;

namespace ElvoLia.Placement
{
    [Serializable]
    internal class PlacementPointOfInterestSelectionData
    {
        [JsonProperty("pointOfInterestID")]
        [SerializeField]
        internal string PointOfInterestID;

        /// <summary>
        /// Here and on the three flags below, DefaultValue(true) with DefaultValueHandling.Populate
        /// tells Json.NET to set the flag to true when its key is absent. This matches the
        /// parameterless default instead of bool's false.
        /// </summary>
        [JsonProperty("renderName", DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
        [SerializeField]
        internal bool RenderName;

        [JsonProperty("renderDescription", DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
        [SerializeField]
        internal bool RenderDescription;

        [JsonProperty("renderOffset", DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
        [SerializeField]
        internal bool RenderOffset;

        [JsonProperty("renderConfidence", DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
        [SerializeField]
        internal bool RenderConfidence;

        internal PlacementPointOfInterestSelectionData()
        {
            PointOfInterestID = string.Empty;
            RenderName = true;
            RenderDescription = true;
            RenderOffset = true;
            RenderConfidence = true;
        }

        /// <summary>
        /// Unlike the terrain settings copy constructors, a null source here gives the full
        /// defaults: an empty ID and all four flags true.
        /// </summary>
        internal PlacementPointOfInterestSelectionData(PlacementPointOfInterestSelectionData other)
        {
            if (other == null)
            {
                PointOfInterestID = string.Empty;
                RenderName = true;
                RenderDescription = true;
                RenderOffset = true;
                RenderConfidence = true;

                return;
            }

            PointOfInterestID = other.PointOfInterestID ?? string.Empty;
            RenderName = other.RenderName;
            RenderDescription = other.RenderDescription;
            RenderOffset = other.RenderOffset;
            RenderConfidence = other.RenderConfidence;
        }

        /// <summary>
        /// Parameter names match the field keys, so JSON values for the ID and flags come in
        /// through this constructor; a null ID becomes empty.
        /// </summary>
        [JsonConstructor]
        internal PlacementPointOfInterestSelectionData(
            [JsonProperty("pointOfInterestID")] string pointOfInterestID,
            [JsonProperty("renderName")] bool renderName,
            [JsonProperty("renderDescription")] bool renderDescription,
            [JsonProperty("renderOffset")] bool renderOffset,
            [JsonProperty("renderConfidence")] bool renderConfidence)
        {
            PointOfInterestID = pointOfInterestID ?? string.Empty;
            RenderName = renderName;
            RenderDescription = renderDescription;
            RenderOffset = renderOffset;
            RenderConfidence = renderConfidence;
        }
    }
}
