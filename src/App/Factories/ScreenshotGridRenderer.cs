/*
 * Draws a measuring grid onto a copy of an already captured image and saves it as a PNG. Capture
 * checks its inputs and takes the targets' combined bounds, then TryBuildLayout picks a spacing
 * from how many pixels one world unit covers at the bounds center. DrawGrid projects each grid
 * line through the camera into DrawSegment, which colors short pieces by raycasts in the targets'
 * physics scene and rasterizes them via DrawLine, DrawDisc and BlendPixel. DrawScaleLabel then
 * adds a panel stating the spacing. All drawing shares one Color32 array addressed with y counted
 * from the top, which BlendPixel maps to the texture's bottom-up rows.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;
using ElvoLia.Interactors.Commands;
using Localization;

namespace App.Factories
{
    internal static class ScreenshotGridRenderer
    {
        /// <summary>
        /// World-space grid parameters computed once by TryBuildLayout and read by DrawGrid and
        /// DrawScaleLabel. Positions and steps are in world units, and line widths are in pixels.
        /// </summary>
        private struct GridLayout
        {
            internal Vector3 Center;
            internal float BaseHeight;
            internal float HalfExtentX;
            internal float HalfExtentZ;
            internal float Step;
            internal float MajorStep;
            internal float MinorLineWidth;
            internal float MajorLineWidth;
            internal float AxisLineWidthValue;
        }

        /// <summary>
        /// The grid reaches 15% past the targets' bounds on each horizontal axis.
        /// </summary>
        private const float ExtentMargin = 1.15f;

        /// <summary>
        /// Every fifth line counted from the center line is drawn as a major line, and the major
        /// spacing shown in the label is five steps.
        /// </summary>
        private const int MajorLineInterval = 5;

        private const float MinTargetPixels = 28f;

        private const float MaxTargetPixels = 56f;

        private const float MinorLineScale = 1.15f;

        private const float MajorLineScale = 2f;

        private const float AxisLineScale = 2.75f;

        private const float VisibleAlpha = 1f;

        /// <summary>
        /// Alpha multiplier for line pieces hidden behind geometry, so they stay faintly visible
        /// instead of disappearing.
        /// </summary>
        private const float OccludedAlpha = 0.28f;

        /// <summary>
        /// The occlusion ray stops this far short of the grid point, so it does not hit geometry
        /// lying exactly at the point.
        /// </summary>
        private const float RaycastEpsilon = 0.01f;

        /// <summary>
        /// Used twice: as the fraction of the step by which the grid is lifted above the bounds'
        /// lowest point, and as the margin by which a hit must lie before the grid point to count
        /// as occluding.
        /// </summary>
        private const float SurfaceTolerance = 0.02f;

        /// <summary>
        /// Returns false with a message from StringTable when an input is missing or when the
        /// bounds or layout cannot be computed. Exceptions while building and writing the image are
        /// logged and also return false. The source texture is expected to hold width by height
        /// pixels and the camera to render at that size, since screen coordinates are used directly
        /// as pixel positions.
        /// </summary>
        internal static bool Capture(Camera camera, Texture2D sourceTexture, List<GameObject> targets, int width, int height, string outputPath, CaptureResult result, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (camera == null)
            {
                errorMessage = StringTable.VT();
                return false;
            }
            if (sourceTexture == null)
            {
                errorMessage = StringTable.vQ();
                return false;
            }
            if (targets == null || targets.Count == 0)
            {
                errorMessage = StringTable.vq();
                return false;
            }
            Bounds bounds;
            if (!CameraFraming.GetCombinedBounds(targets, out bounds))
            {
                errorMessage = StringTable.vR();
                return false;
            }
            GridLayout layout;
            if (!TryBuildLayout(camera, bounds, width, height, out layout))
            {
                errorMessage = StringTable.vr();
                return false;
            }
            GameObject sceneObject = ScreenshotPaths.FindFirstValidObject(targets);
            if (sceneObject == null)
            {
                errorMessage = StringTable.vS();
                return false;
            }
            // Occlusion rays run in the physics scene of the first object
            // ScreenshotPaths.FindFirstValidObject returns, so targets in a separate preview scene
            // are tested against that scene's colliders.
            PhysicsScene physicsScene = sceneObject.scene.GetPhysicsScene();
            Texture2D outputTexture = null;
            try
            {
                // The output texture is temporary and hidden from saving. The finally block
                // destroys it on success and failure alike, after its PNG bytes are written.
                outputTexture = new Texture2D(width, height, TextureFormat.RGBA32, false, false);
                outputTexture.hideFlags = HideFlags.HideAndDontSave;
                // Drawing happens on this copy of the pixels. The grid goes first, so the label
                // panel is blended over it.
                Color32[] pixels = sourceTexture.GetPixels32();
                DrawGrid(pixels, width, height, camera, physicsScene, layout);
                DrawScaleLabel(pixels, width, height, layout);
                outputTexture.SetPixels32(pixels);
                outputTexture.Apply(false, false);
                byte[] pngBytes = outputTexture.EncodeToPNG();
                File.WriteAllBytes(outputPath, pngBytes);
                // The image is recorded only after the file is written, with its path's separators
                // normalized.
                result.AddImage(new ScreenshotResultImage(Stage.Prepare, ScreenshotPaths.NormalizeSeparators(outputPath)));
                return true;
            }
            catch (Exception exception)
            {
                errorMessage = StringTable.vs();
                Debug.LogError(string.Format(StringTable.vT(), exception));
                return false;
            }
            finally
            {
                if (outputTexture != null)
                {
                    UnityEngine.Object.DestroyImmediate(outputTexture);
                }
            }
        }

        private static bool TryBuildLayout(Camera camera, Bounds bounds, int width, int height, out GridLayout layout)
        {
            layout = default(GridLayout);
            // Zero means neither horizontal direction projects in front of the camera, so no
            // spacing can be derived.
            float pixelsPerMeter = GetPixelsPerMeter(camera, bounds.center);
            if (pixelsPerMeter <= 0f)
            {
                return false;
            }
            // For example, a 1920 by 1080 capture targets 1080 times 0.0425, or 45.9 pixels, which
            // lies inside 28 to 56. At 100 pixels per unit that is 0.459 units, which snaps to 0.5
            // and gives a major step of 2.5.
            float step = SnapToNiceStep(Mathf.Clamp(Mathf.Min(width, height) * 0.0425f, MinTargetPixels, MaxTargetPixels) / pixelsPerMeter);
            if (step <= 0f)
            {
                return false;
            }
            float majorStep = step * MajorLineInterval;
            // Widths scale with the shorter image side relative to 1024, kept between 0.85 and
            // 1.75; for 1080 this is about 1.05.
            float lineScale = Mathf.Clamp(Mathf.Min(width, height) / 1024f, 0.85f, 1.75f);
            // BaseHeight lifts the grid above the bounds' lowest point by step times 0.02, kept
            // within 0.0025 to 0.25, which is 0.01 for a step of 0.5. Half extents are at least
            // 1.25 major steps, so at least one major line falls on each side of the center even
            // for a tiny target.
            layout = new GridLayout
            {
                Center = bounds.center,
                BaseHeight = bounds.min.y + Mathf.Clamp(step * SurfaceTolerance, 0.0025f, 0.25f),
                HalfExtentX = Mathf.Max(bounds.extents.x * ExtentMargin, majorStep * 1.25f),
                HalfExtentZ = Mathf.Max(bounds.extents.z * ExtentMargin, majorStep * 1.25f),
                Step = step,
                MajorStep = majorStep,
                MinorLineWidth = MinorLineScale * lineScale,
                MajorLineWidth = MajorLineScale * lineScale,
                AxisLineWidthValue = AxisLineScale * lineScale
            };
            return true;
        }

        private static void DrawGrid(Color32[] pixels, int width, int height, Camera camera, PhysicsScene physicsScene, GridLayout layout)
        {
            // Extents are rounded up to whole steps, so lines end on grid crossings, and each axis
            // gets 2 times range plus 1 lines. With a half extent of 3.125 and a step of 0.5, the
            // range is 7, so 15 lines are drawn with majors at indices 5 and -5.
            int rangeX = Mathf.CeilToInt(layout.HalfExtentX / layout.Step);
            int rangeZ = Mathf.CeilToInt(layout.HalfExtentZ / layout.Step);
            float extentX = rangeX * layout.Step;
            float extentZ = rangeZ * layout.Step;
            for (int index = -rangeX; index <= rangeX; index++)
            {
                // Lines are placed relative to the bounds center, not the world origin, so index 0
                // passes through the targets' center and gets its own color and the widest stroke.
                float worldX = layout.Center.x + index * layout.Step;
                Vector3 from = new Vector3(worldX, layout.BaseHeight, layout.Center.z - extentZ);
                Vector3 to = new Vector3(worldX, layout.BaseHeight, layout.Center.z + extentZ);
                bool isAxis = index == 0;
                bool isMajor = index != 0 && Mathf.Abs(index) % MajorLineInterval == 0;
                Color32 visibleColor = isAxis ? WithAlpha(new Color32(89, 166, 255, 184), VisibleAlpha) : isMajor ? WithAlpha(new Color32(255, 255, 255, 86), VisibleAlpha) : WithAlpha(new Color32(255, 255, 255, 46), VisibleAlpha);
                Color32 occludedColor = isAxis ? WithAlpha(new Color32(89, 166, 255, 184), OccludedAlpha) : isMajor ? WithAlpha(new Color32(255, 255, 255, 86), OccludedAlpha) : WithAlpha(new Color32(255, 255, 255, 46), OccludedAlpha);
                float thickness = isAxis ? layout.AxisLineWidthValue : isMajor ? layout.MajorLineWidth : layout.MinorLineWidth;
                DrawSegment(pixels, width, height, camera, physicsScene, from, to, thickness, visibleColor, occludedColor);
            }
            for (int index = -rangeZ; index <= rangeZ; index++)
            {
                float worldZ = layout.Center.z + index * layout.Step;
                Vector3 from = new Vector3(layout.Center.x - extentX, layout.BaseHeight, worldZ);
                Vector3 to = new Vector3(layout.Center.x + extentX, layout.BaseHeight, worldZ);
                bool isAxis = index == 0;
                bool isMajor = index != 0 && Mathf.Abs(index) % MajorLineInterval == 0;
                Color32 visibleColor = isAxis ? WithAlpha(new Color32(255, 89, 89, 184), VisibleAlpha) : isMajor ? WithAlpha(new Color32(255, 255, 255, 86), VisibleAlpha) : WithAlpha(new Color32(255, 255, 255, 46), VisibleAlpha);
                Color32 occludedColor = isAxis ? WithAlpha(new Color32(255, 89, 89, 184), OccludedAlpha) : isMajor ? WithAlpha(new Color32(255, 255, 255, 86), OccludedAlpha) : WithAlpha(new Color32(255, 255, 255, 46), OccludedAlpha);
                float thickness = isAxis ? layout.AxisLineWidthValue : isMajor ? layout.MajorLineWidth : layout.MinorLineWidth;
                DrawSegment(pixels, width, height, camera, physicsScene, from, to, thickness, visibleColor, occludedColor);
            }
        }

        private static void DrawSegment(Color32[] pixels, int width, int height, Camera camera, PhysicsScene physicsScene, Vector3 from, Vector3 to, float thickness, Color32 visibleColor, Color32 occludedColor)
        {
            Vector3 startScreen = camera.WorldToScreenPoint(from);
            Vector3 endScreen = camera.WorldToScreenPoint(to);
            // A line is skipped only when both ends are behind the camera. Pieces with just one
            // end behind the camera are dropped inside the loop.
            if (startScreen.z <= 0f && endScreen.z <= 0f)
            {
                return;
            }
            // Splits the line into pieces of about 18 pixels, at least 8 and at most 512, each
            // with its own occlusion test; a 900 pixel line gives 50 pieces.
            int steps = Mathf.Clamp(Mathf.CeilToInt(Vector2.Distance(new Vector2(startScreen.x, startScreen.y), new Vector2(endScreen.x, endScreen.y)) / 18f), 8, 512);
            Vector3 previousWorld = from;
            bool hasPrevious;
            Vector2 previousPoint;
            hasPrevious = TryGetOverlayPoint(camera, height, from, out previousPoint);
            for (int step = 1; step <= steps; step++)
            {
                float t = step / (float)steps;
                Vector3 currentWorld = Vector3.Lerp(from, to, t);
                bool hasCurrent;
                Vector2 currentPoint;
                hasCurrent = TryGetOverlayPoint(camera, height, currentWorld, out currentPoint);
                // Each piece is colored by a ray to its world midpoint, so a line changes color
                // piece by piece where it passes behind an object.
                if (hasPrevious && hasCurrent)
                {
                    Vector3 midpoint = Vector3.Lerp(previousWorld, currentWorld, 0.5f);
                    bool occluded = IsOccluded(physicsScene, camera.transform.position, midpoint);
                    Color32 segmentColor = occluded ? occludedColor : visibleColor;
                    DrawLine(pixels, width, height, previousPoint, currentPoint, thickness, segmentColor);
                }
                previousWorld = currentWorld;
                hasPrevious = hasCurrent;
                previousPoint = currentPoint;
            }
        }

        private static bool TryGetOverlayPoint(Camera camera, int height, Vector3 worldPoint, out Vector2 overlayPoint)
        {
            overlayPoint = default(Vector2);
            if (camera == null)
            {
                return false;
            }
            Vector3 screenPoint = camera.WorldToScreenPoint(worldPoint);
            if (screenPoint.z <= 0f)
            {
                return false;
            }
            // Flips y so that row 0 is the top of the image, the convention DrawDisc, FillRect and
            // BlendPixel use.
            overlayPoint = new Vector2(screenPoint.x, height - 1 - screenPoint.y);
            return true;
        }

        private static bool IsOccluded(PhysicsScene physicsScene, Vector3 origin, Vector3 target)
        {
            Vector3 direction = target - origin;
            float distance = direction.magnitude;
            if (distance <= 0.0001f)
            {
                return false;
            }
            direction /= distance;
            // The ray stops 0.01 short of the point, and a hit counts only when it is more than
            // 0.02 closer than the point, so the surface the grid rests on does not hide it. All
            // layers are tested, and trigger colliders are ignored.
            float maxDistance = Mathf.Max(0f, distance - RaycastEpsilon);
            if (maxDistance <= 0f)
            {
                return false;
            }
            RaycastHit hit;
            return physicsScene.Raycast(origin, direction, out hit, maxDistance, -1, QueryTriggerInteraction.Ignore) && hit.distance + SurfaceTolerance < distance;
        }

        private static void DrawLine(Color32[] pixels, int width, int height, Vector2 from, Vector2 to, float thickness, Color32 color)
        {
            float distance = Vector2.Distance(from, to);
            if (distance <= 0.001f)
            {
                DrawDisc(pixels, width, height, from, thickness * 0.5f, color);
                return;
            }
            // About 1.35 discs per pixel of length, capped at 4096, leave no gaps; an 18 pixel
            // piece gets 25 steps and 26 discs. Because the discs overlap, a pixel on the line is
            // blended several times and ends up more opaque than the color's own alpha.
            int steps = Mathf.Clamp(Mathf.CeilToInt(distance * 1.35f), 1, 4096);
            for (int step = 0; step <= steps; step++)
            {
                float t = step / (float)steps;
                Vector2 position = Vector2.Lerp(from, to, t);
                DrawDisc(pixels, width, height, position, thickness * 0.5f, color);
            }
        }

        private static void DrawDisc(Color32[] pixels, int width, int height, Vector2 center, float radius, Color32 color)
        {
            if (radius <= 0f)
            {
                return;
            }
            // Coverage is full inside the radius and falls linearly to zero over one more pixel,
            // measured from pixel centers. A pixel center 0.5 beyond the radius gets half the
            // color's alpha.
            float outerRadius = radius + 1f;
            int minX = Mathf.Max(0, Mathf.FloorToInt(center.x - outerRadius));
            int maxX = Mathf.Min(width - 1, Mathf.CeilToInt(center.x + outerRadius));
            int minY = Mathf.Max(0, Mathf.FloorToInt(center.y - outerRadius));
            int maxY = Mathf.Min(height - 1, Mathf.CeilToInt(center.y + outerRadius));
            for (int y = minY; y <= maxY; y++)
            {
                for (int x = minX; x <= maxX; x++)
                {
                    float deltaX = x + 0.5f - center.x;
                    float deltaY = y + 0.5f - center.y;
                    float distance = Mathf.Sqrt(deltaX * deltaX + deltaY * deltaY);
                    if (distance > outerRadius)
                    {
                        continue;
                    }
                    float coverage = distance <= radius ? 1f : Mathf.Clamp01(outerRadius - distance);
                    if (coverage <= 0f)
                    {
                        continue;
                    }
                    Color32 coveredColor = WithAlpha(color, coverage);
                    BlendPixel(pixels, width, height, x, y, coveredColor);
                }
            }
        }

        private static float GetPixelsPerMeter(Camera camera, Vector3 worldPoint)
        {
            float pixelsPerMeterX = MeasureScreenDistance(camera, worldPoint, Vector3.right);
            float pixelsPerMeterZ = MeasureScreenDistance(camera, worldPoint, Vector3.forward);
            if (pixelsPerMeterX > 0f && pixelsPerMeterZ > 0f)
            {
                // The smaller of the two scales is used, so spacing meets the target along the
                // more foreshortened axis. A direction behind the camera measures 0 and is
                // ignored, and 0 is returned only when both are.
                return Mathf.Min(pixelsPerMeterX, pixelsPerMeterZ);
            }
            if (pixelsPerMeterX > 0f)
            {
                return pixelsPerMeterX;
            }
            return pixelsPerMeterZ;
        }

        private static float MeasureScreenDistance(Camera camera, Vector3 worldPoint, Vector3 worldDirection)
        {
            Vector3 pointA = camera.WorldToScreenPoint(worldPoint);
            Vector3 pointB = camera.WorldToScreenPoint(worldPoint + worldDirection);
            if (pointA.z <= 0f || pointB.z <= 0f)
            {
                return 0f;
            }
            return Vector2.Distance(new Vector2(pointA.x, pointA.y), new Vector2(pointB.x, pointB.y));
        }

        /// <summary>
        /// Rounds up to the next value of the form 1, 2 or 5 times a power of ten, so on-screen
        /// spacing at the center is never below the target. For example, 0.459 has magnitude 0.1
        /// and normalized value 4.59, which snaps to 5 and gives 0.5; 1.3 gives 2.
        /// </summary>
        private static float SnapToNiceStep(float value)
        {
            if (value <= 0f)
            {
                return 0f;
            }
            float exponent = Mathf.Floor(Mathf.Log10(value));
            float magnitude = Mathf.Pow(10f, exponent);
            float normalized = value / magnitude;
            float snapped;
            if (normalized <= 1f)
            {
                snapped = 1f;
            }
            else if (normalized <= 2f)
            {
                snapped = 2f;
            }
            else if (normalized <= 5f)
            {
                snapped = 5f;
            }
            else
            {
                snapped = 10f;
            }
            return snapped * magnitude;
        }

        private static void DrawScaleLabel(Color32[] pixels, int width, int height, GridLayout layout)
        {
            string labelText = StringTable.vt() + FormatLength(layout.Step);
            string captionText = StringTable.vU() + FormatLength(layout.MajorStep);
            // Text scale follows the shorter side in steps of 512 pixels, from 1 to 3. For 1080 it
            // rounds to 2, giving 10 by 14 pixel glyph cells, and the same scale is passed to
            // TextRenderer.DrawText.
            int scale = Mathf.Clamp(Mathf.RoundToInt(Mathf.Min(width, height) / 512f), 1, 3);
            int glyphWidth = 5 * scale;
            int glyphHeight = 7 * scale;
            int glyphSpacing = scale;
            int lineGap = 4 * scale;
            int padding = 8 * scale;
            int margin = 12 * scale;
            int labelWidth = MeasureTextWidth(labelText, glyphWidth, glyphSpacing);
            int captionWidth = MeasureTextWidth(captionText, glyphWidth, glyphSpacing);
            // The panel fits the wider of the two lines plus padding on both sides and sits margin
            // pixels from the top-left corner. At scale 2, a 12 character line is 142 pixels wide
            // and the panel is 174 by 68.
            int panelWidth = Mathf.Max(labelWidth, captionWidth) + padding * 2;
            int panelHeight = glyphHeight * 2 + lineGap + padding * 2;
            int panelX = margin;
            int panelY = margin;
            FillRect(pixels, width, height, panelX, panelY, panelWidth, panelHeight, new Color32(0, 0, 0, 165));
            int textX = panelX + padding;
            int labelY = panelY + padding;
            int captionY = labelY + glyphHeight + lineGap;
            global::TextRenderer.DrawText(pixels, width, height, textX, labelY, labelText, new Color32(235, 235, 235, 255), scale);
            global::TextRenderer.DrawText(pixels, width, height, textX, captionY, captionText, new Color32(235, 235, 235, 255), scale);
        }

        private static int MeasureTextWidth(string text, int glyphWidth, int glyphSpacing)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }
            return text.Length * glyphWidth + (text.Length - 1) * glyphSpacing;
        }

        private static void FillRect(Color32[] pixels, int width, int height, int x, int y, int rectWidth, int rectHeight, Color32 color)
        {
            int startX = Mathf.Max(0, x);
            int startY = Mathf.Max(0, y);
            int endX = Mathf.Min(width, x + rectWidth);
            int endY = Mathf.Min(height, y + rectHeight);
            for (int rowY = startY; rowY < endY; rowY++)
            {
                for (int columnX = startX; columnX < endX; columnX++)
                {
                    BlendPixel(pixels, width, height, columnX, rowY, color);
                }
            }
        }

        private static void BlendPixel(Color32[] pixels, int width, int height, int x, int y, Color32 color)
        {
            if (pixels == null)
            {
                return;
            }
            if (x < 0 || x >= width || y < 0 || y >= height)
            {
                return;
            }
            int index = (height - 1 - y) * width + x;
            Color32 existing = pixels[index];
            // Straight-alpha source-over blending: color channels mix by the new alpha and alpha
            // accumulates. A color with alpha 128 over an opaque pixel therefore leaves alpha 255.
            float alpha = color.a / 255f;
            float inverse = 1f - alpha;
            byte red = (byte)Mathf.Clamp(color.r * alpha + existing.r * inverse, 0f, 255f);
            byte green = (byte)Mathf.Clamp(color.g * alpha + existing.g * inverse, 0f, 255f);
            byte blue = (byte)Mathf.Clamp(color.b * alpha + existing.b * inverse, 0f, 255f);
            byte outputAlpha = (byte)Mathf.Clamp(color.a + existing.a * inverse, 0f, 255f);
            pixels[index] = new Color32(red, green, blue, outputAlpha);
        }

        private static Color32 WithAlpha(Color32 color, float alphaMultiplier)
        {
            // Scales the existing alpha rather than replacing it; 46 times 0.28 rounds to 13.
            int alpha = Mathf.Clamp(Mathf.RoundToInt(color.a * alphaMultiplier), 0, 255);
            return new Color32(color.r, color.g, color.b, (byte)alpha);
        }

        private static string FormatLength(float meters)
        {
            // Picks the unit by size, using the suffixes from StringTable. Below 0.01 the value is
            // multiplied by 1000, below 1 by 100, and below 1000 it is used as is; otherwise it is
            // divided by 1000. So 0.5 prints as 50 and 2.5 as 2.5.
            meters = Mathf.Abs(meters);
            if (meters < 0.01f)
            {
                return FormatNumber(meters * 1000f) + StringTable.vu();
            }
            if (meters < 1f)
            {
                return FormatNumber(meters * 100f) + StringTable.vV();
            }
            if (meters < 1000f)
            {
                return FormatNumber(meters) + StringTable.vv();
            }
            return FormatNumber(meters / 1000f) + StringTable.vW();
        }

        private static string FormatNumber(float value)
        {
            string format;
            if (value >= 100f)
            {
                format = StringTable.P();
            }
            else
            {
                if (value >= 10f)
                {
                    format = StringTable.vw();
                }
                else
                {
                    if (value >= 1f)
                    {
                        format = StringTable.kT();
                    }
                    else
                    {
                        format = StringTable.vX();
                    }
                }
            }
            // Invariant culture keeps the decimal separator fixed regardless of the editor's
            // locale. The format string is chosen by the thresholds 100, 10 and 1.
            return value.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
