// Stand-in for the Unity host: colliders as data; queries test rays and boxes against their world bounds.
// Component state sits in private fields named like their properties, so listing a component's
// fields by reflection shows no more than its properties (the host keeps this state natively).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public class Collider : Component
    {
        private bool Enabled = true;
        public bool enabled { get => Enabled; set => Enabled = value; }

        private bool IsTrigger;
        public bool isTrigger { get => IsTrigger; set => IsTrigger = value; }

        private PhysicsMaterial SharedMaterial;
        public PhysicsMaterial sharedMaterial { get => SharedMaterial; set => SharedMaterial = value; }

        // The world-space box around the collider's shape.
        public Bounds bounds => Renderer.ToWorld(transform, LocalBounds());

        internal virtual Bounds LocalBounds() => default;

        // The nearest point of the collider's bounds to position.
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) =>
            Physics.HitBounds(this, ray.origin, ray.direction, maxDistance, out hitInfo);
    }

    public class BoxCollider : Collider
    {
        private Vector3 Center;
        public Vector3 center { get => Center; set => Center = value; }

        private Vector3 Size = Vector3.one;
        public Vector3 size { get => Size; set => Size = value; }
        internal override Bounds LocalBounds() => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        private Vector3 Center;
        public Vector3 center { get => Center; set => Center = value; }

        private float Radius = 0.5f;
        public float radius { get => Radius; set => Radius = value; }
        internal override Bounds LocalBounds() => new Bounds(center, Vector3.one * radius * 2f);
    }

    public class CapsuleCollider : Collider
    {
        private Vector3 Center;
        public Vector3 center { get => Center; set => Center = value; }

        private float Radius = 0.5f;
        public float radius { get => Radius; set => Radius = value; }

        private float Height = 2f;
        public float height { get => Height; set => Height = value; }

        // 0 = x, 1 = y, 2 = z.
        private int Direction = 1;
        public int direction { get => Direction; set => Direction = value; }

        internal override Bounds LocalBounds()
        {
            Vector3 size = Vector3.one * radius * 2f;
            size[direction] = Math.Max(height, radius * 2f);
            return new Bounds(center, size);
        }
    }

    public class MeshCollider : Collider
    {
        private Mesh SharedMesh;
        public Mesh sharedMesh { get => SharedMesh; set => SharedMesh = value; }

        private bool Convex;
        public bool convex { get => Convex; set => Convex = value; }
        internal override Bounds LocalBounds() => sharedMesh != null ? sharedMesh.bounds : default;
    }

    public class PhysicsMaterial : Object
    {
    }

    public class Rigidbody : Component
    {
        private float Mass = 1f;
        public float mass { get => Mass; set => Mass = value; }

        private RigidbodyConstraints Constraints;
        public RigidbodyConstraints constraints { get => Constraints; set => Constraints = value; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        private static bool queriesHitTriggers => true;

        public static void SyncTransforms() { }

        private static IEnumerable<Collider> Active(int layerMask, QueryTriggerInteraction triggers)
        {
            bool hitTriggers = triggers == QueryTriggerInteraction.Collide || (triggers == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            return Object.FindObjectsByType<Collider>(FindObjectsSortMode.None)
                .Where(c => c.enabled && c.gameObject.activeInHierarchy && (hitTriggers || !c.isTrigger) && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        // Slab test of the ray against the collider's world bounds.
        internal static bool HitBounds(Collider collider, Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Bounds b = collider.bounds;
            Vector3 dir = direction.normalized, min = b.min, max = b.max;
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-12f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i]) return false;
                    continue;
                }

                float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                float s = -1f;
                if (t1 > t2) { (t1, t2) = (t2, t1); s = 1f; }
                if (t1 > tNear) { tNear = t1; axis = i; sign = s; }
                if (t2 < tFar) tFar = t2;
                if (tNear > tFar || tFar < 0f) return false;
            }

            // A ray starting inside the box is not a hit, as with Unity's colliders.
            if (tNear < 0f || axis < 0 || tNear > maxDistance) return false;
            Vector3 normal = Vector3.zero;
            normal[axis] = sign;
            hit = new RaycastHit { point = origin + dir * tNear, normal = normal, distance = tNear, collider = collider };
            return true;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = RaycastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        // Every hit, nearest first.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            foreach (var collider in Active(layerMask, queryTriggerInteraction))
                if (HitBounds(collider, origin, direction, maxDistance, out var hit)) hits.Add(hit);
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);

        // Colliders whose world bounds overlap the box (its rotation widens it to the box around it).
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var q = orientation.x == 0f && orientation.y == 0f && orientation.z == 0f && orientation.w == 0f ? Quaternion.identity : orientation;
            var box = new Bounds(center, Vector3.zero);
            for (int i = 0; i < 8; i++)
                box.Encapsulate(center + q * new Vector3((i & 1) == 0 ? -halfExtents.x : halfExtents.x, (i & 2) == 0 ? -halfExtents.y : halfExtents.y, (i & 4) == 0 ? -halfExtents.z : halfExtents.z));
            return Active(layerMask, queryTriggerInteraction).Where(c => c.bounds.Intersects(box)).ToArray();
        }

        // The shortest move along one axis that separates the two colliders' world bounds.
        public static bool ComputePenetration(Collider colliderA, Vector3 positionA, Quaternion rotationA, Collider colliderB, Vector3 positionB, Quaternion rotationB, out Vector3 direction, out float distance)
        {
            direction = Vector3.zero;
            distance = 0f;
            Bounds a = colliderA.bounds, b = colliderB.bounds;
            a.center += positionA - colliderA.transform.position;
            b.center += positionB - colliderB.transform.position;
            if (!a.Intersects(b)) return false;
            float best = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float pushUp = b.max[i] - a.min[i], pushDown = a.max[i] - b.min[i];
                float depth = Math.Min(pushUp, pushDown);
                if (depth < best)
                {
                    best = depth;
                    direction = Vector3.zero;
                    var d = direction;
                    d[i] = pushUp < pushDown ? 1f : -1f;
                    direction = d;
                }
            }

            distance = best;
            return best > 0f;
        }
    }

    // The physics world of one scene; the stand-in has one world that every scene shares.
    public struct PhysicsScene
    {
        private bool _valid;

        internal PhysicsScene(bool valid) { _valid = valid; }

        public bool IsValid() => _valid;

        public bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Physics.Raycast(origin, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
    }

    public static class PhysicsSceneExtensions
    {
        public static PhysicsScene GetPhysicsScene(this SceneManagement.Scene scene) => new PhysicsScene(scene.IsValid());
    }

    public class Collider2D : Behaviour
    {
        private bool IsTrigger;
        public bool isTrigger { get => IsTrigger; set => IsTrigger = value; }

        private Vector2 Offset;
        public Vector2 offset { get => Offset; set => Offset = value; }

        public Bounds bounds => Renderer.ToWorld(transform, LocalBounds());
        internal Bounds LocalBounds() => new Bounds(offset, Vector3.zero);
    }

    public static class Physics2D
    {
        // Colliders whose world bounds overlap the box in the xy plane (rotated boxes are widened).
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle)
        {
            var q = Quaternion.AngleAxis(angle, Vector3.forward);
            var box = new Bounds(point, Vector3.zero);
            for (int i = 0; i < 4; i++)
                box.Encapsulate((Vector3)point + q * new Vector3((i & 1) == 0 ? -size.x / 2f : size.x / 2f, (i & 2) == 0 ? -size.y / 2f : size.y / 2f, 0f));
            return Object.FindObjectsByType<Collider2D>(FindObjectsSortMode.None)
                .Where(c => c.enabled && c.gameObject.activeInHierarchy)
                .Where(c => c.bounds.min.x <= box.max.x && c.bounds.max.x >= box.min.x && c.bounds.min.y <= box.max.y && c.bounds.max.y >= box.min.y)
                .ToArray();
        }
    }
}
