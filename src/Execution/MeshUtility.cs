using System;
using System.Collections.Generic;
using UnityEngine;

namespace Execution
{
    /// <summary>
    /// Mesh building and clipping for MeshFitting and the block meshes (this part). Clipping cuts triangles
    /// with planes and interpolates position, normal and UV at every cut, so the kept surface
    /// matches the source exactly. Every result is a new mesh; the source is never edited.
    /// </summary>
    internal static partial class MeshUtility
    {
        private struct Corner
        {
            internal Vector3 Position;
            internal Vector3 Normal;
            internal Vector2 Uv;

            internal static Corner Lerp(Corner a, Corner b, float t)
            {
                return new Corner
                {
                    Position = a.Position + (b.Position - a.Position) * t,
                    Normal = a.Normal + (b.Normal - a.Normal) * t,
                    Uv = new Vector2(a.Uv.x + (b.Uv.x - a.Uv.x) * t, a.Uv.y + (b.Uv.y - a.Uv.y) * t)
                };
            }
        }

        // Points with Dot(Normal, p) + Distance >= 0 are on the kept side of the plane.
        private struct ClipPlane
        {
            internal Vector3 Normal;
            internal float Distance;

            internal float Side(Vector3 point) => Vector3.Dot(Normal, point) + Distance;

            internal ClipPlane Flipped() => new ClipPlane { Normal = -Normal, Distance = -Distance };
        }

        /// <summary>
        /// A box of the given size with its minimum corner at the origin, so it spans 0..size.
        /// </summary>
        internal static Mesh CreateBox(Vector3 size)
        {
            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var uvs = new List<Vector2>();
            var triangles = new List<int>();
            Vector3[] faceNormals =
            {
                new Vector3(1f, 0f, 0f), new Vector3(-1f, 0f, 0f), new Vector3(0f, 1f, 0f),
                new Vector3(0f, -1f, 0f), new Vector3(0f, 0f, 1f), new Vector3(0f, 0f, -1f)
            };
            Vector3 half = size * 0.5f;
            foreach (Vector3 normal in faceNormals)
            {
                Vector3 u = Mathf.Abs(normal.y) > 0.5f ? new Vector3(1f, 0f, 0f) : new Vector3(0f, 1f, 0f);
                Vector3 v = Vector3.Cross(normal, u);
                Vector3 centre = half + Vector3.Scale(normal, half);
                Vector3 du = Vector3.Scale(u, half);
                Vector3 dv = Vector3.Scale(v, half);
                int start = vertices.Count;
                vertices.Add(centre - du - dv);
                vertices.Add(centre + du - dv);
                vertices.Add(centre + du + dv);
                vertices.Add(centre - du + dv);
                uvs.Add(new Vector2(0f, 0f));
                uvs.Add(new Vector2(1f, 0f));
                uvs.Add(new Vector2(1f, 1f));
                uvs.Add(new Vector2(0f, 1f));
                for (int i = 0; i < 4; i++)
                {
                    normals.Add(normal);
                }

                triangles.AddRange(new[] { start, start + 1, start + 2, start, start + 2, start + 3 });
            }

            var mesh = new Mesh { name = "Box" };
            mesh.SetVertices(vertices);
            mesh.SetNormals(normals);
            mesh.SetUVs(0, uvs);
            mesh.SetTriangles(triangles, 0);
            mesh.RecalculateBounds();
            return mesh;
        }

        /// <summary>
        /// Keeps the part of the mesh that lies inside the outline, seen along the local z axis.
        /// </summary>
        internal static bool TryClipPath(Mesh mesh, Vector2[] path, out Mesh result, out string error)
        {
            return TryClipPaths(mesh, path == null ? null : new List<Vector2[]> { path }, out result, out error);
        }

        /// <summary>
        /// Keeps the part of the mesh inside any of the outlines, seen along the local z axis. Each
        /// outline is split into triangles, and the mesh is cut to each triangle's prism.
        /// </summary>
        internal static bool TryClipPaths(Mesh mesh, List<Vector2[]> paths, out Mesh result, out string error)
        {
            result = null;
            error = null;
            if (mesh == null)
            {
                error = "No mesh to clip.";
                return false;
            }

            if (paths == null || paths.Count == 0)
            {
                error = "No outline to clip with.";
                return false;
            }

            List<Corner[]> source = ReadTriangles(mesh);
            var kept = new List<Corner[]>();
            for (int p = 0; p < paths.Count; p++)
            {
                Vector2[] path = paths[p];
                if (path == null || path.Length < 3)
                {
                    error = $"Outline {p} has fewer than 3 points.";
                    return false;
                }

                foreach (Vector2[] piece in Triangulate(path))
                {
                    var planes = new List<ClipPlane>(3);
                    for (int i = 0; i < 3; i++)
                    {
                        Vector2 a = piece[i];
                        Vector2 b = piece[(i + 1) % 3];
                        // Triangles are counter-clockwise, so the inside is to the left of each edge.
                        var normal = new Vector3(-(b.y - a.y), b.x - a.x, 0f);
                        planes.Add(new ClipPlane { Normal = normal, Distance = -(normal.x * a.x + normal.y * a.y) });
                    }

                    foreach (Corner[] triangle in source)
                    {
                        kept.AddRange(KeepInside(triangle, planes));
                    }
                }
            }

            if (kept.Count == 0)
            {
                error = "The outlines do not cover the mesh.";
                return false;
            }

            result = BuildMesh(mesh.name, kept, false);
            return true;
        }

        /// <summary>
        /// Removes from target the part inside the box mesh's bounds, placed into target space
        /// with boxToTarget. Fails when the result would have more than maxVertices vertices.
        /// </summary>
        internal static bool TryClip(Mesh target, Mesh box, Matrix4x4 boxToTarget, int maxVertices, out Mesh result, out string error)
        {
            return TryRemoveBox(target, box, boxToTarget, maxVertices, false, out result, out error);
        }

        /// <summary>
        /// As TryClip, and vertices that share position, normal and UV are merged.
        /// </summary>
        internal static bool TryClipSimplified(Mesh target, Mesh box, Matrix4x4 boxToTarget, int maxVertices, out Mesh result, out string error)
        {
            return TryRemoveBox(target, box, boxToTarget, maxVertices, true, out result, out error);
        }

        private static bool TryRemoveBox(Mesh target, Mesh box, Matrix4x4 boxToTarget, int maxVertices, bool weld, out Mesh result, out string error)
        {
            result = null;
            error = null;
            if (target == null || box == null)
            {
                error = "No mesh to clip.";
                return false;
            }

            Bounds bounds = box.bounds;
            Vector3 min = bounds.min;
            Vector3 max = bounds.max;
            Vector3 origin = boxToTarget.MultiplyPoint3x4(min);
            Vector3 axisX = boxToTarget.MultiplyPoint3x4(new Vector3(max.x, min.y, min.z)) - origin;
            Vector3 axisY = boxToTarget.MultiplyPoint3x4(new Vector3(min.x, max.y, min.z)) - origin;
            Vector3 axisZ = boxToTarget.MultiplyPoint3x4(new Vector3(min.x, min.y, max.z)) - origin;
            Vector3 far = origin + axisX + axisY + axisZ;
            var inside = new List<ClipPlane>(6);
            foreach ((Vector3 across, Vector3 onA, Vector3 onB) in new[] { (axisX, axisY, axisZ), (axisY, axisZ, axisX), (axisZ, axisX, axisY) })
            {
                Vector3 normal = Vector3.Cross(onA, onB);
                if (normal.sqrMagnitude <= 0f)
                {
                    error = "The cutting box is flat.";
                    return false;
                }

                // Orient each pair of faces so that the box's inside is on the kept side.
                if (Vector3.Dot(normal, across) < 0f)
                {
                    normal = -normal;
                }

                inside.Add(new ClipPlane { Normal = normal, Distance = -Vector3.Dot(normal, origin) });
                inside.Add(new ClipPlane { Normal = -normal, Distance = Vector3.Dot(normal, far) });
            }

            var kept = new List<Corner[]>();
            foreach (Corner[] triangle in ReadTriangles(target))
            {
                // The part outside each plane is kept; what is inside goes on to the next plane,
                // and what is inside all six is the part within the box.
                List<Corner[]> remaining = new List<Corner[]> { triangle };
                foreach (ClipPlane plane in inside)
                {
                    var next = new List<Corner[]>();
                    foreach (Corner[] piece in remaining)
                    {
                        kept.AddRange(Split(piece, plane.Flipped()));
                        next.AddRange(Split(piece, plane));
                    }

                    remaining = next;
                    if (remaining.Count == 0)
                    {
                        break;
                    }
                }
            }

            Mesh built = BuildMesh(target.name, kept, weld);
            if (built.vertexCount > maxVertices)
            {
                UnityEngine.Object.DestroyImmediate(built);
                error = $"The clipped mesh needs more than {maxVertices} vertices.";
                return false;
            }

            result = built;
            return true;
        }

        private static List<Corner[]> ReadTriangles(Mesh mesh)
        {
            Vector3[] vertices = mesh.vertices;
            Vector3[] normals = mesh.normals;
            Vector2[] uvs = mesh.uv;
            int[] indices = mesh.triangles;
            var triangles = new List<Corner[]>(indices.Length / 3);
            for (int i = 0; i + 2 < indices.Length; i += 3)
            {
                var triangle = new Corner[3];
                for (int k = 0; k < 3; k++)
                {
                    int index = indices[i + k];
                    triangle[k] = new Corner
                    {
                        Position = vertices[index],
                        Normal = index < normals.Length ? normals[index] : Vector3.zero,
                        Uv = index < uvs.Length ? uvs[index] : Vector2.zero
                    };
                }

                triangles.Add(triangle);
            }

            return triangles;
        }

        private static IEnumerable<Corner[]> KeepInside(Corner[] triangle, List<ClipPlane> planes)
        {
            List<Corner[]> pieces = new List<Corner[]> { triangle };
            foreach (ClipPlane plane in planes)
            {
                var next = new List<Corner[]>();
                foreach (Corner[] piece in pieces)
                {
                    next.AddRange(Split(piece, plane));
                }

                pieces = next;
            }

            return pieces;
        }

        // The part of the triangle on the kept side of the plane, as 0, 1 or 2 triangles with the
        // source's winding.
        private static List<Corner[]> Split(Corner[] triangle, ClipPlane plane)
        {
            var polygon = new List<Corner>(4);
            for (int i = 0; i < 3; i++)
            {
                Corner current = triangle[i];
                Corner following = triangle[(i + 1) % 3];
                float sideCurrent = plane.Side(current.Position);
                float sideFollowing = plane.Side(following.Position);
                if (sideCurrent >= 0f)
                {
                    polygon.Add(current);
                }

                if ((sideCurrent >= 0f) != (sideFollowing >= 0f))
                {
                    polygon.Add(Corner.Lerp(current, following, sideCurrent / (sideCurrent - sideFollowing)));
                }
            }

            var result = new List<Corner[]>(2);
            for (int i = 1; i + 1 < polygon.Count; i++)
            {
                result.Add(new[] { polygon[0], polygon[i], polygon[i + 1] });
            }

            return result;
        }

        // Ear clipping; the triangles come out counter-clockwise whatever the outline's winding.
        private static List<Vector2[]> Triangulate(Vector2[] path)
        {
            var points = new List<Vector2>(path);
            float area = 0f;
            for (int i = 0; i < points.Count; i++)
            {
                Vector2 a = points[i];
                Vector2 b = points[(i + 1) % points.Count];
                area += a.x * b.y - b.x * a.y;
            }

            if (area < 0f)
            {
                points.Reverse();
            }

            var triangles = new List<Vector2[]>();
            int guard = points.Count * points.Count;
            while (points.Count > 3 && guard-- > 0)
            {
                bool clipped = false;
                for (int i = 0; i < points.Count; i++)
                {
                    Vector2 previous = points[(i + points.Count - 1) % points.Count];
                    Vector2 current = points[i];
                    Vector2 next = points[(i + 1) % points.Count];
                    if (Cross(previous, current, next) <= 0f || ContainsOther(points, previous, current, next))
                    {
                        continue;
                    }

                    triangles.Add(new[] { previous, current, next });
                    points.RemoveAt(i);
                    clipped = true;
                    break;
                }

                if (!clipped)
                {
                    break;
                }
            }

            if (points.Count == 3 && Cross(points[0], points[1], points[2]) > 0f)
            {
                triangles.Add(points.ToArray());
            }

            return triangles;
        }

        private static float Cross(Vector2 a, Vector2 b, Vector2 c)
        {
            return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
        }

        private static bool ContainsOther(List<Vector2> points, Vector2 a, Vector2 b, Vector2 c)
        {
            foreach (Vector2 p in points)
            {
                if ((p.x == a.x && p.y == a.y) || (p.x == b.x && p.y == b.y) || (p.x == c.x && p.y == c.y))
                {
                    continue;
                }

                if (Cross(a, b, p) >= 0f && Cross(b, c, p) >= 0f && Cross(c, a, p) >= 0f)
                {
                    return true;
                }
            }

            return false;
        }

        private static Mesh BuildMesh(string name, List<Corner[]> triangles, bool weld)
        {
            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var uvs = new List<Vector2>();
            var indices = new List<int>();
            var known = new Dictionary<(Vector3, Vector3, Vector2), int>();
            foreach (Corner[] triangle in triangles)
            {
                foreach (Corner corner in triangle)
                {
                    Vector3 normal = corner.Normal.normalized;
                    var key = (corner.Position, normal, corner.Uv);
                    if (!weld || !known.TryGetValue(key, out int index))
                    {
                        index = vertices.Count;
                        vertices.Add(corner.Position);
                        normals.Add(normal);
                        uvs.Add(corner.Uv);
                        if (weld)
                        {
                            known[key] = index;
                        }
                    }

                    indices.Add(index);
                }
            }

            var mesh = new Mesh { name = name };
            mesh.SetVertices(vertices);
            mesh.SetNormals(normals);
            mesh.SetUVs(0, uvs);
            mesh.SetTriangles(indices, 0);
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
