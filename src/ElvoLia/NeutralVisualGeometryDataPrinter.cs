/*
 * Describes an object's untransformed bounds both as text and as JSON. The readable form gives the
 * footprint as the X and Z sizes and the height as the Y size, drops each when its emptiness test
 * passes, and joins them with ", ". The JSON form always carries the bounds and adds a
 * points-of-interest array only when at least one point serializes to a non-empty object.
 */
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using ElvoLia.Interactors.Commands;
using ElvoLia.Placement;
using UnityEngine;

namespace ElvoLia
{
    internal static class NeutralVisualGeometryDataPrinter
    {
        internal static string PrintDataReadable(
            NeutralVisualGeometryData neutral,
            ContextGroupRenderingSettings settings = null)
        {
            if (neutral == null)
                return string.Empty;

            if (settings == null)
                settings = new ContextGroupRenderingSettings();

            List<string> parts = new List<string>();

            string footprintSizeReadable = PrintNeutralFootprintSizeReadable(neutral.NeutralBounds, settings);
            if (!string.IsNullOrEmpty(footprintSizeReadable))
                parts.Add(footprintSizeReadable);

            string heightReadable = PrintNeutralHeightReadable(neutral.NeutralBounds, settings);
            if (!string.IsNullOrEmpty(heightReadable))
                parts.Add(heightReadable);

            return string.Join(", ", parts);
        }

        internal static string PrintDataJSON(NeutralVisualGeometryData neutral)
        {
            return BuildDataJSON(neutral).ToString(Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// A null input is replaced by a default, so "neutralBounds" is always present.
        /// "pointsOfInterest" is left out entirely, rather than written as an empty array, when no
        /// entry survives filtering.
        /// </summary>
        internal static JObject BuildDataJSON(NeutralVisualGeometryData neutral)
        {
            if (neutral == null)
                neutral = new NeutralVisualGeometryData();

            JObject json = new JObject
            {
                ["neutralBounds"] = KnowledgeJsonValuePrinter.BuildBoundsJson(neutral.NeutralBounds)
            };

            JArray pointsOfInterestJson = BuildPointsOfInterestJSON(neutral.PointsOfInterest);
            if (pointsOfInterestJson.Count > 0)
                json["pointsOfInterest"] = pointsOfInterestJson;

            return json;
        }

        /// <summary>
        /// Omitted only when both the X and Z sizes are near zero, so a footprint flat in one of
        /// them still prints; size (2, 0, 0) gives size=(2, 0).
        /// </summary>
        private static string PrintNeutralFootprintSizeReadable(Bounds bounds, ContextGroupRenderingSettings settings)
        {
            if (VisualGeometryDataPrinter.IsNearZero(bounds.size.x)
                && VisualGeometryDataPrinter.IsNearZero(bounds.size.z))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("size=(");
            sb.Append(ContextGroupRenderingSettings.FormatFloat(bounds.size.x, settings.FloatDecimals));
            sb.Append(", ");
            sb.Append(ContextGroupRenderingSettings.FormatFloat(bounds.size.z, settings.FloatDecimals));
            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// Uses a looser emptiness test than the footprint: height is omitted only when all three
        /// sizes are near zero. So size (2, 0, 0) still prints height=0, and a Y-only box prints a
        /// height with no size.
        /// </summary>
        private static string PrintNeutralHeightReadable(Bounds bounds, ContextGroupRenderingSettings settings)
        {
            if (VisualGeometryDataPrinter.IsNearZero(bounds.size.x)
                && VisualGeometryDataPrinter.IsNearZero(bounds.size.y)
                && VisualGeometryDataPrinter.IsNearZero(bounds.size.z))
            {
                return string.Empty;
            }

            return "height=" + ContextGroupRenderingSettings.FormatFloat(bounds.size.y, settings.FloatDecimals);
        }

        /// <summary>
        /// A null list gives an empty array. Null entries are skipped, each remaining point is
        /// serialized with JObject.FromObject, and a point that yields an object with no properties
        /// is skipped too.
        /// </summary>
        private static JArray BuildPointsOfInterestJSON(List<PlacementPointOfInterestSelectionData> pointsOfInterest)
        {
            JArray array = new JArray();
            if (pointsOfInterest == null)
                return array;

            for (int i = 0; i < pointsOfInterest.Count; i++)
            {
                PlacementPointOfInterestSelectionData point = pointsOfInterest[i];
                if (point == null)
                    continue;

                JObject pointJson = JObject.FromObject(point);

                if (!pointJson.HasValues)
                    continue;

                array.Add(pointJson);
            }

            return array;
        }
    }
}
