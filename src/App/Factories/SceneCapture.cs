/*
 * Captures a screenshot of scene objects named by a SceneScreenshot command. It follows the prefab
 * capture's steps but resolves ids straight through registry.GetGameObject, with no same-prefab
 * check and no unloading afterwards. On success the saved frame's id is attached and the capture
 * becomes command.Result; each failure sets an error message and returns false.
 */
using System.Collections.Generic;
using Localization;
using ElvoLia.Interactors.Commands;
using UnityEngine;

namespace App.Factories
{
    internal static class SceneCapture
    {
        internal static bool CaptureScene(SceneScreenshot command, ElvoLia.Tickets.NimbleRegistry registry)
        {
            if (command == null || command.Arguments == null || registry == null)
                return false;

            // Result and ErrorMessage are reset first, so every later return of false leaves an
            // empty CaptureResult behind.
            command.Result = new CaptureResult();
            command.ErrorMessage = string.Empty;

            List<GameObject> selectedGameObjects = GameObjectResolver.ResolveGameObjects(command.Arguments.Targets, registry.GetGameObject);
            if (selectedGameObjects.Count == 0)
            {
                command.ErrorMessage = StringTable.NoSceneTargetsSpecified();
                return false;
            }

            CaptureResult captureResult;
            string captureError;
            if (!ScreenshotCapturer.Capture(selectedGameObjects, command.Arguments, StringTable.SceneObject(), out captureResult, out captureError))
            {
                command.ErrorMessage = string.IsNullOrEmpty(captureError) ? StringTable.FailedToCaptureSelectedTargets() : captureError;
                return false;
            }

            ScreenshotCameraFrame frame = captureResult.GetCameraFrame();
            if (frame != null)
            {
                string imageId = registry.SaveScreenshot(frame);
                captureResult.SetScreenshot(imageId, frame);
            }

            command.Result = captureResult;
            return true;
        }
    }
}
