/*
 * Produces grayscale depth images of target objects seen from the camera as it is currently
 * placed, with depth mapped into a window fitted to the targets' combined bounds. One path renders
 * the camera into a depth render texture and converts it with a shader blit; the other casts a
 * physics ray through every pixel. SaveScreenshot tries the rendered path and checks that the
 * image is not nearly flat, falling back to raycasting if needed. It writes the first acceptable
 * image and records it in the result. Each texture a capture returns is destroyed by the method
 * that receives it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Localization;
using ElvoLia.Interactors.Commands;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace App.Factories
{
    internal static class ScreenshotCapture
    {
        private static readonly bool IsOrthographic;
        private const string DepthShaderName = "Hidden/ElvoLia/DepthToGrayscale";
        /// <summary>
        /// Extra margin on each side of the bounds' depth span, as a fraction of that span.
        /// </summary>
        private const float BoundsPaddingRatio = 0.05f;
        /// <summary>
        /// Floor for depths and for the gap between near and far, which keeps the window positive
        /// and non-empty.
        /// </summary>
        private const float MinimumDepthRange = 0.0001f;
        /// <summary>
        /// Smallest brightness spread, on a 0 to 1 scale, that an image must show to count as
        /// carrying depth.
        /// </summary>
        private const float MinimumMeaningfulRange = 0.02f;
        /// <summary>
        /// Share of pixels that may be fully black or fully white before the image counts as
        /// uniform. At 99.5%, it rejects a frame in which at most 1 pixel in 200 differs from
        /// black.
        /// </summary>
        private const float MaximumUniformCoverage = 0.995f;

        /// <summary>
        /// Returns true after writing one validated image to a fixed file name under
        /// outputDirectory and adding it to result. The rendered capture is tried first; if it
        /// fails or its image looks flat, only a warning is logged and the raycast capture runs. An
        /// invalid raycast image returns its validation details as the error. When the raycast
        /// capture itself fails, the error combines both capture errors.
        /// </summary>
        internal static bool SaveScreenshot(
            Camera cameraComponent,
            List<GameObject> targetObjects,
            int width,
            int resolution,
            string outputDirectory,
            CaptureResult result,
            out string error)
        {
            error = string.Empty;

            if (cameraComponent == null)
            {
                error = StringTable.ErrorMessageFailedToResolveScreenshotCamera();
                return false;
            }

            if (targetObjects == null || targetObjects.Count == 0)
            {
                error = StringTable.ErrorMessageCaptureDepthScreenshotMissingTargets();
                return false;
            }

            // CreateDirectory also creates any missing parent directories.
            if (!Directory.Exists(outputDirectory))
            {
                Directory.CreateDirectory(outputDirectory);
            }

            // Whichever path succeeds writes to this one file name, and the method returns right
            // after, so at most one image is written per call.
            string finalPath = Path.Combine(
                outputDirectory,
                StringTable.DebugTextCaptureDepthForegroundResult());

            if (TryCaptureDepthGrayscale(
                    cameraComponent,
                    targetObjects,
                    width,
                    resolution,
                    out var foregroundTexture,
                    out var foregroundError))
            {
                try
                {
                    if (TryValidateDepthTexture(foregroundTexture, out var validationError))
                    {
                        WriteDepthTextureResult(foregroundTexture, finalPath, result);
                        Debug.Log(
                            StringTable.SuccessMessageCapturedDepthScreenshot() + validationError);
                        return true;
                    }

                    Debug.LogWarning(
                        StringTable.WarningMessageForegroundDepthCaptureLooksInvalid() + validationError);
                }
                finally
                {
                    // By this point the image has either been encoded to disk or rejected, so the
                    // texture is freed on every exit, including when writing throws.
                    if (foregroundTexture != null)
                    {
                        UnityEngine.Object.DestroyImmediate(foregroundTexture);
                    }
                }
            }
            else
            {
                Debug.LogWarning(
                    StringTable.ErrorMessageForegroundDepthCaptureFailed() + foregroundError);
            }

            if (TryCaptureHitMaskDepthGrayscale(
                    cameraComponent,
                    targetObjects,
                    width,
                    resolution,
                    out var fallbackTexture,
                    out var fallbackError))
            {
                try
                {
                    if (TryValidateDepthTexture(fallbackTexture, out var validationError))
                    {
                        WriteDepthTextureResult(fallbackTexture, finalPath, result);
                        Debug.Log(
                            StringTable.SuccessMessageCapturedFallbackDepthScreenshot() + validationError);
                        return true;
                    }

                    error = StringTable.ErrorMessageFallbackDepthCaptureLooksInvalid() + validationError;
                    return false;
                }
                finally
                {
                    if (fallbackTexture != null)
                    {
                        UnityEngine.Object.DestroyImmediate(fallbackTexture);
                    }
                }
            }

            error =
                StringTable.ErrorMessageBothDepthCaptureMethodsFailed() +
                foregroundError +
                StringTable.ErrorMessageBothDepthCaptureMethodsFailedSeparator() +
                fallbackError +
                StringTable.ErrorMessageBothDepthCaptureMethodsFailedSuffix();
            return false;
        }

        /// <summary>
        /// Runs only the rendered capture and writes the PNG whether or not it passes validation;
        /// the verdict and its statistics go only to the log. Returns false only when the capture
        /// itself fails, passing on its error.
        /// </summary>
        internal static bool SaveScreenshotFile(
            Camera cameraComponent,
            List<GameObject> targetObjects,
            int width,
            int resolution,
            string outputPath,
            out string error)
        {
            error = string.Empty;

            if (!TryCaptureDepthGrayscale(cameraComponent, targetObjects, width, resolution, out var texture, out error))
            {
                return false;
            }

            try
            {
                bool looksValid = TryValidateDepthTexture(texture, out var validationError);
                File.WriteAllBytes(outputPath, texture.EncodeToPNG());

                Debug.Log(string.Format(StringTable.DebugTextSavedDepthCaptureToPathWithLabels(), looksValid, validationError, ScreenshotPaths.NormalizeSeparators(outputPath)));
                return true;
            }
            finally
            {
                if (texture != null)
                {
                    UnityEngine.Object.DestroyImmediate(texture);
                }
            }
        }

        /// <summary>
        /// Same as SaveScreenshotFile, but uses the per-pixel raycast capture.
        /// </summary>
        internal static bool SaveDepthScreenshotFile(
            Camera cameraComponent,
            List<GameObject> targetObjects,
            int width,
            int resolution,
            string outputPath,
            out string error)
        {
            error = string.Empty;

            if (!TryCaptureHitMaskDepthGrayscale(cameraComponent, targetObjects, width, resolution, out var texture, out error))
            {
                return false;
            }

            try
            {
                bool looksValid = TryValidateDepthTexture(texture, out var validationError);
                File.WriteAllBytes(outputPath, texture.EncodeToPNG());

                Debug.Log(string.Format(StringTable.DebugTextSavedForegroundDepthCaptureToPathWithLabels(), looksValid, validationError, ScreenshotPaths.NormalizeSeparators(outputPath)));
                return true;
            }
            finally
            {
                if (texture != null)
                {
                    UnityEngine.Object.DestroyImmediate(texture);
                }
            }
        }

        /// <summary>
        /// Renders the camera once into a depth-only render texture and blits it through the depth
        /// shader, with near and far depths fitted to the targets. It then reads the result back
        /// into a new texture owned by the caller. The camera's target texture, its depth mode and
        /// the active render texture are saved beforehand and restored in finally, so they are left
        /// as they were even when rendering throws. width and resolution are used as the image's
        /// pixel width and height.
        /// </summary>
        private static bool TryCaptureDepthGrayscale(
            Camera cameraComponent,
            List<GameObject> targetObjects,
            int width,
            int resolution,
            out Texture2D grayscaleTexture,
            out string error)
        {
            grayscaleTexture = null;
            error = string.Empty;

            if (!CameraFraming.GetCombinedBounds(targetObjects, out var bounds))
            {
                error = StringTable.ErrorMessageCaptureDepthScreenshotMissingBounds();
                return false;
            }

            Shader depthShader = Shader.Find(StringTable.DebugLabelDepthShaderName());
            if (depthShader == null)
            {
                error = StringTable.ErrorMessageMissingDepthShader();
                return false;
            }

            Material depthMaterial = null;
            RenderTexture sourceRenderTexture = null;
            RenderTexture destinationRenderTexture = null;

            RenderTexture previousRenderTexture = RenderTexture.active;
            RenderTexture previousTargetTexture = cameraComponent.targetTexture;
            DepthTextureMode previousDepthTextureMode = cameraComponent.depthTextureMode;

            try
            {
                // HideAndDontSave keeps these temporary objects out of the hierarchy and out of
                // saved scenes. They must be destroyed explicitly, which the finally block does.
                depthMaterial = new Material(depthShader)
                {
                    hideFlags = HideFlags.HideAndDontSave
                };

                // A 24-bit depth buffer with no colour, so the render stores only depth for the
                // blit to read.
                sourceRenderTexture = new RenderTexture(width, resolution, 24, RenderTextureFormat.Depth)
                {
                    name = StringTable.DebugTextForegroundDepthSource(),
                    hideFlags = HideFlags.HideAndDontSave,
                    antiAliasing = 1
                };
                sourceRenderTexture.Create();

                destinationRenderTexture = new RenderTexture(width, resolution, 0, RenderTextureFormat.ARGB32)
                {
                    name = StringTable.DebugTextForegroundDepthOutput(),
                    hideFlags = HideFlags.HideAndDontSave,
                    antiAliasing = 1
                };
                destinationRenderTexture.Create();

                // Adds the depth texture to the camera's existing modes; the original mode is
                // restored in finally.
                cameraComponent.depthTextureMode |= DepthTextureMode.Depth;
                cameraComponent.targetTexture = sourceRenderTexture;
                cameraComponent.Render();

                // The window comes from the camera's current pose and is passed to the material
                // through its near and far depth properties.
                GetPreferredDepthRangeFromBounds(cameraComponent, bounds, out float nearDepth, out float farDepth);
                depthMaterial.SetFloat(StringTable.DebugLabelNearDepthProperty(), nearDepth);
                depthMaterial.SetFloat(StringTable.DebugLabelFarDepthProperty(), farDepth);

                Graphics.Blit(sourceRenderTexture, destinationRenderTexture, depthMaterial);

                // ReadPixels copies from the active render texture, so the blit output must be
                // made active first.
                RenderTexture.active = destinationRenderTexture;
                grayscaleTexture = new Texture2D(width, resolution, TextureFormat.RGBA32, false, false)
                {
                    hideFlags = HideFlags.HideAndDontSave
                };
                grayscaleTexture.ReadPixels(new Rect(0, 0, width, resolution), 0, 0);
                grayscaleTexture.Apply(false, false);

                return true;
            }
            catch (Exception ex)
            {
                error = StringTable.DebugTextFailedCaptureDepthScreenshot() + ex.Message;
                // A partly built texture is destroyed so the caller never receives one alongside a
                // false result.
                if (grayscaleTexture != null)
                {
                    UnityEngine.Object.DestroyImmediate(grayscaleTexture);
                    grayscaleTexture = null;
                }

                return false;
            }
            finally
            {
                cameraComponent.targetTexture = previousTargetTexture;
                cameraComponent.depthTextureMode = previousDepthTextureMode;
                RenderTexture.active = previousRenderTexture;

                // Release frees GPU memory before each object is destroyed. This cleanup runs
                // after the camera and the active render texture are restored, so neither still
                // points at a destroyed texture.
                if (destinationRenderTexture != null)
                {
                    destinationRenderTexture.Release();
                    UnityEngine.Object.DestroyImmediate(destinationRenderTexture);
                }

                if (sourceRenderTexture != null)
                {
                    sourceRenderTexture.Release();
                    UnityEngine.Object.DestroyImmediate(sourceRenderTexture);
                }

                if (depthMaterial != null)
                {
                    UnityEngine.Object.DestroyImmediate(depthMaterial);
                }
            }
        }

        /// <summary>
        /// Builds the image by casting one ray per pixel through the physics scene of the first
        /// valid target, so only colliders appear and renderer-only geometry does not. Rays cover
        /// all layers, ignore triggers and stop at the far clip distance; hits on any collider in
        /// that scene count, not only the targets'. The cost is width times resolution raycasts,
        /// about a million for 1024 by 1024.
        /// </summary>
        private static bool TryCaptureHitMaskDepthGrayscale(
            Camera cameraComponent,
            List<GameObject> targetObjects,
            int width,
            int resolution,
            out Texture2D grayscaleTexture,
            out string error)
        {
            grayscaleTexture = null;
            error = string.Empty;

            if (!CameraFraming.GetCombinedBounds(targetObjects, out var bounds))
            {
                error = StringTable.ErrorMessageForegroundDepthFallbackMissingBounds();
                return false;
            }

            GameObject firstTarget = ScreenshotPaths.FindFirstValidObject(targetObjects);
            if (firstTarget == null)
            {
                error = StringTable.ErrorMessageFirstTargetObjectDisposed();
                return false;
            }

            // Raycasts must go through this scene's own physics scene; an invalid or unloaded
            // scene has none to query.
            Scene scene = firstTarget.scene;
            if (!scene.IsValid() || !scene.isLoaded)
            {
                error = StringTable.ErrorMessageForegroundDepthFallbackSceneInvalid();
                return false;
            }

            PhysicsScene physicsScene = scene.GetPhysicsScene();
            if (!physicsScene.IsValid())
            {
                error = StringTable.ErrorMessageForegroundDepthFallbackPhysicsSceneInvalid();
                return false;
            }

            GetPreferredDepthRangeFromBounds(cameraComponent, bounds, out float nearDepth, out float farDepth);

            // Created before the try so the catch can destroy it; ownership passes to the caller
            // only on a true return.
            grayscaleTexture = new Texture2D(width, resolution, TextureFormat.RGBA32, false, false)
            {
                hideFlags = HideFlags.HideAndDontSave
            };

            try
            {
                bool foundAnyHit = false;

                for (int y = 0; y < resolution; y++)
                {
                    // Texture row 0 and screen row 0 are both the bottom row, so no flip is
                    // needed. Adding 0.5 samples the centre of each pixel, scaled into the
                    // camera's pixel rect.
                    float sampleY = cameraComponent.pixelRect.y + (y + 0.5f) * cameraComponent.pixelRect.height / resolution;

                    for (int x = 0; x < width; x++)
                    {
                        float sampleX = cameraComponent.pixelRect.x + (x + 0.5f) * cameraComponent.pixelRect.width / width;
                        Ray ray = cameraComponent.ScreenPointToRay(new Vector3(sampleX, sampleY, 0f));
                        float foregroundBrightness = 0f;

                        if (physicsScene.Raycast(
                                ray.origin,
                                ray.direction,
                                out RaycastHit hit,
                                cameraComponent.farClipPlane,
                                ~0,
                                QueryTriggerInteraction.Ignore))
                        {
                            foundAnyHit = true;

                            // InverseLerp clamps to 0..1, so hits nearer than the window are white
                            // and farther ones black. With near 7.8 and far 12.2, a hit at 10 maps
                            // to 0.5, giving a brightness of 0.5. Missed rays stay black, the same
                            // as the far end.
                            float normalizedDistance = Mathf.InverseLerp(nearDepth, farDepth, hit.distance);
                            foregroundBrightness = 1f - normalizedDistance;
                        }

                        grayscaleTexture.SetPixel(x, y, new Color(foregroundBrightness, foregroundBrightness, foregroundBrightness, 1f));
                    }
                }

                grayscaleTexture.Apply(false, false);

                // A frame with no hits is uniformly black and would fail validation anyway;
                // failing here reports a dedicated error instead.
                if (!foundAnyHit)
                {
                    error = StringTable.ErrorMessageForegroundDepthFallbackNoHits();
                    UnityEngine.Object.DestroyImmediate(grayscaleTexture);
                    grayscaleTexture = null;
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                error = StringTable.ErrorMessageForegroundDepthFallbackFailed() + ex.Message;
                if (grayscaleTexture != null)
                {
                    UnityEngine.Object.DestroyImmediate(grayscaleTexture);
                    grayscaleTexture = null;
                }

                return false;
            }
        }

        /// <summary>
        /// Writes the PNG, then registers it in the result with stage Stage.Process and normalised
        /// separators. If the write throws, nothing is added.
        /// </summary>
        private static void WriteDepthTextureResult(Texture2D texture, string outputPath, CaptureResult result)
        {
            File.WriteAllBytes(outputPath, texture.EncodeToPNG());

            result.AddImage(
                new ScreenshotResultImage(
                    Stage.Process,
                    ScreenshotPaths.NormalizeSeparators(outputPath)));
        }

        /// <summary>
        /// Rejects images carrying too little depth information: a brightness spread under 0.02, or
        /// 99.5% or more of pixels fully black (at most 0.001) or fully white (at least 0.999). For
        /// example, an all-black image fails the spread test first. When pixels exist, details
        /// always receives the summary statistics, so callers can log them after a pass or a
        /// failure.
        /// </summary>
        private static bool TryValidateDepthTexture(Texture2D texture, out string details)
        {
            details = string.Empty;

            if (texture == null)
            {
                details = StringTable.ErrorMessageDepthTextureNull();
                return false;
            }

            Color[] pixels = texture.GetPixels();
            if (pixels == null || pixels.Length == 0)
            {
                details = StringTable.ErrorMessageDepthTextureEmpty();
                return false;
            }

            float minimum = 1f;
            float maximum = 0f;
            int darkPixels = 0;
            int brightPixels = 0;

            for (int i = 0; i < pixels.Length; i++)
            {
                // Color.grayscale is a weighted luminance whose weights sum to 1, so for the gray
                // pixels produced here it equals the channel value.
                float brightness = pixels[i].grayscale;
                minimum = Mathf.Min(minimum, brightness);
                maximum = Mathf.Max(maximum, brightness);

                if (brightness <= 0.001f)
                {
                    darkPixels++;
                }

                if (brightness >= 0.999f)
                {
                    brightPixels++;
                }
            }

            float range = maximum - minimum;
            float darkCoverage = (float)darkPixels / pixels.Length;
            float brightCoverage = (float)brightPixels / pixels.Length;

            details = string.Format(
                StringTable.DebugLabelDepthValidationSummary(),
                range,
                minimum,
                maximum,
                darkCoverage,
                brightCoverage);

            if (range < MinimumMeaningfulRange)
            {
                return false;
            }

            if (darkCoverage >= MaximumUniformCoverage)
            {
                return false;
            }

            if (brightCoverage >= MaximumUniformCoverage)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fits a depth window to the targets. Each bounds corner is moved into camera space, where
        /// Unity's camera looks down negative z, so depth is the negated z, and corners at or
        /// behind the camera are ignored. The span between the nearest and farthest corners is
        /// widened on each side by 5% of the span, at least 0.0001. For example, depths 8 to 12
        /// give a padding of 0.2, so near is 7.8 and far is 12.2.
        /// </summary>
        private static void GetPreferredDepthRangeFromBounds(Camera camera, Bounds bounds, out float nearDepth, out float farDepth)
        {
            if (IsOrthographic)
            {
                nearDepth = Mathf.Max(MinimumDepthRange, camera.nearClipPlane);
                farDepth = Mathf.Max(nearDepth + MinimumDepthRange, camera.farClipPlane);
                return;
            }

            Vector3 center = bounds.center;
            Vector3 extents = bounds.extents;

            Vector3[] corners = new[]
            {
                center + new Vector3( extents.x,  extents.y,  extents.z),
                center + new Vector3( extents.x,  extents.y, -extents.z),
                center + new Vector3( extents.x, -extents.y,  extents.z),
                center + new Vector3( extents.x, -extents.y, -extents.z),
                center + new Vector3(-extents.x,  extents.y,  extents.z),
                center + new Vector3(-extents.x,  extents.y, -extents.z),
                center + new Vector3(-extents.x, -extents.y,  extents.z),
                center + new Vector3(-extents.x, -extents.y, -extents.z)
            };

            Matrix4x4 worldToCameraMatrix = camera.worldToCameraMatrix;

            float minimumDepth = float.MaxValue;
            float maximumDepth = float.MinValue;
            bool foundVisibleCorner = false;

            for (int i = 0; i < corners.Length; i++)
            {
                float depth = -worldToCameraMatrix.MultiplyPoint3x4(corners[i]).z;
                if (depth <= 0f)
                {
                    continue;
                }

                minimumDepth = Mathf.Min(minimumDepth, depth);
                maximumDepth = Mathf.Max(maximumDepth, depth);
                foundVisibleCorner = true;
            }

            // When every corner is behind the camera, the camera's own clip planes are used
            // instead, floored the same way.
            if (!foundVisibleCorner)
            {
                nearDepth = Mathf.Max(MinimumDepthRange, camera.nearClipPlane);
                farDepth = Mathf.Max(nearDepth + MinimumDepthRange, camera.farClipPlane);
                return;
            }

            float depthPadding = Mathf.Max(
                MinimumDepthRange,
                (maximumDepth - minimumDepth) * BoundsPaddingRatio);

            // Near never drops to zero or below, and far stays at least 0.0001 beyond near, so the
            // window is never empty.
            nearDepth = Mathf.Max(MinimumDepthRange, minimumDepth - depthPadding);
            farDepth = Mathf.Max(nearDepth + MinimumDepthRange, maximumDepth + depthPadding);
        }
    }
}
