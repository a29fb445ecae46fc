/*
 * Renders one PNG of a set of target objects with a temporary hidden camera placed by
 * CameraFraming, then hands the rendered texture to a grid renderer. Capture validates its input,
 * resolves the image size, creates the camera and, only when the scene has no enabled light, a
 * temporary directional light. It then renders into a RenderTexture, copies that into a readable
 * Texture2D, writes the PNG into a per-capture folder and records it in the CaptureResult. Each
 * helper reports failure through a false return and an error string, so Capture stops at the first
 * failed step, and its finally block destroys whatever temporary objects were created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Localization;
using ElvoLia.Interactors.Commands;
using UnityEngine;
using UnityEngine.SceneManagement;
using CaptureResult = ElvoLia.Interactors.Commands.CaptureResult;

namespace App.Factories
{
    internal static class ScreenshotCapturer
    {
        internal static bool Capture(
            List<GameObject> targets,
            ScreenshotArguments arguments,
            string baseName,
            out CaptureResult result,
            out string error)
        {
            result = new CaptureResult();
            error = string.Empty;

            if (targets == null || targets.Count == 0)
            {
                error = StringTable.Vn();
                return false;
            }

            // The placement is computed from all targets before anything is created, so a failure
            // here leaves nothing to clean up.
            CameraFraming.CameraPlacement placement;
            if (!CameraFraming.BuildCameraPlacement(targets, arguments, out placement))
            {
                error = StringTable.VO();
                return false;
            }

            // Missing arguments or settings fall back to a default settings object, so later reads
            // of settings never dereference null.
            ScreenshotCameraSettings settings = arguments == null || arguments.CameraSettings == null
                ? new ScreenshotCameraSettings()
                : arguments.CameraSettings;
            // Each dimension falls back to 1024 on its own: Width 0 with Height 512 gives a 1024
            // by 512 image.
            int width = settings.Width > 0 ? settings.Width : 1024;
            int height = settings.Height > 0 ? settings.Height : 1024;
            bool transparentBackground = settings.TransparentBackground;
            GameObject gameObject = ScreenshotPaths.FindFirstValidObject(targets);
            if (gameObject == null)
            {
                error = StringTable.Vo();
                return false;
            }

            Scene scene = gameObject.scene;
            // This runs outside the try, so an I/O exception while creating the folder reaches the
            // caller instead of becoming an error string.
            string outputDirectory = PrepareOutputDirectory(baseName);
            // Declared before the try so the finally block can see them; a null value means that
            // object was never created.
            GameObject camObj = null;
            GameObject lightObj = null;
            RenderTexture renderTexture = null;
            Texture2D texture = null;
            try
            {
                Camera camera;
                if (!CreateCamera(scene, placement, settings, transparentBackground, out camObj, out camera))
                {
                    error = StringTable.VP();
                    return false;
                }

                // The camera frame is recorded from the placement, not from the created camera,
                // and with an empty path, before any rendering step can fail.
                result.SetScreenshot(string.Empty, BuildCameraFrame(placement, width, height, settings));
                // A directional light is added only when no enabled, active light exists in the
                // scene; otherwise the scene's own lighting is used unchanged.
                if (!ScreenshotPaths.HasEnabledLight(scene))
                {
                    CreateFallbackLight(scene, out lightObj);
                }

                if (!RenderToTexture(camera, width, height, out renderTexture, out error))
                    return false;

                if (!ReadTexture(renderTexture, width, height, out texture, out error))
                    return false;

                string imagePath = Path.Combine(outputDirectory, StringTable.Vp());
                if (!SaveImage(texture, imagePath, Stage.Start, result, out error))
                    return false;

                string gridPath = Path.Combine(outputDirectory, StringTable.VQ());
                // A failed grid capture is only logged as a warning; the capture still succeeds if
                // the main image was saved.
                if (!ScreenshotGridRenderer.Capture(camera, texture, targets, width, height, gridPath, result, out string gridError))
                {
                    Debug.LogWarning(StringTable.Vq() + gridError);
                }

                // Success means at least one image was recorded in the result, which SaveImage
                // does for the main PNG.
                return result.Images != null && result.Images.Count > 0;
            }
            catch (Exception ex)
            {
                error = StringTable.VR();
                Debug.LogError(string.Format(StringTable.Vr(), ex));
                return false;
            }
            finally
            {
                // The render texture is released before it is destroyed so its GPU memory is
                // freed; every object here uses HideAndDontSave, so Unity does not unload it and
                // it must be destroyed explicitly.
                if (texture != null)
                {
                    UnityEngine.Object.DestroyImmediate(texture);
                }

                if (renderTexture != null)
                {
                    renderTexture.Release();
                    UnityEngine.Object.DestroyImmediate(renderTexture);
                }

                if (lightObj != null)
                {
                    UnityEngine.Object.DestroyImmediate(lightObj);
                }

                if (camObj != null)
                {
                    UnityEngine.Object.DestroyImmediate(camObj);
                }
            }
        }

        private static bool CreateCamera(
            Scene scene,
            CameraFraming.CameraPlacement placement,
            ScreenshotCameraSettings settings,
            bool transparentBackground,
            out GameObject cameraObject,
            out Camera camera)
        {
            cameraObject = null;
            camera = null;
            cameraObject = new GameObject(StringTable.VS());
            cameraObject.hideFlags = HideFlags.HideAndDontSave;
            // The camera joins the target's scene when that scene is valid; otherwise it stays in
            // the scene Unity placed it in on creation.
            if (scene.IsValid())
            {
                SceneManager.MoveGameObjectToScene(cameraObject, scene);
            }

            camera = cameraObject.AddComponent<Camera>();
            // Disabled so it draws only when Render is called explicitly, never during the normal
            // frame loop.
            camera.enabled = false;
            camera.clearFlags = CameraClearFlags.SolidColor;
            // A transparent background is black with alpha 0; otherwise the clear colour is an
            // opaque dark grey at 0.18 per channel.
            camera.backgroundColor = transparentBackground ? new Color(0f, 0f, 0f, 0f) : new Color(0.18f, 0.18f, 0.18f, 1f);
            // HDR and MSAA are off, which matches the ARGB32 target created with antiAliasing 1 in
            // RenderToTexture.
            camera.allowHDR = false;
            camera.allowMSAA = false;
            camera.nearClipPlane = placement.NearClip;
            camera.farClipPlane = placement.FarClip;
            camera.transform.position = placement.Position;
            camera.transform.rotation = placement.Rotation;
            camera.orthographic = placement.IsOrthographic;
            camera.orthographicSize = placement.IsOrthographic ? placement.OrthoSize : 0f;
            // For orthographic cameras the field of view has no effect, so a fixed 45 is set;
            // perspective cameras take the configured value.
            camera.fieldOfView = placement.IsOrthographic ? 45f : settings.FieldOfView;
            return camera != null;
        }

        private static bool CreateFallbackLight(Scene scene, out GameObject lightObject)
        {
            lightObject = new GameObject(StringTable.Vs());
            lightObject.hideFlags = HideFlags.HideAndDontSave;
            if (scene.IsValid())
            {
                SceneManager.MoveGameObjectToScene(lightObject, scene);
            }

            Light light = lightObject.AddComponent<Light>();
            // Only the rotation matters for a directional light: it points 45 degrees down and is
            // turned -35 degrees about the vertical axis, without shadows.
            light.type = LightType.Directional;
            light.intensity = 1.2f;
            light.color = Color.white;
            light.shadows = LightShadows.None;
            light.transform.rotation = Quaternion.Euler(45f, -35f, 0f);
            return light != null;
        }

        private static bool RenderToTexture(
            Camera camera,
            int width,
            int height,
            out RenderTexture renderTexture,
            out string error)
        {
            renderTexture = null;
            error = string.Empty;
            if (camera == null)
            {
                error = StringTable.VT();
                return false;
            }

            try
            {
                // The target has a 24-bit depth buffer and 8 bits per colour channel, at the same
                // width and height as the later readback.
                renderTexture = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32)
                {
                    name = StringTable.Vt(),
                    hideFlags = HideFlags.HideAndDontSave,
                    antiAliasing = 1
                };
                renderTexture.Create();
                camera.targetTexture = renderTexture;
                camera.Render();
                return true;
            }
            catch (Exception exception)
            {
                error = StringTable.VU();
                Debug.LogError(string.Format(StringTable.Vu(), exception));
                // The partly created texture is freed here and the out value nulled, so the
                // caller's finally block finds nothing left to release.
                if (renderTexture != null)
                {
                    renderTexture.Release();
                    UnityEngine.Object.DestroyImmediate(renderTexture);
                    renderTexture = null;
                }

                return false;
            }
        }

        private static bool ReadTexture(RenderTexture renderTexture, int width, int height, out Texture2D texture, out string error)
        {
            texture = null;
            error = string.Empty;
            if (renderTexture == null)
            {
                error = StringTable.VV();
                return false;
            }

            // ReadPixels copies from whatever RenderTexture is active, so the current one is saved
            // here and restored in finally.
            RenderTexture active = RenderTexture.active;
            try
            {
                RenderTexture.active = renderTexture;
                texture = new Texture2D(width, height, TextureFormat.RGBA32, false, false)
                {
                    hideFlags = HideFlags.HideAndDontSave
                };
                // Copies the full width by height region to pixel (0, 0); this lines up because
                // the render texture was created with the same size.
                texture.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
                // Passing false for makeNoLongerReadable keeps the CPU copy, which EncodeToPNG and
                // the grid renderer read afterwards.
                texture.Apply(false, false);
                return true;
            }
            catch (Exception exception)
            {
                error = StringTable.Vv();
                Debug.LogError(string.Format(StringTable.VW(), exception));
                if (texture != null)
                {
                    UnityEngine.Object.DestroyImmediate(texture);
                    texture = null;
                }

                return false;
            }
            finally
            {
                RenderTexture.active = active;
            }
        }

        private static bool SaveImage(
            Texture2D texture,
            string path,
            Stage stage,
            CaptureResult result,
            out string error)
        {
            error = string.Empty;
            if (texture == null)
            {
                error = StringTable.Vw();
                return false;
            }

            try
            {
                byte[] array = texture.EncodeToPNG();
                // WriteAllBytes overwrites any file already at that path.
                File.WriteAllBytes(path, array);
                // The stored path has its separators normalized, so the result always lists paths
                // in one separator style.
                result.AddImage(new ScreenshotResultImage(stage, ScreenshotPaths.NormalizeSeparators(path)));
                return true;
            }
            catch (Exception ex)
            {
                // Both the returned error and the log entry include the stage, which tells callers
                // which image failed.
                error = string.Format(StringTable.VX(), stage);
                Debug.LogError(string.Format(StringTable.Vx(), stage, ex));
                return false;
            }
        }

        /// <summary>
        /// Turns the timestamped file path into a folder of the same name: a path such as
        /// dir/name_stamp.ext becomes the folder dir/name_stamp, which is created if missing.
        /// </summary>
        private static string PrepareOutputDirectory(string baseName)
        {
            string outputPath = ScreenshotPaths.BuildOutputPath(baseName);
            string directoryName = Path.GetDirectoryName(outputPath);
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(outputPath);
            string directory = Path.Combine(directoryName, fileNameWithoutExtension);
            Directory.CreateDirectory(directory);
            return ScreenshotPaths.NormalizeSeparators(directory);
        }

        private static ScreenshotCameraFrame BuildCameraFrame(CameraFraming.CameraPlacement placement, int width, int height, ScreenshotCameraSettings settings)
        {
            // The projection falls back to a default constant when settings give none; the
            // 45-degree field of view applies only when settings are null.
            return new ScreenshotCameraFrame(
                width,
                height,
                settings == null || string.IsNullOrWhiteSpace(settings.Projection) ? StringTable.tY() : settings.Projection,
                settings == null ? 45f : settings.FieldOfView,
                placement.OrthoSize,
                placement.NearClip,
                placement.FarClip,
                JsonVector3Data.FromVector3(placement.Position),
                JsonQuaternionData.FromQuaternion(placement.Rotation));
        }
    }
}
