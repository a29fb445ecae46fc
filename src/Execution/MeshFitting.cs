/*
 * Clips meshes against a source object's mesh bounds and clips a mesh by 2D polygon paths. In the
 * bounds path, the FitMeshesAround overloads fill in defaults and call TryFitMeshesAround, which
 * finds the source filter and collider, builds a world-space box around the source mesh, and picks
 * candidate filters from a physics overlap query and, optionally, a scene-wide scan. Each accepted
 * candidate goes through TryClipFilterByBounds, which clips it by a temporary box and assigns the
 * result to its sharedMesh. In the polygon path, points are first nudged relative to the mesh's
 * local bounds, then handed to MeshUtility for clipping. The class keeps no state between calls
 * apart from its constants.
 */
using System.Collections.Generic;
using System.Linq;
using Localization;
using UnityEngine;

namespace Execution
{
    internal static class MeshFitting
    {
        /// <summary>
        /// Distance a polygon coordinate is pushed past a bounds edge, or kept inside it, once it
        /// has been snapped.
        /// </summary>
        private const float Offset = 0.0001f;
        /// <summary>
        /// Snap distance to a bounds edge, also used as the contact distance in CollidersTouch.
        /// </summary>
        private const float Tolerance = 0.0005f;
        /// <summary>
        /// Added to each half extent of the overlap box, so colliders that only touch the source
        /// bounds are still returned.
        /// </summary>
        private const float BoundsPadding = 0.0005f;

        /// <summary>
        /// Replaces the filter's mesh with a fresh box; the mesh it had before is not destroyed
        /// here.
        /// </summary>
        public static void ApplyBoxMesh(MeshFilter filter, Vector3 size)
        {
            Mesh mesh = CreateBox(size);
            filter.sharedMesh = mesh;
        }

        /// <summary>
        /// On failure the filter keeps its current mesh and the error is only logged.
        /// </summary>
        public static void ApplyPolygon(MeshFilter filter, List<Vector2> polygon)
        {
            if (TryBuildMultiPolygonMesh(filter.sharedMesh, polygon, out Mesh result, out string error))
            {
                filter.sharedMesh = result;
            }
            else
            {
                TicketProcessing.Logger.LogNote(StringTable.p() + error);
            }
        }

        public static void ApplyPolygon(MeshFilter filter, List<List<Vector2>> polygons)
        {
            if (TryBuildMultiPolygonMesh(filter.sharedMesh, polygons, out Mesh result, out string error))
            {
                filter.sharedMesh = result;
            }
            else
            {
                TicketProcessing.Logger.LogNote(StringTable.p() + error);
            }
        }

        /// <summary>
        /// Does no mesh or count checks of its own: a null or empty polygon becomes an empty array
        /// and a null mesh passes the points through unadjusted, so MeshUtility.TryClipPath decides
        /// what those cases mean.
        /// </summary>
        public static bool TryBuildMultiPolygonMesh(Mesh mesh, List<Vector2> polygon, out Mesh result, out string error)
        {
            Vector2[] points = AdjustPolygonToBounds(mesh, polygon);
            return MeshUtility.TryClipPath(mesh, points, out result, out error);
        }

        /// <summary>
        /// Validates every path before any clipping, so one bad path fails the whole call and no
        /// mesh is produced.
        /// </summary>
        public static bool TryBuildMultiPolygonMesh(Mesh mesh, List<List<Vector2>> polygons, out Mesh result, out string error)
        {
            result = null;
            error = null;

            if (mesh == null)
            {
                error = StringTable.Q();
                return false;
            }

            if (polygons == null || polygons.Count == 0)
            {
                error = StringTable.q();
                return false;
            }

            List<Vector2[]> paths = new List<Vector2[]>(polygons.Count);
            // A path with a single point fails; for example, if polygons[1] holds one point, the
            // error is formatted with index 1 and minimum 2.
            int minPoints = 2;
            for (int index = 0; index < polygons.Count; index++)
            {
                List<Vector2> polygon = polygons[index];
                if (polygon == null || polygon.Count < minPoints)
                {
                    error = string.Format(StringTable.R(), index, minPoints);
                    return false;
                }

                paths.Add(AdjustPolygonToBounds(mesh, polygon));
            }

            return MeshUtility.TryClipPaths(mesh, paths, out result, out error);
        }

        /// <summary>
        /// These overloads default to 2048 vertices and simplification on.
        /// </summary>
        public static int FitMeshesAround(GameObject target)
        {
            return FitMeshesAround(target, 2048, true);
        }

        public static int FitMeshesAround(GameObject target, int maxVertices)
        {
            return FitMeshesAround(target, maxVertices, true);
        }

        public static int FitMeshesAround(GameObject target, bool simplify)
        {
            return FitMeshesAround(target, 2048, simplify);
        }

        /// <summary>
        /// Returns 0 both after a logged failure and after a successful run that fitted nothing, so
        /// callers that need to tell these apart should use TryFitMeshesAround.
        /// </summary>
        public static int FitMeshesAround(GameObject target, int maxVertices, bool simplify)
        {
            if (!TryFitMeshesAround(target, maxVertices, out int fittedCount, out string error, false, simplify))
            {
                TicketProcessing.Logger.LogNote(StringTable.r() + error);
                return 0;
            }

            return fittedCount;
        }

        /// <summary>
        /// searchAllFilters lets the call run without a source collider, skips the hierarchy and
        /// contact tests, and adds a pass over every MeshFilter in the scene. onlyFilters limits
        /// fitting to those instance IDs; null entries are dropped, and an empty sequence allows
        /// nothing.
        /// </summary>
        public static bool TryFitMeshesAround(GameObject target, int maxVertices, out int fittedCount, out string error, bool searchAllFilters = false, bool simplify = true, IEnumerable<MeshFilter> onlyFilters = null)
        {
            fittedCount = 0;
            error = null;

            if (target == null)
            {
                error = StringTable.S();
                return false;
            }

            // Fewer than 3 vertices cannot describe a triangle, so such limits are rejected before
            // any scene work.
            if (maxVertices < 3)
            {
                error = string.Format(StringTable.s(), 3);
                return false;
            }

            // Pushes pending transform changes into physics so the overlap query and collider
            // bounds below see current positions.
            Physics.SyncTransforms();

            if (!TryFindMeshFilter(target, out MeshFilter sourceFilter))
            {
                error = StringTable.T();
                return false;
            }

            // Without searchAllFilters a collider is required, since the contact test needs one.
            bool hasCollider = TryFindCollider(target, out Collider sourceCollider);
            if (!hasCollider && !searchAllFilters)
            {
                error = StringTable.t();
                return false;
            }

            if (!TryGetWorldBounds(sourceFilter, out Bounds sourceBounds))
            {
                error = StringTable.U();
                return false;
            }

            // Axis-aligned world box with identity rotation; for example, source extents (1, 1, 1)
            // give half extents (1.0005, 1.0005, 1.0005).
            Vector3 halfExtents = sourceBounds.extents + Vector3.one * BoundsPadding;
            Collider[] overlaps = Physics.OverlapBox(sourceBounds.center, halfExtents, Quaternion.identity, ~0, QueryTriggerInteraction.Ignore);
            // No overlaps is a success with fittedCount 0, not an error.
            if ((overlaps == null || overlaps.Length == 0) && !searchAllFilters)
            {
                return true;
            }

            if (overlaps == null)
            {
                overlaps = new Collider[0];
            }

            // Keyed by MeshFilter instance ID and shared by both passes, so a filter reached
            // through several colliders, or through both the overlap and scene passes, is clipped
            // only once.
            HashSet<int> processed = new HashSet<int>();
            HashSet<int> allowed = null;
            if (onlyFilters != null)
            {
                allowed = new HashSet<int>();
                foreach (MeshFilter allowedFilter in onlyFilters.Where(candidate => candidate != null))
                {
                    allowed.Add(allowedFilter.GetInstanceID());
                }
            }

            Transform sourceTransform = target.transform;
            for (int index = 0; index < overlaps.Length; index++)
            {
                Collider other = overlaps[index];
                if (other == null)
                {
                    continue;
                }

                if (hasCollider && other == sourceCollider)
                {
                    continue;
                }

                Transform otherTransform = other.transform;
                // Outside scene-wide mode, colliders on the target itself, its descendants or its
                // ancestors are skipped so the object does not clip its own parts.
                if (!searchAllFilters && (otherTransform == sourceTransform || otherTransform.IsChildOf(sourceTransform) || sourceTransform.IsChildOf(otherTransform)))
                {
                    continue;
                }

                // hasCollider is always true here when searchAllFilters is off, because the call
                // has already returned otherwise; the bounds overlap alone is not enough, so
                // colliders must really touch.
                if (!searchAllFilters && hasCollider && !CollidersTouch(sourceCollider, other))
                {
                    continue;
                }

                if (!TryFindFilterForCollider(other, out MeshFilter otherFilter))
                {
                    continue;
                }

                int id = otherFilter.GetInstanceID();
                // The collider may lead back to the source's own filter through a parent or mesh
                // lookup, so it is skipped here as well.
                if (otherFilter == sourceFilter)
                {
                    continue;
                }

                if (allowed != null && !allowed.Contains(id))
                {
                    continue;
                }

                if (!processed.Add(id))
                {
                    continue;
                }

                // A failed clip skips only this filter; errors flagged by IsSilentError are not
                // logged.
                if (!TryClipFilterByBounds(otherFilter, sourceFilter, maxVertices, simplify, out Mesh clipped, out string clipError))
                {
                    if (!IsSilentError(clipError))
                    {
                        TicketProcessing.Logger.LogDetail(StringTable.u() + otherFilter.name + StringTable.V() + clipError);
                    }

                    continue;
                }

                // The new mesh replaces the shared mesh; the one it replaces is not destroyed
                // here.
                otherFilter.sharedMesh = clipped;
                fittedCount++;
            }

            if (searchAllFilters)
            {
                // The scene pass tests only world-box intersection, so it also reaches filters
                // without colliders and filters inside the target's own hierarchy, leaving out
                // only the source filter.
                MeshFilter[] allFilters = Object.FindObjectsByType<MeshFilter>(FindObjectsSortMode.None);
                for (int index = 0; index < allFilters.Length; index++)
                {
                    MeshFilter filter = allFilters[index];
                    if (filter == null || filter == sourceFilter || filter.sharedMesh == null)
                    {
                        continue;
                    }

                    if (!TryGetWorldBounds(filter, out Bounds filterBounds) || !sourceBounds.Intersects(filterBounds))
                    {
                        continue;
                    }

                    int id = filter.GetInstanceID();
                    if (allowed != null && !allowed.Contains(id))
                    {
                        continue;
                    }

                    if (!processed.Add(id))
                    {
                        continue;
                    }

                    if (!TryClipFilterByBounds(filter, sourceFilter, maxVertices, simplify, out Mesh clipped, out string clipError))
                    {
                        if (!IsSilentError(clipError))
                        {
                            TicketProcessing.Logger.LogDetail(StringTable.u() + filter.name + StringTable.V() + clipError);
                        }

                        continue;
                    }

                    filter.sharedMesh = clipped;
                    fittedCount++;
                }
            }

            return true;
        }

        /// <summary>
        /// Works in the mesh's local space: x goes through AdjustSymmetric, y through
        /// AdjustToRange, and z of the bounds is not used.
        /// </summary>
        private static Vector2[] AdjustPolygonToBounds(Mesh mesh, List<Vector2> polygon)
        {
            if (polygon == null || polygon.Count == 0)
            {
                return new Vector2[0];
            }

            if (mesh == null)
            {
                return polygon.ToArray();
            }

            Bounds bounds = mesh.bounds;
            Vector2[] result = new Vector2[polygon.Count];
            for (int index = 0; index < polygon.Count; index++)
            {
                Vector2 point = polygon[index];
                result[index] = new Vector2(AdjustSymmetric(point.x, bounds.min.x, bounds.max.x), AdjustToRange(point.y, bounds.min.y, bounds.max.y));
            }

            return result;
        }

        /// <summary>
        /// When the bounds are not symmetric about zero (absolute ends differ by more than
        /// Tolerance) this falls back to AdjustToRange. With min -1 and max 1: 1.0003 is within
        /// Tolerance of max and becomes 1.0001, -0.9996 becomes -1.0001, and 2 is far outside and
        /// returned unchanged.
        /// </summary>
        private static float AdjustSymmetric(float value, float min, float max)
        {
            float absMin = Mathf.Abs(min);
            float absMax = Mathf.Abs(max);
            if (Mathf.Abs(absMin - absMax) > Tolerance)
            {
                return AdjustToRange(value, min, max);
            }

            float extent = Mathf.Max(absMin, absMax);
            // Bounds collapsed to zero, such as a flat mesh on this axis, leave the value alone.
            if (extent <= 0f)
            {
                return value;
            }

            if (value < min - Tolerance || value > max + Tolerance)
            {
                return value;
            }

            if (Mathf.Abs(value - min) <= Tolerance)
            {
                return min - Offset;
            }

            if (Mathf.Abs(value - max) <= Tolerance)
            {
                return max + Offset;
            }

            // Keeps inside values at least Offset away from each edge; the result is 0 if the
            // extent is no larger than Offset.
            float limit = extent - Offset;
            if (limit <= 0f)
            {
                return 0f;
            }

            return Mathf.Clamp(value, -limit, limit);
        }

        /// <summary>
        /// With min 0 and max 2: 1.9997 becomes 2.0001, 0.00001 becomes -0.0001, 1 stays 1, and 3
        /// stays 3 because it is outside by more than Tolerance. An empty or inverted range returns
        /// the value unchanged.
        /// </summary>
        private static float AdjustToRange(float value, float min, float max)
        {
            if (max <= min)
            {
                return value;
            }

            if (Mathf.Abs(value - min) <= Tolerance)
            {
                return min - Offset;
            }

            if (Mathf.Abs(value - max) <= Tolerance)
            {
                return max + Offset;
            }

            // A range narrower than twice Offset (0.0002) returns its midpoint. This check comes
            // before the outside test, so any value not near an edge maps to the midpoint.
            float innerMin = min + Offset;
            float innerMax = max - Offset;
            if (innerMin >= innerMax)
            {
                return (min + max) * 0.5f;
            }

            if (value < min - Tolerance || value > max + Tolerance)
            {
                return value;
            }

            return Mathf.Clamp(value, innerMin, innerMax);
        }

        /// <summary>
        /// Search order: the object itself, then its parents including inactive ones, then the
        /// first non-null collider among the children including inactive ones.
        /// </summary>
        private static bool TryFindCollider(GameObject target, out Collider collider)
        {
            collider = target.GetComponent<Collider>();
            if (collider != null)
            {
                return true;
            }

            collider = target.GetComponentInParent<Collider>(true);
            if (collider != null)
            {
                return true;
            }

            Collider[] children = target.GetComponentsInChildren<Collider>(true);
            for (int index = 0; index < children.Length; index++)
            {
                Collider child = children[index];
                if (child == null)
                {
                    continue;
                }

                collider = child;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only a filter that has a mesh counts. The object itself is tried first, then the first
        /// such filter among its children including inactive ones; parents are not searched.
        /// </summary>
        private static bool TryFindMeshFilter(GameObject target, out MeshFilter filter)
        {
            filter = target.GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null)
            {
                return true;
            }

            MeshFilter[] children = target.GetComponentsInChildren<MeshFilter>(true);
            for (int index = 0; index < children.Length; index++)
            {
                MeshFilter child = children[index];
                if (child == null || child.sharedMesh == null)
                {
                    continue;
                }

                filter = child;
                return true;
            }

            return false;
        }

        /// <summary>
        /// A MeshCollider is first matched to the filter that shares its mesh. After that the
        /// collider's own object, a parent and a child are tried; these two lookups use default
        /// arguments, unlike the include-inactive searches elsewhere in the class.
        /// </summary>
        private static bool TryFindFilterForCollider(Collider collider, out MeshFilter filter)
        {
            if (TryFindFilterForMeshCollider(collider, out filter))
            {
                return true;
            }

            filter = collider.GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null)
            {
                return true;
            }

            filter = collider.GetComponentInParent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null)
            {
                return true;
            }

            filter = collider.GetComponentInChildren<MeshFilter>();
            return filter != null && filter.sharedMesh != null;
        }

        /// <summary>
        /// Matching is by reference to the same shared mesh. The last step scans the whole root
        /// hierarchy, inactive objects included, and returns the first filter found.
        /// </summary>
        private static bool TryFindFilterForMeshCollider(Collider collider, out MeshFilter filter)
        {
            filter = null;
            MeshCollider meshCollider = collider as MeshCollider;
            if (meshCollider == null || meshCollider.sharedMesh == null)
            {
                return false;
            }

            filter = collider.GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh == meshCollider.sharedMesh)
            {
                return true;
            }

            filter = collider.GetComponentInParent<MeshFilter>();
            if (filter != null && filter.sharedMesh == meshCollider.sharedMesh)
            {
                return true;
            }

            Transform root = collider.transform.root;
            MeshFilter[] filters = root.GetComponentsInChildren<MeshFilter>(true);
            for (int index = 0; index < filters.Length; index++)
            {
                MeshFilter candidate = filters[index];
                if (candidate == null || candidate.sharedMesh != meshCollider.sharedMesh)
                {
                    continue;
                }

                filter = candidate;
                return true;
            }

            return false;
        }

        /// <summary>
        /// An axis-aligned bounds overlap is checked first as a cheap reject. If both colliders are
        /// concave meshes, that overlap alone counts as touching; if only one is, point sampling
        /// with a 0.002 tolerance decides. Otherwise penetration is tested, then closest points in
        /// both directions.
        /// </summary>
        private static bool CollidersTouch(Collider first, Collider second)
        {
            if (first == null || second == null)
            {
                return false;
            }

            Bounds bounds = first.bounds;
            if (!bounds.Intersects(second.bounds))
            {
                return false;
            }

            bool firstConcave = IsConcaveMeshCollider(first);
            bool secondConcave = IsConcaveMeshCollider(second);
            if (firstConcave && secondConcave)
            {
                return true;
            }

            if (firstConcave || secondConcave)
            {
                return CollidersTouchBySampling(first, second, 0.002f);
            }

            if (Physics.ComputePenetration(first, first.transform.position, first.transform.rotation, second, second.transform.position, second.transform.rotation, out Vector3 delta, out float distance))
            {
                return true;
            }

            // 0.0005 squared is 2.5e-7, so points within half a millimetre in world units count as
            // contact even without penetration.
            float sqrTolerance = Tolerance * Tolerance;
            // Projects the second collider's centre onto the first, then back onto the second; two
            // colliders that only touch at their surfaces give a near-zero gap.
            Vector3 pointOnFirst = first.ClosestPoint(second.bounds.center);
            Vector3 pointOnSecond = second.ClosestPoint(pointOnFirst);
            delta = pointOnFirst - pointOnSecond;
            if (delta.sqrMagnitude <= sqrTolerance)
            {
                return true;
            }

            // The same check from the other side, because a single projection can miss contact on
            // oddly shaped colliders.
            Vector3 reversePointOnSecond = second.ClosestPoint(first.bounds.center);
            Vector3 reversePointOnFirst = first.ClosestPoint(reversePointOnSecond);
            delta = reversePointOnSecond - reversePointOnFirst;
            return delta.sqrMagnitude <= sqrTolerance;
        }

        private static bool IsConcaveMeshCollider(Collider collider)
        {
            MeshCollider meshCollider = collider as MeshCollider;
            return meshCollider != null && !meshCollider.convex;
        }

        /// <summary>
        /// Samples from both colliders in turn, because either one's sample points may be the only
        /// ones that land near the other.
        /// </summary>
        private static bool CollidersTouchBySampling(Collider first, Collider second, float tolerance)
        {
            float sqrTolerance = tolerance * tolerance;
            if (SampledPointsTouch(first, second, sqrTolerance))
            {
                return true;
            }

            return SampledPointsTouch(second, first, sqrTolerance);
        }

        /// <summary>
        /// Tests 15 points of the source's world bounds: the centre, the 8 corners and the 6 face
        /// centres. It stops at the first point that touches.
        /// </summary>
        private static bool SampledPointsTouch(Collider source, Collider other, float sqrTolerance)
        {
            Bounds bounds = source.bounds;
            Vector3 center = bounds.center;
            Vector3 extents = bounds.extents;

            if (PointTouches(source, other, center, sqrTolerance))
            {
                return true;
            }

            for (int signX = -1; signX <= 1; signX += 2)
            {
                for (int signY = -1; signY <= 1; signY += 2)
                {
                    for (int signZ = -1; signZ <= 1; signZ += 2)
                    {
                        Vector3 corner = center + new Vector3(extents.x * signX, extents.y * signY, extents.z * signZ);
                        if (PointTouches(source, other, corner, sqrTolerance))
                        {
                            return true;
                        }
                    }
                }
            }

            if (PointTouches(source, other, center + new Vector3(extents.x, 0f, 0f), sqrTolerance))
            {
                return true;
            }

            if (PointTouches(source, other, center + new Vector3(-extents.x, 0f, 0f), sqrTolerance))
            {
                return true;
            }

            if (PointTouches(source, other, center + new Vector3(0f, extents.y, 0f), sqrTolerance))
            {
                return true;
            }

            if (PointTouches(source, other, center + new Vector3(0f, -extents.y, 0f), sqrTolerance))
            {
                return true;
            }

            if (PointTouches(source, other, center + new Vector3(0f, 0f, extents.z), sqrTolerance))
            {
                return true;
            }

            if (PointTouches(source, other, center + new Vector3(0f, 0f, -extents.z), sqrTolerance))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Projects the point onto the source, then that result onto the other collider; a gap
        /// within the tolerance counts as touching.
        /// </summary>
        private static bool PointTouches(Collider source, Collider other, Vector3 point, float sqrTolerance)
        {
            Vector3 pointOnSource = source.ClosestPoint(point);
            Vector3 pointOnOther = other.ClosestPoint(pointOnSource);
            return (pointOnSource - pointOnOther).sqrMagnitude <= sqrTolerance;
        }

        /// <summary>
        /// An empty or null error is never silent, so it is still logged, with no message text.
        /// </summary>
        private static bool IsSilentError(string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                return false;
            }

            return error.Contains(StringTable.v());
        }

        /// <summary>
        /// Builds a temporary box the size of the cutter mesh's local bounds and clips the target
        /// mesh by it, respecting maxVertices and choosing the simplified or plain clip.
        /// </summary>
        private static bool TryClipFilterByBounds(MeshFilter target, MeshFilter cutter, int maxVertices, bool simplify, out Mesh result, out string error)
        {
            result = null;
            error = null;

            if (target == null || target.sharedMesh == null)
            {
                error = StringTable.W();
                return false;
            }

            if (cutter == null || cutter.sharedMesh == null)
            {
                error = StringTable.w();
                return false;
            }

            Bounds cutterBounds = cutter.sharedMesh.bounds;
            // Only bounds of size zero on every axis are rejected; a flat mesh such as size (1, 0,
            // 1) has squared size 2 and continues.
            if (cutterBounds.size.sqrMagnitude <= 0f)
            {
                error = StringTable.X();
                return false;
            }

            Mesh box = MeshUtility.CreateBox(cutterBounds.size);

            try
            {
                // Matrices apply right to left: box space is offset by the bounds' min corner,
                // moved into the cutter's world placement, then into the target's local space, so
                // the clip runs in the target mesh's own coordinates.
                Matrix4x4 boxToWorld = cutter.transform.localToWorldMatrix * Matrix4x4.Translate(cutterBounds.min);
                Matrix4x4 boxToTarget = target.transform.worldToLocalMatrix * boxToWorld;
                if (simplify)
                {
                    return MeshUtility.TryClipSimplified(target.sharedMesh, box, boxToTarget, maxVertices, out result, out error);
                }

                return MeshUtility.TryClip(target.sharedMesh, box, boxToTarget, maxVertices, out result, out error);
            }
            finally
            {
                // The temporary box is destroyed on every exit, including an exception thrown by
                // the clip.
                if (box != null)
                {
                    Object.DestroyImmediate(box);
                }
            }
        }

        /// <summary>
        /// Transforms all eight local bounds corners, so the world box still encloses the mesh
        /// after rotation or non-uniform scale.
        /// </summary>
        private static bool TryGetWorldBounds(MeshFilter filter, out Bounds bounds)
        {
            bounds = new Bounds();
            if (filter == null || filter.sharedMesh == null)
            {
                return false;
            }

            Bounds localBounds = filter.sharedMesh.bounds;
            Vector3 min = localBounds.min;
            Vector3 max = localBounds.max;
            Transform transform = filter.transform;

            Vector3[] corners = new Vector3[]
            {
                transform.TransformPoint(new Vector3(min.x, min.y, min.z)),
                transform.TransformPoint(new Vector3(min.x, min.y, max.z)),
                transform.TransformPoint(new Vector3(min.x, max.y, min.z)),
                transform.TransformPoint(new Vector3(min.x, max.y, max.z)),
                transform.TransformPoint(new Vector3(max.x, min.y, min.z)),
                transform.TransformPoint(new Vector3(max.x, min.y, max.z)),
                transform.TransformPoint(new Vector3(max.x, max.y, min.z)),
                transform.TransformPoint(new Vector3(max.x, max.y, max.z))
            };

            // Starting from the first corner with zero size, instead of a default Bounds, keeps
            // the world origin out of the result.
            bounds = new Bounds(corners[0], Vector3.zero);
            for (int index = 1; index < corners.Length; index++)
            {
                bounds.Encapsulate(corners[index]);
            }

            return true;
        }

        /// <summary>
        /// Delegates box creation to MeshUtility.
        /// </summary>
        private static Mesh CreateBox(Vector3 size)
        {
            return MeshUtility.CreateBox(size);
        }
    }
}
