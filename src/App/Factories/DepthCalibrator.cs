/*
 * Casts a 32 by 18 grid of rays from a camera into the physics scene of the first non-null target
 * and packages the results with a snapshot of the camera as calibration data. TryCalibrate checks
 * the camera, the target list, the first usable target, its scene and that scene's physics scene
 * in that order, and stops at the first failure with a localized error. SampleDepthGrid returns
 * one sample per grid cell, hit or miss, row by row. Calibration succeeds only when at least one
 * ray hits a collider. BuildCameraFrame records the projection, clip planes and pose together with
 * the output size the caller passes in.
 */
using System.Collections.Generic;
using Localization;
using ElvoLia.Interactors.Commands;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace App.Factories
{
    internal static class DepthCalibrator
    {
        /// <summary>
        /// These sizes fix 576 rays per call and are copied into the result; samples are stored
        /// row-major, so sample index = row * 32 + column.
        /// </summary>
        private const int GridColumns = 32;
        private const int GridRows = 18;

        internal static bool TryCalibrate(
            Camera camera,
            List<GameObject> targets,
            int width,
            int height,
            out ScreenshotDepthCalibrationData data,
            out string error)
        {
            // Assigned before any check so that every failing return still hands back a non-null,
            // empty data object.
            data = new ScreenshotDepthCalibrationData();
            error = string.Empty;
            if (camera == null)
            {
                error = StringTable.VT();
                return false;
            }

            if (targets == null || targets.Count == 0)
            {
                error = StringTable.vA();
                return false;
            }

            // Only the first non-null target decides which scene and physics scene are raycast;
            // targets in other scenes are not sampled.
            GameObject gameObject = ScreenshotPaths.FindFirstValidObject(targets);
            if (gameObject == null)
            {
                error = StringTable.va();
                return false;
            }

            Scene scene = gameObject.scene;
            if (!scene.IsValid() || !scene.isLoaded)
            {
                error = StringTable.vB();
                return false;
            }

            PhysicsScene physicsScene = scene.GetPhysicsScene();
            if (!physicsScene.IsValid())
            {
                error = StringTable.vb();
                return false;
            }

            List<ScreenshotDepthSample> list = SampleDepthGrid(camera, physicsScene, GridColumns, GridRows);
            if (list.Count == 0)
            {
                error = StringTable.vC();
                return false;
            }

            // Misses stay in the list as samples; calibration fails only when all 576 rays miss.
            int hitCount = 0;
            for (int j = 0; j < list.Count; j++)
            {
                if (list[j] != null && list[j].Hit)
                {
                    hitCount++;
                }
            }

            if (hitCount == 0)
            {
                error = StringTable.vc();
                return false;
            }

            data = new ScreenshotDepthCalibrationData
            {
                Camera = BuildCameraFrame(camera, width, height),
                Samples = list,
                UvOrigin = StringTable.Bj(),
                GridColumns = GridColumns,
                GridRows = GridRows
            };
            return true;
        }

        private static ScreenshotCameraFrame BuildCameraFrame(Camera camera, int width, int height)
        {
            return new ScreenshotCameraFrame
            {
                Width = width,
                Height = height,
                Projection = camera.orthographic ? StringTable.CM() : StringTable.tY(),
                FieldOfView = camera.fieldOfView,
                OrthographicSize = camera.orthographic ? camera.orthographicSize : 0f,
                NearClipPlane = camera.nearClipPlane,
                FarClipPlane = camera.farClipPlane,
                Position = JsonVector3Data.FromVector3(camera.transform.position),
                Rotation = JsonQuaternionData.FromQuaternion(camera.transform.rotation)
            };
        }

        private static List<ScreenshotDepthSample> SampleDepthGrid(Camera camera, PhysicsScene physicsScene, int columns, int rows)
        {
            List<ScreenshotDepthSample> list = new List<ScreenshotDepthSample>(columns * rows);
            for (int i = 0; i < rows; i++)
            {
                // Cell centres in viewport space: row 0 gives v = 0.5 / 18 ≈ 0.028 and row 17
                // gives 17.5 / 18 ≈ 0.972, so rays never pass through the exact viewport edges.
                float v = (i + 0.5f) / rows;
                for (int j = 0; j < columns; j++)
                {
                    float u = (j + 0.5f) / columns;
                    Ray ray = camera.ViewportPointToRay(new Vector3(u, v, 0f));
                    // All layers (~0) are tested, triggers are ignored and the ray is cut at the
                    // far clip plane; RayDepth is the distance along the ray from its origin, not
                    // depth along the camera's forward axis.
                    if (physicsScene.Raycast(ray.origin, ray.direction, out RaycastHit hitInfo, camera.farClipPlane, ~0, QueryTriggerInteraction.Ignore))
                    {
                        list.Add(new ScreenshotDepthSample
                        {
                            U = u,
                            V = v,
                            Hit = true,
                            RayDepth = hitInfo.distance,
                            WorldPoint = JsonVector3Data.FromVector3(hitInfo.point),
                            WorldNormal = JsonVector3Data.FromVector3(hitInfo.normal)
                        });
                    }
                    else
                    {
                        // A miss stores zero depth and zero vectors, so only the Hit flag tells it
                        // apart from a hit at the world origin.
                        list.Add(new ScreenshotDepthSample
                        {
                            U = u,
                            V = v,
                            Hit = false,
                            RayDepth = 0f,
                            WorldPoint = JsonVector3Data.FromVector3(Vector3.zero),
                            WorldNormal = JsonVector3Data.FromVector3(Vector3.zero)
                        });
                    }
                }
            }

            return list;
        }
    }
}
