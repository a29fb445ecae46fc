using ElvoLia.Interactors.Commands;
using Execution;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace ElvoLia.Tests
{
    public class GeometryKnowledgeTests
    {
        [Fact]
        public void InstancePlacementPrintsSupportClausesThenRotationThenScale()
        {
            string direction = LabelKeys.GetLabelText(LabelKeys.Code101);

            // "on" a support, relative to a reference, in the object's own frame, facing a target:
            // yaw is implied by the facing, so only pitch is printed.
            var relative = new InstanceVisualGeometryData
            {
                HasSupportPlacement = true,
                SupportSurfaceObjectID = " Floor ",
                SupportModeCode = 0,
                SupportPositionDirectionCode = LabelKeys.Code101,
                PlacementExpressionCode = 3,
                PlacementReferenceObjectID = new StringC(true, "Table"),
                Margin = new FloatC(true, 0.5f),
                Gap = new FloatC(true, 0.25f),
                SupportPlacementFrameCode = 2,
                SupportShiftXZ = new Vector2(1.5f, -2f),
                HeightOffsetY = -0.25f,
                FaceTargetObjectID = new StringC(true, "Door"),
                WorldRotationEuler = new Vector3(30f, 350f, 0f),
                WorldScale = new Vector3(2f, 1f, 1f)
            };
            Assert.Equal(
                "on Floor " + direction + " of Table, margin 0.50, gap 0.25, shift right 1.50, shift back 2.00, lower 0.25, face Door, "
                + "pitch 30.00, scale=(2.00, 1.00, 1.00)",
                relative.PrintDataReadable());

            // Compass words outside the object frame; no reference means no gap; yaw 350 reads as -10.
            var compass = new InstanceVisualGeometryData
            {
                HasSupportPlacement = true,
                SupportSurfaceObjectID = "Floor",
                SupportPositionDirectionCode = LabelKeys.Code101,
                Gap = new FloatC(true, 0.25f),
                SupportShiftXZ = new Vector2(-1f, 0f),
                HeightOffsetY = 0.5f,
                WorldRotationEuler = new Vector3(0f, 350f, 0f)
            };
            Assert.Equal("on Floor " + direction + ", shift west 1.00, raise 0.50, yaw -10.00", compass.PrintDataReadable());

            // A placement with no support, no rotation and unit scale prints nothing.
            Assert.Equal(string.Empty, new InstanceVisualGeometryData().PrintDataReadable());
        }

        [Fact]
        public void ShapeUsesScaledSizesWithAbsoluteScaleAndTheRequestedDecimals()
        {
            var data = new VisualGeometryData
            {
                MeshName = " Crate ",
                Neutral = new NeutralVisualGeometryData { NeutralBounds = new Bounds(Vector3.zero, new Vector3(2f, 1f, 4f)) },
                Instance = new InstanceVisualGeometryData { WorldScale = new Vector3(-1.5f, 2f, 1f) }
            };
            var settings = new ContextGroupRenderingSettings { FloatDecimals = 1 };
            Assert.Equal(
                "(Mesh: Crate): scaledSize=(3.0, 4.0), scaledHeight=2.0, scale=(-1.5, 2.0, 1.0)",
                data.PrintDataReadable(settings));

            // Unit scale keeps the plain labels; the JSON always carries metadata and neutral,
            // leaves out an absent instance and an empty list of points of interest.
            data.Instance = null;
            Assert.Equal("(Mesh: Crate): size=(2.00, 4.00), height=1.00", data.PrintDataReadable());
            JObject json = VisualGeometryDataPrinter.BuildDataJSON(data);
            Assert.NotNull(json["meshName"]);
            Assert.NotNull(json["metadata"]);
            Assert.Equal(4f, (float)json["neutral"]["neutralBounds"]["size"]["z"]);
            Assert.Null(json["neutral"]["pointsOfInterest"]);
            Assert.Null(json["instance"]);
        }
    }
}
