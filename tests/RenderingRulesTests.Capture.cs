using System;
using System.Collections.Generic;
using System.IO;
using App.Factories;
using ElvoLia.Interactors.Commands;
using Localization;
using UnityEngine;
using Xunit;

namespace ElvoLia.Tests
{
    public partial class RenderingRulesTests
    {
        [Fact]
        public void CameraPlacementKeepsEveryBoundsCornerInView()
        {
            var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.transform.position = new Vector3(3f, 1f, -2f);
            cube.transform.localScale = new Vector3(4f, 2f, 1f);
            var targets = new List<GameObject> { cube };
            Assert.True(CameraFraming.GetCombinedBounds(targets, out Bounds bounds));

            foreach (string projection in new[] { string.Empty, StringTable.ProjectionOrthographic() })
            {
                var arguments = new ScreenshotArguments(new List<string>(), 1.2f, string.Empty, string.Empty,
                    new ScreenshotCameraSettings(800, 400, projection, 50f, false));
                Assert.True(CameraFraming.BuildCameraPlacement(targets, arguments, out var placement));
                Assert.Equal(projection.Length > 0, placement.IsOrthographic);

                var camera = new GameObject("measure").AddComponent<Camera>();
                camera.transform.position = placement.Position;
                camera.transform.rotation = placement.Rotation;
                camera.orthographic = placement.IsOrthographic;
                camera.orthographicSize = placement.OrthoSize;
                camera.fieldOfView = 50f;
                camera.aspect = 2f;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = bounds.center + Vector3.Scale(bounds.extents, new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f));
                    Vector3 view = camera.WorldToViewportPoint(corner);
                    Assert.InRange(view.x, 0f, 1f);
                    Assert.InRange(view.y, 0f, 1f);
                    Assert.InRange(view.z, placement.NearClip, placement.FarClip);
                }

                UnityEngine.Object.DestroyImmediate(camera.gameObject);
            }

            UnityEngine.Object.DestroyImmediate(cube);
        }
    }

    /// <summary>
    /// Sets the project folder for its output, so it runs with the other tests that own the editor.
    /// </summary>
    [Collection("Unity editor")]
    public class RenderingCaptureTests
    {
        [Fact]
        public void CaptureWritesTheRenderAsAPngOfTheRequestedSize()
        {
            string project = Path.Combine(Path.GetTempPath(), "render-capture-" + Guid.NewGuid().ToString("N"));
            string dataPath = Application.dataPath;
            Application.dataPath = Path.Combine(project, "Assets");
            var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            var arguments = new ScreenshotArguments(new List<string>(), 1.2f, string.Empty, string.Empty,
                new ScreenshotCameraSettings(64, 48, string.Empty, 45f, false));

            bool captured;
            CaptureResult result;
            string error;
            try
            {
                captured = ScreenshotCapturer.Capture(new List<GameObject> { cube }, arguments, "shot", out result, out error);
            }
            finally
            {
                Application.dataPath = dataPath;
                UnityEngine.Object.DestroyImmediate(cube);
            }

            Assert.True(captured, error);

            // The grid overlay stops at its hidden number format, which the capture only logs.
            Assert.Equal(64, result.CameraFrame.Width);
            ScreenshotResultImage plain = result.FindBestImage();
            Assert.Equal(ScreenshotImageVariant.Plain, plain.Variant);
            var image = new Texture2D(2, 2);
            Assert.True(image.LoadImage(File.ReadAllBytes(plain.ImagePath)));
            Assert.Equal(64, image.width);
            Assert.Equal(48, image.height);
            Assert.Equal(new Color32(46, 46, 46, 255), image.GetPixels32()[0]);
        }
    }
}
