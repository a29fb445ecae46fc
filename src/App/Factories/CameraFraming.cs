/*
 * Computes where a screenshot camera should sit to frame a set of game objects, and returns a
 * placement rather than moving any camera. BuildCameraPlacement merges the targets' world bounds
 * and picks a view direction from the requested angle and the targets' averaged horizontal facing.
 * It turns that direction into a look rotation and measures the bounds' half-extents along the
 * camera's own axes. It then solves for an orthographic size or a perspective distance that fits
 * them. Nothing is cached: each call recomputes from the objects' current transforms, renderers
 * and colliders.
 */
using System;
using System.Collections.Generic;
using Localization;
using ElvoLia.Interactors.Commands;
using UnityEngine;

namespace App.Factories
{
    internal static class CameraFraming
    {
        /// <summary>
        /// Serves two roles: the squared-length floor below which a direction counts as zero, and
        /// the lower clamp on the aspect ratio, so aspect never falls below it.
        /// </summary>
        private const float MinimumVectorMagnitude = 0.0001f;
        /// <summary>
        /// Length the weighted average of the targets' unit forward vectors must reach to be
        /// trusted. Averaging unit vectors gives at most 1, so this rejects sets whose facings
        /// largely cancel; for example, two equal objects facing opposite ways average to zero.
        /// </summary>
        private const float MinimumAverageForwardMagnitude = 0.25f;
        private const float MinimumObjectViewWeight = 1f;

        /// <summary>
        /// Result of BuildCameraPlacement, for the caller to apply. The view direction runs from
        /// the bounds centre toward Position, and Rotation looks back along it. OrthoSize follows
        /// Unity's orthographicSize convention of half the visible height and is 0 for perspective
        /// placements.
        /// </summary>
        internal struct CameraPlacement
        {
            internal Vector3 Position;
            internal Quaternion Rotation;
            internal bool IsOrthographic;
            internal float OrthoSize;
            internal float NearClip;
            internal float FarClip;
        }

        /// <summary>
        /// Returns false with a default placement when the list is empty or no target yields
        /// bounds; otherwise it fills viewPlan and returns true. The arguments may be null, in
        /// which case the horizontal angle, a padding of 1.2 and default camera settings are used.
        /// </summary>
        internal static bool BuildCameraPlacement(List<GameObject> targetObjects, ScreenshotArguments screenshotArguments, out CameraPlacement viewPlan)
        {
            viewPlan = default;

            if (targetObjects == null || targetObjects.Count == 0)
            {
                return false;
            }

            if (!GetCombinedBounds(targetObjects, out var bounds))
            {
                return false;
            }

            // A blank or missing angle falls back to the horizontal mode.
            string angleMode = screenshotArguments == null || string.IsNullOrWhiteSpace(screenshotArguments.Angle)
                ? StringTable.AngleHorizontal()
                : screenshotArguments.Angle;

            // Padding multiplies every half-extent, so 1.2 leaves a 20% margin around the bounds.
            // Zero or negative values would collapse or flip the frame, so they are replaced as
            // well.
            float padding = screenshotArguments == null ? 1.2f : screenshotArguments.Padding;
            if (padding <= 0f)
            {
                padding = 1.2f;
            }

            ScreenshotCameraSettings settings = screenshotArguments == null || screenshotArguments.CameraSettings == null
                ? new ScreenshotCameraSettings()
                : screenshotArguments.CameraSettings;

            // Non-positive sizes fall back to 1024. Only the aspect ratio is used here; for
            // example, 1920 by 1080 gives about 1.78.
            int width = settings.Width > 0 ? settings.Width : 1024;
            int height = settings.Height > 0 ? settings.Height : 1024;
            float aspect = Mathf.Max(MinimumVectorMagnitude, (float)width / height);

            Vector3 viewDirection = GetViewDirection(targetObjects, angleMode);
            Quaternion rotation = CreateLookRotation(viewDirection);

            Vector3 boundsCenter = bounds.center;
            // Half-extents are measured along the camera's right, up and forward axes after
            // rotation, not along world axes, so a box seen corner-on is wider than its world
            // extent.
            CalculateBoundsExtentsInViewSpace(rotation, boundsCenter, bounds, padding, out float halfWidth, out float halfHeight, out float halfDepth);

            if (string.Equals(settings.Projection, StringTable.ProjectionOrthographic(), StringComparison.OrdinalIgnoreCase))
            {
                // Orthographic size is half the visible height, so it must cover both halfHeight
                // and the height needed to show halfWidth at this aspect. For example, halfWidth
                // 4, halfHeight 1 and aspect 2 give max(1, 2) = 2.
                float orthographicSize = Mathf.Max(halfHeight, halfWidth / aspect);
                // Distance does not change orthographic framing; it only has to keep the box in
                // front of the near plane. halfDepth is never more than the padded bounds radius,
                // so boundsRadius + 2 always places the camera outside the padded box.
                float orthographicDistance = halfDepth + 5f;
                float boundsRadius = bounds.extents.magnitude * padding;
                float cameraDistance = Mathf.Max(orthographicDistance, boundsRadius + 2f);
                Vector3 position = boundsCenter + viewDirection.normalized * cameraDistance;

                // The far clip reaches past the box's far side with slack and never drops below
                // 100 units.
                viewPlan = new CameraPlacement
                {
                    Position = position,
                    Rotation = rotation,
                    IsOrthographic = true,
                    OrthoSize = Mathf.Max(0.01f, orthographicSize),
                    NearClip = 0.01f,
                    FarClip = Mathf.Max(100f, cameraDistance + halfDepth * 4f + 10f)
                };

                return true;
            }

            // The field of view is treated as vertical degrees; values outside the open range 0 to
            // 179 are replaced with 45.
            float fieldOfView = settings.FieldOfView;
            if (fieldOfView <= 0f || fieldOfView >= 179f)
            {
                fieldOfView = 45f;
            }

            float verticalFov = fieldOfView * Mathf.Deg2Rad;
            // Horizontal FOV follows from vertical FOV and aspect: tan(h/2) = tan(v/2) * aspect.
            // With v = 60 and aspect 2, tan(h/2) is about 1.155.
            float horizontalFov = 2f * Mathf.Atan(Mathf.Tan(verticalFov * 0.5f) * aspect);

            // Each axis needs the distance at which its half-extent fills half the view angle; the
            // larger distance wins. halfDepth is then added so the box's nearest part, not its
            // centre, sits at that distance. Continuing the example with halfHeight 1 and
            // halfWidth 4: 1/0.577 = 1.73 against 4/1.155 = 3.46, giving 3.46 + halfDepth.
            float distanceForHeight = halfHeight / Mathf.Tan(verticalFov * 0.5f);
            float distanceForWidth = halfWidth / Mathf.Tan(horizontalFov * 0.5f);
            float requiredDistance = Mathf.Max(distanceForHeight, distanceForWidth) + halfDepth;

            // Front mode moves the camera 10% closer than the fit, so its framing is tighter and
            // can eat into the padded margin.
            if (string.Equals(angleMode, StringTable.AngleFront(), StringComparison.OrdinalIgnoreCase))
            {
                requiredDistance *= 0.9f;
            }

            // The floor of 0.5 covers degenerate bounds: a single empty object gives zero extents
            // and would otherwise put the camera at the centre.
            requiredDistance = Mathf.Max(0.5f, requiredDistance);

            Vector3 persistentPosition = boundsCenter + viewDirection.normalized * requiredDistance;

            viewPlan = new CameraPlacement
            {
                Position = persistentPosition,
                Rotation = rotation,
                IsOrthographic = false,
                OrthoSize = 0f,
                NearClip = 0.01f,
                FarClip = Mathf.Max(100f, requiredDistance + halfDepth * 4f + 10f)
            };

            return true;
        }

        /// <summary>
        /// Merges the world bounds of all distinct, non-null targets into one box. Duplicates are
        /// detected by instance ID, so an object listed twice is measured once, and destroyed
        /// objects compare equal to null in Unity and are skipped. Returns false only when no
        /// target contributed bounds.
        /// </summary>
        internal static bool GetCombinedBounds(List<GameObject> objectsToCapture, out Bounds bounds)
        {
            bounds = default;

            if (objectsToCapture == null || objectsToCapture.Count == 0)
            {
                return false;
            }

            bool hasBounds = false;
            var processedObjectIds = new HashSet<int>();

            for (int i = 0; i < objectsToCapture.Count; i++)
            {
                var gameObject = objectsToCapture[i];
                if (gameObject == null)
                {
                    continue;
                }

                int instanceId = gameObject.GetInstanceID();
                if (!processedObjectIds.Add(instanceId))
                {
                    continue;
                }

                if (!TryCalculateGameObjectBounds(gameObject, out var objectBounds))
                {
                    continue;
                }

                // The first contributing box seeds the result. Encapsulating into the default
                // instead would drag a zero-size box at the world origin into the union.
                if (!hasBounds)
                {
                    bounds = objectBounds;
                    hasBounds = true;
                    continue;
                }

                bounds.Encapsulate(objectBounds);
            }

            return hasBounds;
        }

        /// <summary>
        /// Merges renderers, then 3D colliders, then 2D colliders of the object and all its
        /// children, inactive ones included, into one box. Only when none of these exist does it
        /// fall back to the positions of the transforms in the hierarchy, giving a box around pivot
        /// points. An object with no children gives a zero-size box at its own position.
        /// </summary>
        private static bool TryCalculateGameObjectBounds(GameObject gameObject, out Bounds bounds)
        {
            bounds = default;

            if (gameObject == null)
            {
                return false;
            }

            bool hasBounds = false;

            var renderers = gameObject.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < renderers.Length; i++)
            {
                var renderer = renderers[i];
                if (renderer == null)
                {
                    continue;
                }

                // The first bounds found seed the box for the same reason as in GetCombinedBounds;
                // hasBounds carries across all three component loops.
                if (!hasBounds)
                {
                    bounds = renderer.bounds;
                    hasBounds = true;
                    continue;
                }

                bounds.Encapsulate(renderer.bounds);
            }

            var colliders = gameObject.GetComponentsInChildren<Collider>(true);
            for (int i = 0; i < colliders.Length; i++)
            {
                var collider = colliders[i];
                if (collider == null)
                {
                    continue;
                }

                if (!hasBounds)
                {
                    bounds = collider.bounds;
                    hasBounds = true;
                    continue;
                }

                bounds.Encapsulate(collider.bounds);
            }

            var collider2Ds = gameObject.GetComponentsInChildren<Collider2D>(true);
            for (int i = 0; i < collider2Ds.Length; i++)
            {
                var collider2D = collider2Ds[i];
                if (collider2D == null)
                {
                    continue;
                }

                if (!hasBounds)
                {
                    bounds = collider2D.bounds;
                    hasBounds = true;
                    continue;
                }

                bounds.Encapsulate(collider2D.bounds);
            }

            if (hasBounds)
            {
                return true;
            }

            var transforms = gameObject.GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < transforms.Length; i++)
            {
                var transform = transforms[i];
                if (transform == null)
                {
                    continue;
                }

                Vector3 point = transform.position;

                if (!hasBounds)
                {
                    bounds = new Bounds(point, Vector3.zero);
                    hasBounds = true;
                    continue;
                }

                bounds.Encapsulate(point);
            }

            return hasBounds;
        }

        /// <summary>
        /// Returns a unit vector pointing from the targets toward the camera. The base is the
        /// targets' weighted average facing, or failing that the first list entry's horizontal
        /// forward, or world forward. Each angle then yaws the base around world up and adds an
        /// upward component before normalising. The added amount sets the elevation: 0.35 lifts the
        /// view by about 19 degrees, and 0.9 by about 42.
        /// </summary>
        private static Vector3 GetViewDirection(List<GameObject> objectsToCapture, string angle)
        {
            bool hasForwardDirection = TryGetTargetForwardDirection(objectsToCapture, out Vector3 forwardDirection);
            Vector3 objectForwardDirection = GetObjectForwardDirection(objectsToCapture != null && objectsToCapture.Count > 0 ? objectsToCapture[0] : null);

            Vector3 baseDirection = hasForwardDirection ? forwardDirection : objectForwardDirection;

            // Angles are compared exactly, so any string not matched below, the horizontal mode
            // included, ends at the final default of a 35-degree yaw and about 19 degrees of
            // elevation.
            if (angle == StringTable.AngleBack())
            {
                return (baseDirection + Vector3.up * 0.05f).normalized;
            }

            if (angle == StringTable.AngleTop())
            {
                // A straight-down view; CreateLookRotation swaps its up reference for this case.
                return Vector3.up;
            }

            if (angle == StringTable.AngleFront())
            {
                return (Quaternion.AngleAxis(22f, Vector3.up) * baseDirection + Vector3.up * 0.18f).normalized;
            }

            if (angle == StringTable.AngleIsoLeft())
            {
                return (Quaternion.AngleAxis(55f, Vector3.up) * baseDirection + Vector3.up * 0.35f).normalized;
            }

            if (angle == StringTable.AngleIsoRight())
            {
                return (Quaternion.AngleAxis(-55f, Vector3.up) * baseDirection + Vector3.up * 0.35f).normalized;
            }

            if (angle == StringTable.AngleIsoPerspective())
            {
                return (Quaternion.AngleAxis(45f, Vector3.up) * baseDirection + Vector3.up * 0.9f).normalized;
            }

            return (Quaternion.AngleAxis(35f, Vector3.up) * baseDirection + Vector3.up * 0.35f).normalized;
        }

        /// <summary>
        /// Averages the targets' horizontal facings weighted by size, so a large object steers the
        /// view more than a small prop does. Returns false when no target has a usable horizontal
        /// forward, such as one pointing straight up, or when the facings largely cancel.
        /// </summary>
        private static bool TryGetTargetForwardDirection(List<GameObject> objectsToCapture, out Vector3 forwardDirection)
        {
            forwardDirection = Vector3.zero;

            if (objectsToCapture == null || objectsToCapture.Count == 0)
            {
                return false;
            }

            Vector3 weightedDirection = Vector3.zero;
            float totalWeight = 0f;
            var processedObjectIds = new HashSet<int>();

            for (int i = 0; i < objectsToCapture.Count; i++)
            {
                var gameObject = objectsToCapture[i];
                if (gameObject == null)
                {
                    continue;
                }

                if (!processedObjectIds.Add(gameObject.GetInstanceID()))
                {
                    continue;
                }

                if (!TryGetHorizontalObjectForward(gameObject, out var objectForward))
                {
                    continue;
                }

                float weight = GetObjectViewWeight(gameObject);
                weightedDirection += objectForward * weight;
                totalWeight += weight;
            }

            if (totalWeight <= 0f)
            {
                return false;
            }

            Vector3 averagedDirection = weightedDirection / totalWeight;
            averagedDirection.y = 0f;

            if (averagedDirection.magnitude < MinimumAverageForwardMagnitude)
            {
                return false;
            }

            if (averagedDirection.sqrMagnitude < MinimumVectorMagnitude)
            {
                return false;
            }

            forwardDirection = averagedDirection.normalized;
            return true;
        }

        /// <summary>
        /// Projects the forward vector onto the ground plane; an object facing straight up or down
        /// has no horizontal component and is rejected.
        /// </summary>
        private static bool TryGetHorizontalObjectForward(GameObject gameObject, out Vector3 horizontalForward)
        {
            horizontalForward = Vector3.zero;

            if (gameObject == null)
            {
                return false;
            }

            Vector3 objectForward = gameObject.transform.forward;
            objectForward.y = 0f;

            if (objectForward.sqrMagnitude < MinimumVectorMagnitude)
            {
                return false;
            }

            horizontalForward = objectForward.normalized;
            return true;
        }

        /// <summary>
        /// The weight is the half-diagonal of the object's bounds, floored at 1 so small objects
        /// all count equally. For example, extents (3, 4, 0) give a weight of 5.
        /// </summary>
        private static float GetObjectViewWeight(GameObject gameObject)
        {
            if (gameObject == null)
            {
                return 1f;
            }

            if (!TryCalculateGameObjectBounds(gameObject, out Bounds bounds))
            {
                return 1f;
            }

            float radius = bounds.extents.magnitude;
            return Mathf.Max(1f, radius);
        }

        /// <summary>
        /// Uses the same projection as TryGetHorizontalObjectForward but never fails: a null or
        /// vertically facing object yields world forward.
        /// </summary>
        private static Vector3 GetObjectForwardDirection(GameObject gameObject)
        {
            if (gameObject == null)
            {
                return Vector3.forward;
            }

            Vector3 forward = gameObject.transform.forward;
            forward.y = 0f;

            if (forward.sqrMagnitude < MinimumVectorMagnitude)
            {
                return Vector3.forward;
            }

            return forward.normalized;
        }

        /// <summary>
        /// The camera looks opposite the view direction, back at the targets. When that line is
        /// within about 11 degrees of vertical (|cos| &gt; 0.98), world up would be nearly parallel
        /// to forward and leave the roll undefined, so world forward is used as the up hint. For
        /// the top angle, this puts world forward at the top of the image.
        /// </summary>
        private static Quaternion CreateLookRotation(Vector3 viewDirection)
        {
            Vector3 forwardToTarget = -viewDirection.normalized;
            Vector3 upDirection = Vector3.up;

            if (Mathf.Abs(Vector3.Dot(forwardToTarget, upDirection)) > 0.98f)
            {
                upDirection = Vector3.forward;
            }

            return Quaternion.LookRotation(forwardToTarget, upDirection);
        }

        /// <summary>
        /// Rotates the eight corner offsets into camera space and keeps the largest absolute
        /// coordinate on each axis. This gives the half-size of the box as the camera sees it,
        /// which is then scaled by padding. For example, a cube with extents of 1, viewed after a
        /// 45-degree yaw, has a halfWidth of about 1.41.
        /// </summary>
        private static void CalculateBoundsExtentsInViewSpace(Quaternion cameraRotation, Vector3 boundsCenter, Bounds bounds, float padding, out float halfWidth, out float halfHeight, out float halfDepth)
        {
            Matrix4x4 inverseViewRotation = Matrix4x4.Rotate(Quaternion.Inverse(cameraRotation));
            Vector3 boundsExtents = bounds.extents;

            Vector3[] boundsCorners = new[]
            {
                boundsCenter + new Vector3( boundsExtents.x,  boundsExtents.y,  boundsExtents.z),
                boundsCenter + new Vector3( boundsExtents.x,  boundsExtents.y, -boundsExtents.z),
                boundsCenter + new Vector3( boundsExtents.x, -boundsExtents.y,  boundsExtents.z),
                boundsCenter + new Vector3( boundsExtents.x, -boundsExtents.y, -boundsExtents.z),
                boundsCenter + new Vector3(-boundsExtents.x,  boundsExtents.y,  boundsExtents.z),
                boundsCenter + new Vector3(-boundsExtents.x,  boundsExtents.y, -boundsExtents.z),
                boundsCenter + new Vector3(-boundsExtents.x, -boundsExtents.y,  boundsExtents.z),
                boundsCenter + new Vector3(-boundsExtents.x, -boundsExtents.y, -boundsExtents.z)
            };

            halfWidth = 0f;
            halfHeight = 0f;
            halfDepth = 0f;

            for (int i = 0; i < boundsCorners.Length; i++)
            {
                // Offsets from the centre are rotated rather than the corners themselves, so the
                // inverse rotation alone is enough and no translation is involved.
                Vector3 localPoint = inverseViewRotation.MultiplyPoint3x4(boundsCorners[i] - boundsCenter);

                halfWidth = Mathf.Max(halfWidth, Mathf.Abs(localPoint.x));
                halfHeight = Mathf.Max(halfHeight, Mathf.Abs(localPoint.y));
                halfDepth = Mathf.Max(halfDepth, Mathf.Abs(localPoint.z));
            }

            halfWidth *= padding;
            halfHeight *= padding;
            halfDepth *= padding;
        }
    }
}
