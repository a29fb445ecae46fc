/*
 * Computes an axis-aligned box around the renderers and colliders attached directly to one
 * GameObject, converting each local box to world space from position and lossy scale.
 * ComputeHierarchyBounds seeds a zero-size box at the object's position, and Include replaces that
 * seed with the first valid box and grows it with Encapsulate for the rest. With no valid
 * component, the seed is returned.
 */
using UnityEngine;

namespace App.Factories
{
    internal static class BoundsCalculator
    {
        internal static Bounds ComputeHierarchyBounds(GameObject target)
        {
            if (target == null)
            {
                // A null or destroyed target yields default Bounds, with zero center and size.
                return default;
            }

            var bounds = new Bounds(target.transform.position, Vector3.zero);
            var hasBounds = false;

            var renderers = target.GetComponents<Renderer>();
            var rendererCount = renderers.Length;
            for (var rendererIndex = 0; rendererIndex < rendererCount; rendererIndex++)
            {
                var renderer = renderers[rendererIndex];
                Include(renderer == null ? default : ToWorldBounds(renderer.transform, renderer.localBounds), renderer != null, ref bounds, ref hasBounds);
            }

            var colliders = target.GetComponents<Collider>();
            var colliderCount = colliders.Length;
            for (var colliderIndex = 0; colliderIndex < colliderCount; colliderIndex++)
            {
                var collider = colliders[colliderIndex];
                Include(collider == null ? default : GetColliderBounds(collider), collider != null, ref bounds, ref hasBounds);
            }

            return bounds;
        }

        /// <summary>
        /// Box, sphere, capsule and mesh shapes use their local size; other collider types, and
        /// mesh colliders without a mesh, fall back to Unity's world-space collider.bounds.
        /// </summary>
        private static Bounds GetColliderBounds(Collider collider)
        {
            if (collider is BoxCollider boxCollider)
            {
                return ToWorldBounds(boxCollider.transform, new Bounds(boxCollider.center, boxCollider.size));
            }

            if (collider is SphereCollider sphereCollider)
            {
                return ToWorldBounds(sphereCollider.transform, new Bounds(sphereCollider.center, Vector3.one * sphereCollider.radius * 2f));
            }

            if (collider is CapsuleCollider capsuleCollider)
            {
                var size = Vector3.one * capsuleCollider.radius * 2f;
                // The axis given by direction takes the full height: radius 0.5, height 3 and
                // direction 1 give size (1, 3, 1).
                size[capsuleCollider.direction] = capsuleCollider.height;
                return ToWorldBounds(capsuleCollider.transform, new Bounds(capsuleCollider.center, size));
            }

            if (collider is MeshCollider meshCollider && meshCollider.sharedMesh != null)
            {
                return ToWorldBounds(meshCollider.transform, meshCollider.sharedMesh.bounds);
            }

            return collider.bounds;
        }

        /// <summary>
        /// Rotation is not applied. Example: position (0,0,0), lossy scale (2,-1,1), local center
        /// (1,0,0) and size (1,2,3) give center (2,0,0) and size (2,2,3); the absolute scale keeps
        /// the size positive.
        /// </summary>
        private static Bounds ToWorldBounds(Transform transform, Bounds localBounds)
        {
            var scale = transform.lossyScale;
            var center = transform.position + Vector3.Scale(localBounds.center, scale);
            var size = Vector3.Scale(localBounds.size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            return new Bounds(center, size);
        }

        private static void Include(Bounds candidate, bool isValid, ref Bounds bounds, ref bool hasBounds)
        {
            if (!isValid)
            {
                return;
            }

            if (!hasBounds)
            {
                bounds = candidate;
                hasBounds = true;
                return;
            }

            bounds.Encapsulate(candidate);
        }
    }
}
