/*
 * Holds a serializable record of ids, text fields, a confidence value, an optional direction
 * vector and an offset from the bounding-box pivot. Unity and Json.NET both read and write it
 * under the same camelCase keys. Each of the three constructors leaves every string field
 * non-null, replacing null with the empty string.
 */
using System;

using Newtonsoft.Json;

using UnityEngine;

namespace ElvoLia.Placement
{

    [Serializable]
    internal class PointOfInterest
    {
        [JsonProperty("id")]
        [SerializeField]
        internal string ID;

        [JsonProperty("meshGuid")]
        [SerializeField]
        internal string MeshGUID;

        [JsonProperty("name")]
        [SerializeField]
        internal string Name;

        [JsonProperty("description")]
        [SerializeField]
        internal string Description;

        [JsonProperty("confidence")]
        [SerializeField]
        internal float Confidence;

        [JsonProperty("frontViewDescription")]
        [SerializeField]
        internal string FrontViewDescription;

        [JsonProperty("directionVector")]
        [SerializeField]
        internal AssetAnalysisDirectionVectorDto DirectionVector;

        [JsonProperty("pointOfInterestOffsetToBoundingBoxPivot")]
        [SerializeField]
        internal Vector3 PointOfInterestOffsetFromBoundingBoxPivot;

        /// <summary>
        /// Parameterless construction gives empty strings, no direction vector, a zero offset and
        /// zero confidence.
        /// </summary>
        internal PointOfInterest()
        {
            ID = string.Empty;
            MeshGUID = string.Empty;
            Name = string.Empty;
            Description = string.Empty;
            FrontViewDescription = string.Empty;
            DirectionVector = null;
            PointOfInterestOffsetFromBoundingBoxPivot = Vector3.zero;
            Confidence = 0f;
        }

        /// <summary>
        /// A null source yields the same empty values as the parameterless constructor.
        /// </summary>
        internal PointOfInterest(PointOfInterest other)
        {
            if (other == null)
            {
                ID = string.Empty;
                MeshGUID = string.Empty;
                Name = string.Empty;
                Description = string.Empty;
                FrontViewDescription = string.Empty;
                DirectionVector = null;
                PointOfInterestOffsetFromBoundingBoxPivot = Vector3.zero;
                Confidence = 0f;
                return;
            }

            ID = other.ID ?? string.Empty;
            MeshGUID = other.MeshGUID ?? string.Empty;
            Name = other.Name ?? string.Empty;
            Description = other.Description ?? string.Empty;
            FrontViewDescription = other.FrontViewDescription ?? string.Empty;
            // The direction vector is copied into a new object, so changing the copy's X, Y, Z or
            // Description leaves the source untouched; a null vector stays null.
            DirectionVector = other.DirectionVector == null
                ? null
                : new AssetAnalysisDirectionVectorDto
                {
                    X = other.DirectionVector.X,
                    Y = other.DirectionVector.Y,
                    Z = other.DirectionVector.Z,
                    Description = other.DirectionVector.Description
                };
            // Vector3 is a struct, so this assignment copies the value.
            PointOfInterestOffsetFromBoundingBoxPivot = other.PointOfInterestOffsetFromBoundingBoxPivot;
            Confidence = other.Confidence;
        }

        /// <summary>
        /// Null string arguments are replaced with empty strings, while confidence and the offset
        /// are taken as given.
        /// </summary>
        [JsonConstructor]
        internal PointOfInterest(
            [JsonProperty("id")] string id,
            [JsonProperty("meshGuid")] string meshGuid,
            [JsonProperty("name")] string name,
            [JsonProperty("description")] string description,
            [JsonProperty("confidence")] float confidence,
            [JsonProperty("frontViewDescription")] string frontViewDescription,
            [JsonProperty("directionVector")] AssetAnalysisDirectionVectorDto directionVector,
            [JsonProperty("pointOfInterestOffsetToBoundingBoxPivot")]
            Vector3 pointOfInterestOffsetFromBoundingBoxPivot)
        {
            ID = id ?? string.Empty;
            MeshGUID = meshGuid ?? string.Empty;
            Name = name ?? string.Empty;
            Description = description ?? string.Empty;
            FrontViewDescription = frontViewDescription ?? string.Empty;
            // Unlike the copy constructor, this keeps the same direction vector reference, which
            // may be null.
            DirectionVector = directionVector;
            PointOfInterestOffsetFromBoundingBoxPivot = pointOfInterestOffsetFromBoundingBoxPivot;
            Confidence = confidence;
        }
    }
}
