/*
 * Captures a screenshot of prefab instances named by a PrefabsScreenshot command. The targets are
 * resolved through the registry and kept only if they belong to a prefab instance. They must all
 * come from the same prefab before they are handed to ScreenshotCapturer. A captured camera frame
 * is saved in the registry and its id is attached to the result, which becomes command.Result on
 * success; any failure leaves an error message and returns false.
 */
using System.Collections.Generic;
using Localization;
using ElvoLia.Interactors.Commands;
using UnityEditor;
using UnityEngine;

namespace App.Factories
{
    internal static class PrefabCapture
    {
        internal static bool CapturePrefabs(PrefabsScreenshot command, ElvoLia.Tickets.NimbleRegistry registry)
        {
            // These guards return false without touching Result or ErrorMessage.
            if (command == null || command.Arguments == null || registry == null)
                return false;

            command.Result = new CaptureResult();
            command.ErrorMessage = string.Empty;

            List<GameObject> prefabAssetRoots = null;
            try
            {
                // The resolver maps each target id to an object, returning null for unknown ids
                // and for objects whose nearest prefab instance root has no asset path.
                prefabAssetRoots = GameObjectResolver.ResolveGameObjects(command.Arguments.Targets, id =>
                {
                    GameObject target = registry.LookUpGameObject(id, Direction.Neutral);
                    if (target == null)
                        return null;
                    if (string.IsNullOrEmpty(PrefabUtility.GetPrefabAssetPathOfNearestInstanceRoot(target)))
                        return null;
                    return target;
                });
                if (prefabAssetRoots.Count == 0)
                {
                    command.ErrorMessage = StringTable.NoTargetsSpecified();
                    return false;
                }

                if (!GameObjectResolver.AllSamePrefab(prefabAssetRoots))
                {
                    command.ErrorMessage = StringTable.TargetMustBePrefab();
                    return false;
                }

                CaptureResult captureResult;
                string captureError;
                if (!ScreenshotCapturer.Capture(prefabAssetRoots, command.Arguments, StringTable.ScreenshotObject(), out captureResult, out captureError))
                {
                    command.ErrorMessage = string.IsNullOrEmpty(captureError) ? StringTable.FailedToCaptureTargetObject() : captureError;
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
            finally
            {
                // Runs on every exit, including the early returns; if ResolveGameObjects threw,
                // the list passed here is still null.
                GameObjectResolver.UnloadPrefabRoots(prefabAssetRoots);
            }
        }
    }
}
