/*
 * Computes axis-aligned bounding boxes for a GameObject, in world space or in the object's own
 * transform space, from the object alone or from it plus its descendants. Every entry point first
 * gathers enabled renderers that carry a mesh, and falls back to enabled colliders only when no
 * renderer contributed. Boxes build up through a shared ref pair, a Bounds and a hasBounds flag:
 * the first contribution replaces the default value and later ones are encapsulated. Local-space
 * results come from mapping source box corners into world space and back into the target's
 * transform. Helpers also snap near-zero floats to exactly zero and wrap Euler angles into (-180,
 * 180].
 */
using UnityEngine;

namespace Execution
{
    internal static class GeometryUtil
    {
        /// <summary>
        /// Magnitudes at or below one millionth snap to exactly 0. For example, 3e-7 and -8e-7 both
        /// become 0f, while 2e-6 is kept unchanged.
        /// </summary>
        private const float ZeroTolerance = 1e-6f;

        /// <summary>
        /// Threshold for treating a divisor as zero: PlacementSolver's SafeDivide returns 0 for any
        /// divisor at or below this value.
        /// </summary>
        internal const float Epsilon = 1e-5f;

        /// <summary>
        /// Bounds of the target's own renderers or colliders, expressed in the target's local
        /// space. Returns false with default bounds for a null target or when nothing contributed.
        /// Source and destination transforms are the same here, so the round trip through world
        /// space leaves each box as it was apart from float rounding; a rotated object still yields
        /// its unrotated mesh box.
        /// </summary>
        internal static bool GetObjectLocalBounds(GameObject target, out Bounds bounds)
        {
            bounds = default;

            if (target == null)
            {
                return false;
            }

            bool hasBounds = false;
            var localSpace = target.transform;
            var renderers = target.GetComponents<Renderer>();

            for (var i = 0; i < renderers.Length; i++)
            {
                var renderer = renderers[i];
                if (renderer == null || !renderer.enabled)
                {
                    continue;
                }

                TryAddLocalBounds(renderer, localSpace, ref bounds, ref hasBounds);
            }

            // Renderers win outright: once any renderer added a box, colliders are never
            // consulted, even if they extend further than the meshes.
            if (hasBounds)
            {
                return true;
            }

            // Collider fallback uses each shape's own local geometry where known, so a lone
            // BoxCollider of size (2,1,1) yields a 2x1x1 box.
            var colliders = target.GetComponents<Collider>();
            for (var i = 0; i < colliders.Length; i++)
            {
                var collider = colliders[i];
                if (collider == null || !collider.enabled)
                {
                    continue;
                }

                TryAddLocalBounds(collider, localSpace, ref bounds, ref hasBounds);
            }

            return hasBounds;
        }

        /// <summary>
        /// World-space box over the target's own components only; children are ignored.
        /// renderer.bounds and collider.bounds are already world-space boxes, so they are merged
        /// directly with no corner mapping.
        /// </summary>
        internal static bool GetObjectBounds(GameObject target, out Bounds bounds)
        {
            bounds = default;

            if (target == null)
            {
                return false;
            }

            bool hasBounds = false;
            var renderers = target.GetComponents<Renderer>();
            for (var i = 0; i < renderers.Length; i++)
            {
                var renderer = renderers[i];
                if (renderer == null || !renderer.enabled)
                {
                    continue;
                }

                TryAddBounds(renderer, ref bounds, ref hasBounds);
            }

            if (hasBounds)
            {
                return true;
            }

            var colliders = target.GetComponents<Collider>();
            for (var i = 0; i < colliders.Length; i++)
            {
                var collider = colliders[i];
                if (collider == null || !collider.enabled)
                {
                    continue;
                }

                AddWorldSpaceBounds(collider.bounds, ref bounds, ref hasBounds);
            }

            return hasBounds;
        }

        /// <summary>
        /// Same rules as GetObjectBounds, but GetComponentsInChildren also returns the target's own
        /// components and, by default, skips inactive GameObjects; the result encloses all of them.
        /// </summary>
        internal static bool GetChildrenBounds(GameObject target, out Bounds bounds)
        {
            bounds = default;

            if (target == null)
            {
                return false;
            }

            bool hasBounds = false;

            var renderers = target.GetComponentsInChildren<Renderer>();
            for (var i = 0; i < renderers.Length; i++)
            {
                var renderer = renderers[i];
                if (renderer == null || !renderer.enabled)
                {
                    continue;
                }

                TryAddBounds(renderer, ref bounds, ref hasBounds);
            }

            if (hasBounds)
            {
                return true;
            }

            var colliders = target.GetComponentsInChildren<Collider>();
            for (var i = 0; i < colliders.Length; i++)
            {
                var collider = colliders[i];
                if (collider == null || !collider.enabled)
                {
                    continue;
                }

                AddWorldSpaceBounds(collider.bounds, ref bounds, ref hasBounds);
            }

            return hasBounds;
        }

        /// <summary>
        /// Each descendant's box is taken in that descendant's own space and its corners are mapped
        /// into the target's space. A child rotated 45 degrees relative to the target therefore
        /// yields a larger enclosing box, not a rotated one.
        /// </summary>
        internal static bool GetChildrenLocalBounds(GameObject target, out Bounds bounds)
        {
            bounds = default;

            if (target == null)
            {
                return false;
            }

            bool hasBounds = false;
            var localSpace = target.transform;

            var renderers = target.GetComponentsInChildren<Renderer>();
            for (var i = 0; i < renderers.Length; i++)
            {
                var renderer = renderers[i];
                if (renderer == null || !renderer.enabled)
                {
                    continue;
                }

                TryAddLocalBounds(renderer, localSpace, ref bounds, ref hasBounds);
            }

            if (hasBounds)
            {
                return true;
            }

            var colliders = target.GetComponentsInChildren<Collider>();
            for (var i = 0; i < colliders.Length; i++)
            {
                var collider = colliders[i];
                if (collider == null || !collider.enabled)
                {
                    continue;
                }

                TryAddLocalBounds(collider, localSpace, ref bounds, ref hasBounds);
            }

            return hasBounds;
        }

        internal static float SnapFloatToZero(float value)
        {
            return Mathf.Abs(value) <= ZeroTolerance ? 0f : value;
        }

        internal static Vector2 SnapVector2ToZero(Vector2 value)
        {
            return new Vector2(SnapFloatToZero(value.x), SnapFloatToZero(value.y));
        }

        internal static Vector3 SnapVector3ToZero(Vector3 value)
        {
            return new Vector3(SnapFloatToZero(value.x), SnapFloatToZero(value.y), SnapFloatToZero(value.z));
        }

        /// <summary>
        /// Center and size are snapped independently, so a size component of 5e-7 becomes a flat 0
        /// on that axis.
        /// </summary>
        internal static Bounds SnapBoundsToZero(Bounds bounds)
        {
            return new Bounds(SnapVector3ToZero(bounds.center), SnapVector3ToZero(bounds.size));
        }

        /// <summary>
        /// Each component is wrapped by CleanAngle and then snapped; for example (360, 270, -190)
        /// becomes (0, -90, 170).
        /// </summary>
        internal static Vector3 NormalizeVector3Angles(Vector3 value)
        {
            return SnapVector3ToZero(new Vector3(
                CleanAngle(value.x),
                CleanAngle(value.y),
                CleanAngle(value.z)));
        }
        
        /// <summary>
        /// Skinned renderers use localBounds, which lie in the renderer's own transform space; one
        /// without a sharedMesh adds nothing. Any other renderer needs a MeshFilter with a mesh,
        /// whose bounds also lie in the renderer's space. A renderer with neither contributes
        /// nothing, which can leave hasBounds false and trigger the collider fallback.
        /// </summary>
        private static void TryAddLocalBounds(
            Renderer renderer,
            Transform localSpace,
            ref Bounds bounds,
            ref bool hasBounds)
        {
            switch (renderer)
            {
                case SkinnedMeshRenderer skinnedMeshRenderer:
                {
                    if (skinnedMeshRenderer.sharedMesh == null)
                    {
                        return;
                    }

                    AddLocalBounds(
                        skinnedMeshRenderer.localBounds,
                        skinnedMeshRenderer.transform,
                        localSpace,
                        ref bounds,
                        ref hasBounds);
                    break;
                }
                default:
                {
                    var meshFilter = renderer.GetComponent<MeshFilter>();
                    if (meshFilter != null && meshFilter.sharedMesh != null)
                    {
                        AddLocalBounds(
                            meshFilter.sharedMesh.bounds,
                            renderer.transform,
                            localSpace,
                            ref bounds,
                            ref hasBounds);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Applies the same mesh test as the local path before using renderer.bounds, so world and
        /// local variants agree on which renderers count.
        /// </summary>
        private static void TryAddBounds(Renderer renderer, ref Bounds bounds, ref bool hasBounds)
        {
            if (!IsRendererWithMesh(renderer))
            {
                return;
            }

            AddWorldSpaceBounds(renderer.bounds, ref bounds, ref hasBounds);
        }

        private static bool IsRendererWithMesh(Renderer renderer)
        {
            switch (renderer)
            {
                case SkinnedMeshRenderer skinnedMeshRenderer:
                    return skinnedMeshRenderer.sharedMesh != null;
                default:
                {
                    var meshFilter = renderer.GetComponent<MeshFilter>();
                    return meshFilter != null && meshFilter.sharedMesh != null;
                }
            }
        }

        /// <summary>
        /// Box, sphere, capsule, mesh and terrain shapes are boxed in the collider's own space. A
        /// MeshCollider without a mesh, a TerrainCollider without data, and every other collider
        /// type fall through to the world-space collider.bounds at the end.
        /// </summary>
        private static void TryAddLocalBounds(Collider collider, Transform localSpace, ref Bounds bounds, ref bool hasBounds)
        {
            switch (collider)
            {
                case BoxCollider boxCollider:
                {
                    AddLocalBounds(
                        new Bounds(boxCollider.center, boxCollider.size),
                        boxCollider.transform,
                        localSpace,
                        ref bounds,
                        ref hasBounds);
                    return;
                }
                case SphereCollider sphereCollider:
                {
                    // A sphere of radius r fits in a cube of side 2r: radius 0.5 at center (0,1,0)
                    // gives a box from (-0.5,0.5,-0.5) to (0.5,1.5,0.5).
                    var diameter = sphereCollider.radius * 2f;
                    AddLocalBounds(
                        new Bounds(sphereCollider.center, new Vector3(diameter, diameter, diameter)),
                        sphereCollider.transform,
                        localSpace,
                        ref bounds,
                        ref hasBounds);
                    return;
                }
                case CapsuleCollider capsuleCollider:
                {
                    var diameter = capsuleCollider.radius * 2f;
                    var capsuleSize = new Vector3(diameter, diameter, diameter);
                    // direction 0, 1 or 2 indexes x, y or z, so only that axis takes the capsule
                    // length. Max keeps the hemispheres enclosed when height is below the
                    // diameter: with radius 0.5 and direction 1, height 0.6 gives (1,1,1) and
                    // height 3 gives (1,3,1).
                    capsuleSize[capsuleCollider.direction] =
                        Mathf.Max(capsuleCollider.height, diameter);
                    AddLocalBounds(
                        new Bounds(capsuleCollider.center, capsuleSize),
                        capsuleCollider.transform,
                        localSpace,
                        ref bounds,
                        ref hasBounds);
                    return;
                }
                case MeshCollider meshCollider when meshCollider.sharedMesh != null:
                {
                    AddLocalBounds(
                        meshCollider.sharedMesh.bounds,
                        meshCollider.transform,
                        localSpace,
                        ref bounds,
                        ref hasBounds);
                    return;
                }
                case TerrainCollider terrainCollider when terrainCollider.terrainData != null:
                {
                    AddLocalBounds(
                        terrainCollider.terrainData.bounds,
                        terrainCollider.transform,
                        localSpace,
                        ref bounds,
                        ref hasBounds);
                    return;
                }
            }

            // collider.bounds is a world axis-aligned box. Re-boxing its corners in local space
            // can enlarge it when localSpace is rotated relative to world.
            AddWorldBounds(collider.bounds, localSpace, ref bounds, ref hasBounds);
        }

        /// <summary>
        /// The first box replaces rather than encapsulates, because the default Bounds is a
        /// zero-size box at the origin; encapsulating into it would stretch the result to include
        /// the origin.
        /// </summary>
        private static void AddWorldSpaceBounds(Bounds sourceBounds, ref Bounds bounds, ref bool hasBounds)
        {
            if (!hasBounds)
            {
                bounds = sourceBounds;
                hasBounds = true;
                return;
            }

            bounds.Encapsulate(sourceBounds);
        }

        /// <summary>
        /// All eight corners are mapped because a rotation between sourceTransform and localSpace
        /// can send any corner to an extreme. For example, a 90-degree turn about y turns the
        /// source x span into the z span, and mapping only min and max would misplace the box.
        /// </summary>
        private static void AddLocalBounds(
            Bounds sourceLocalBounds,
            Transform sourceTransform,
            Transform localSpace,
            ref Bounds bounds,
            ref bool hasBounds)
        {
            var min = sourceLocalBounds.min;
            var max = sourceLocalBounds.max;

            AddLocalBoundsPoint(sourceTransform, localSpace, new Vector3(min.x, min.y, min.z), ref bounds, ref hasBounds);
            AddLocalBoundsPoint(sourceTransform, localSpace, new Vector3(min.x, min.y, max.z), ref bounds, ref hasBounds);
            AddLocalBoundsPoint(sourceTransform, localSpace, new Vector3(min.x, max.y, min.z), ref bounds, ref hasBounds);
            AddLocalBoundsPoint(sourceTransform, localSpace, new Vector3(min.x, max.y, max.z), ref bounds, ref hasBounds);
            AddLocalBoundsPoint(sourceTransform, localSpace, new Vector3(max.x, min.y, min.z), ref bounds, ref hasBounds);
            AddLocalBoundsPoint(sourceTransform, localSpace, new Vector3(max.x, min.y, max.z), ref bounds, ref hasBounds);
            AddLocalBoundsPoint(sourceTransform, localSpace, new Vector3(max.x, max.y, min.z), ref bounds, ref hasBounds);
            AddLocalBoundsPoint(sourceTransform, localSpace, new Vector3(max.x, max.y, max.z), ref bounds, ref hasBounds);
        }

        /// <summary>
        /// The corners are already in world space, so each one only needs the inverse transform
        /// into localSpace.
        /// </summary>
        private static void AddWorldBounds(Bounds sourceWorldBounds, Transform localSpace, ref Bounds bounds, ref bool hasBounds)
        {
            var min = sourceWorldBounds.min;
            var max = sourceWorldBounds.max;

            AddPoint(localSpace, new Vector3(min.x, min.y, min.z), ref bounds, ref hasBounds);
            AddPoint(localSpace, new Vector3(min.x, min.y, max.z), ref bounds, ref hasBounds);
            AddPoint(localSpace, new Vector3(min.x, max.y, min.z), ref bounds, ref hasBounds);
            AddPoint(localSpace, new Vector3(min.x, max.y, max.z), ref bounds, ref hasBounds);
            AddPoint(localSpace, new Vector3(max.x, min.y, min.z), ref bounds, ref hasBounds);
            AddPoint(localSpace, new Vector3(max.x, min.y, max.z), ref bounds, ref hasBounds);
            AddPoint(localSpace, new Vector3(max.x, max.y, min.z), ref bounds, ref hasBounds);
            AddPoint(localSpace, new Vector3(max.x, max.y, max.z), ref bounds, ref hasBounds);
        }

        private static void AddLocalBoundsPoint(
            Transform sourceTransform,
            Transform localSpace,
            Vector3 sourcePoint,
            ref Bounds bounds,
            ref bool hasBounds)
        {
            AddPoint(localSpace, sourceTransform.TransformPoint(sourcePoint), ref bounds, ref hasBounds);
        }

        /// <summary>
        /// The first point starts a zero-size box at itself instead of encapsulating into the
        /// default box, which would otherwise pull in the local origin.
        /// </summary>
        private static void AddPoint(Transform localSpace, Vector3 point, ref Bounds bounds, ref bool hasBounds)
        {
            var localPoint = localSpace.InverseTransformPoint(point);
            if (!hasBounds)
            {
                bounds = new Bounds(localPoint, Vector3.zero);
                hasBounds = true;
                return;
            }

            bounds.Encapsulate(localPoint);
        }

        /// <summary>
        /// C# % keeps the dividend's sign, so after it the angle lies in (-360, 360), and the two
        /// adjustments bring it into (-180, 180]. For example, 270 becomes -90, -180 becomes 180,
        /// 540 becomes 180 and -450 becomes -90.
        /// </summary>
        private static float CleanAngle(float angle)
        {
            angle %= 360f;

            if (angle > 180f)
            {
                angle -= 360f;
            }

            if (angle <= -180f)
            {
                angle += 360f;
            }

            return SnapFloatToZero(angle);
        }
    }
}
