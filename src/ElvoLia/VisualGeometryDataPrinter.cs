/*
 * Renders a full visual geometry record by combining a mesh-and-shape phrase with the instance's
 * own readable text, and assembles nested JSON from the neutral and instance builders. It also
 * holds numeric helpers that the other two printers call: near-zero and near-one tests against a
 * single epsilon, and angle folding. Shape text starts from the neutral bounds but multiplies them
 * by the absolute instance scale on any axis group whose scale is not 1, switching the label to
 * its scaled form.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ElvoLia;
using ElvoLia.Interactors.Commands;
using UnityEngine;

namespace ElvoLia
{
    internal static class VisualGeometryDataPrinter
    {
        /// <summary>
        /// Tolerance for every near-zero and near-one test; floats are widened to double before the
        /// comparison, so any magnitude up to 1e-6 counts as zero.
        /// </summary>
        private const double RenderEpsilon = 1e-6d;

        /// <summary>
        /// A null record yields an empty string. The mesh-and-shape phrase comes first, then the
        /// instance text, which is skipped when Instance is null; settings are defaulted once here
        /// and passed down.
        /// </summary>
        internal static string PrintDataReadable(VisualGeometryData visualGeometryData,
            ContextGroupRenderingSettings settings = null)
        {
            if (visualGeometryData == null)
                return string.Empty;

            if (settings == null)
                settings = new ContextGroupRenderingSettings();

            List<string> parts = new List<string>();

            string meshAndShapeReadable = PrintMeshAndShapeReadable(
                visualGeometryData.MeshName,
                visualGeometryData.Neutral,
                visualGeometryData.Instance,
                settings);

            if (!string.IsNullOrEmpty(meshAndShapeReadable))
                parts.Add(meshAndShapeReadable);

            string instanceReadable = visualGeometryData.Instance == null
                ? string.Empty
                : visualGeometryData.Instance.PrintDataReadable(settings);

            if (!string.IsNullOrEmpty(instanceReadable))
                parts.Add(instanceReadable);

            return string.Join(", ", parts);
        }

        internal static string PrintDataJSON(VisualGeometryData visualGeometryData)
        {
            return BuildDataJSON(visualGeometryData).ToString(Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// A null record gives an empty object, whereas the neutral and instance builders
        /// substitute defaults. meshName appears only when non-blank; metadata and neutral are
        /// always present, with defaults replacing nulls; instance appears only when the record has
        /// one.
        /// </summary>
        internal static JObject BuildDataJSON(VisualGeometryData visualGeometryData)
        {
            if (visualGeometryData == null)
                return new JObject();

            JObject json = new JObject();

            if (!string.IsNullOrWhiteSpace(visualGeometryData.MeshName))
                json["meshName"] = visualGeometryData.MeshName;
            
            json["metadata"] = JObject.FromObject(visualGeometryData.HiddenGeometryMetadata ?? new HiddenGeometryMetadata());

            json["neutral"] = NeutralVisualGeometryDataPrinter.BuildDataJSON(visualGeometryData.Neutral);

            if (visualGeometryData.Instance != null)
                json["instance"] = InstanceVisualGeometryDataPrinter.BuildDataJSON(visualGeometryData.Instance);

            return json;
        }

        internal static bool IsNearZero(float value)
        {
            return Math.Abs(value) <= RenderEpsilon;
        }

        internal static bool IsNearOne(float value)
        {
            return Math.Abs(value - 1f) <= RenderEpsilon;
        }

        /// <summary>
        /// Folds any angle into (-180, 180]. C# % keeps the dividend's sign, so the value then lies
        /// in (-360, 360) and one correction in each direction is enough: 350 becomes -10, -190
        /// becomes 170, -180 becomes 180 and 540 becomes 180. Results within epsilon of zero are
        /// snapped to exactly 0.
        /// </summary>
        internal static float NormalizeAngleToSignedDegrees(float angle)
        {
            angle %= 360f;

            if (angle > 180f)
                angle -= 360f;

            if (angle <= -180f)
                angle += 360f;

            if (VisualGeometryDataPrinter.IsNearZero(angle))
                return 0f;

            return angle;
        }

        /// <summary>
        /// Trims the mesh name and drops a blank one. With a name and shape parts the result is
        /// "(Mesh: name): parts", with only a name it is "(Mesh: name)", and without a name it is
        /// just the parts, which may be empty. A null neutral is replaced by a default, whose
        /// bounds then decide whether any shape part prints.
        /// </summary>
        private static string PrintMeshAndShapeReadable(
            string meshName,
            NeutralVisualGeometryData neutral,
            InstanceVisualGeometryData instance,
            ContextGroupRenderingSettings settings)
        {
            if (neutral == null)
                neutral = new NeutralVisualGeometryData();

            if (settings == null)
                settings = new ContextGroupRenderingSettings();

            meshName = string.IsNullOrWhiteSpace(meshName)
                ? string.Empty
                : meshName.Trim();

            List<string> shapeParts = new List<string>();

            string footprintSizeReadable = PrintFootprintSizeReadable(neutral.NeutralBounds, instance, settings);
            if (!string.IsNullOrEmpty(footprintSizeReadable))
                shapeParts.Add(footprintSizeReadable);

            string heightReadable = PrintHeightReadable(neutral.NeutralBounds, instance, settings);
            if (!string.IsNullOrEmpty(heightReadable))
                shapeParts.Add(heightReadable);

            if (string.IsNullOrEmpty(meshName))
                return string.Join(", ", shapeParts);

            string meshReadable = "(Mesh: " + meshName + ")";

            if (shapeParts.Count == 0)
                return meshReadable;

            return meshReadable + ": " + string.Join(", ", shapeParts);
        }

        /// <summary>
        /// Empty when both the neutral X and Z sizes are near zero, and a missing instance counts
        /// as unit scale. If either the X or Z scale is not 1, both axes are multiplied by their
        /// absolute scale and labelled scaledSize. Example: size (2, 1, 4) with scale (0.5, 1, -2)
        /// gives scaledSize=(1, 8), while scale (1, 3, 1) leaves size=(2, 4).
        /// </summary>
        private static string PrintFootprintSizeReadable(
            Bounds neutralBounds,
            InstanceVisualGeometryData instance,
            ContextGroupRenderingSettings settings)
        {
            if (VisualGeometryDataPrinter.IsNearZero(neutralBounds.size.x)
                && VisualGeometryDataPrinter.IsNearZero(neutralBounds.size.z))
            {
                return string.Empty;
            }

            Vector3 worldScale = instance == null ? Vector3.one : instance.WorldScale;

            bool hasScaledFootprint =
                !VisualGeometryDataPrinter.IsNearOne(worldScale.x) ||
                !VisualGeometryDataPrinter.IsNearOne(worldScale.z);

            string labelPrefix = hasScaledFootprint ? "scaledSize" : "size";

            float x = hasScaledFootprint
                ? neutralBounds.size.x * UnityEngine.Mathf.Abs(worldScale.x)
                : neutralBounds.size.x;

            float z = hasScaledFootprint
                ? neutralBounds.size.z * UnityEngine.Mathf.Abs(worldScale.z)
                : neutralBounds.size.z;

            return
                labelPrefix +
                "=(" +
                ContextGroupRenderingSettings.FormatFloat(x, settings.FloatDecimals) +
                ", " +
                ContextGroupRenderingSettings.FormatFloat(z, settings.FloatDecimals) +
                ")";
        }

        /// <summary>
        /// Uses the same emptiness rule as the neutral height, but only the Y scale decides the
        /// switch to scaledHeight. So size (2, 1, 4) with scale (1, 3, 1) prints scaledHeight=3
        /// even though the footprint stays unscaled.
        /// </summary>
        private static string PrintHeightReadable(
            Bounds neutralBounds,
            InstanceVisualGeometryData instance,
            ContextGroupRenderingSettings settings)
        {
            if (VisualGeometryDataPrinter.IsNearZero(neutralBounds.size.x)
                && VisualGeometryDataPrinter.IsNearZero(neutralBounds.size.y)
                && VisualGeometryDataPrinter.IsNearZero(neutralBounds.size.z))
            {
                return string.Empty;
            }

            Vector3 worldScale = instance == null ? Vector3.one : instance.WorldScale;

            bool hasScaledHeight = !VisualGeometryDataPrinter.IsNearOne(worldScale.y);

            string labelPrefix = hasScaledHeight ? "scaledHeight" : "height";

            float height = hasScaledHeight
                ? neutralBounds.size.y * UnityEngine.Mathf.Abs(worldScale.y)
                : neutralBounds.size.y;

            return
                labelPrefix +
                "=" +
                ContextGroupRenderingSettings.FormatFloat(height, settings.FloatDecimals);
        }
    }
}
