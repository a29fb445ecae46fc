/*
 * Defines the JSON shapes, read and written with Newtonsoft.Json, for asset analysis exchanges. A
 * batch response carries per-asset results. A check request lists GUIDs, and the check response
 * pairs each GUID with a found flag and an optional result. Each result wraps a payload with a
 * front-view description, a direction vector and points of interest that have coordinates and a
 * confidence. The classes hold only fields. List fields start as empty lists, so a reply missing
 * those keys still gives a collection to iterate.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ElvoLia
{
    [Serializable]
    public class AssetAnalysisBatchResponseDto
    {
        [JsonProperty("batch_id")]
        public string BatchID;

        [JsonProperty("total_assets")]
        public int TotalAssets;

        [JsonProperty("successful_assets")]
        public int SuccessfulAssets;

        [JsonProperty("failed_assets")]
        public int FailedAssets;

        /// <summary>
        /// Starts as an empty list, so a batch without a results key deserializes to no results
        /// instead of null. The three counts above come straight from the JSON and are not derived
        /// from this list.
        /// </summary>
        [JsonProperty("results")]
        public List<AssetAnalysisResultDto> Results = new List<AssetAnalysisResultDto>();
    }

    [Serializable]
    public class AssetAnalysisCheckRequestDto
    {
        public AssetAnalysisCheckRequestDto()
        {
            GUIDs = new List<string>();
        }

        /// <summary>
        /// Copies the sequence into a new list, so later changes to the caller's collection do not
        /// reach the request. A null argument gives an empty list, the same as the parameterless
        /// constructor.
        /// </summary>
        public AssetAnalysisCheckRequestDto(IEnumerable<string> guids)
        {
            GUIDs = guids != null ? new List<string>(guids) : new List<string>();
        }

        [JsonProperty("guids")]
        public List<string> GUIDs;
    }

    [Serializable]
    public class AssetAnalysisCheckResultDto
    {
        [JsonProperty("guid")]
        public string GUID;

        [JsonProperty("found")]
        public bool Found;

        /// <summary>
        /// Has no default, so it stays null whenever the JSON has no result key; check it before
        /// use.
        /// </summary>
        [JsonProperty("result")]
        public AssetAnalysisResultDto Result;
    }

    [Serializable]
    public class AssetAnalysisCheckResponseDto
    {
        [JsonProperty("results")]
        public List<AssetAnalysisCheckResultDto> Results = new List<AssetAnalysisCheckResultDto>();
    }

    [Serializable]
    public class AssetAnalysisResultDto
    {
        [JsonProperty("input_filename")]
        public string InputFileName;

        [JsonProperty("status")]
        public string Status;

        /// <summary>
        /// Has no default, so a result whose JSON lacks an analysis object leaves this null.
        /// </summary>
        [JsonProperty("analysis")]
        public AssetAnalysisPayloadDto Analysis;

        [JsonProperty("error")]
        public string Error;
    }

    [Serializable]
    public class AssetAnalysisPayloadDto
    {
        [JsonProperty("front_view_description")]
        public string FrontViewDescription;

        [JsonProperty("direction_vector")]
        public AssetAnalysisDirectionVectorDto DirectionVector;

        [JsonProperty("points_of_interest")]
        public List<AssetAnalysisPointOfInterestDto> PointsOfInterest = new List<AssetAnalysisPointOfInterestDto>();
    }

    [Serializable]
    public class AssetAnalysisDirectionVectorDto
    {
        [JsonProperty("x")]
        public float X;

        [JsonProperty("y")]
        public float Y;

        [JsonProperty("z")]
        public float Z;

        [JsonProperty("description")]
        public string Description;
    }

    [Serializable]
    public class AssetAnalysisPointOfInterestDto
    {
        [JsonProperty("id")]
        public string Id;

        [JsonProperty("name")]
        public string Name;

        [JsonProperty("description")]
        public string Description;

        [JsonProperty("x")]
        public float X;

        [JsonProperty("y")]
        public float Y;

        [JsonProperty("z")]
        public float Z;

        [JsonProperty("confidence")]
        public float Confidence;
    }
}
