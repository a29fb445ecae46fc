// Stand-in for the Unity host: GameObject.CreatePrimitive builds real primitive meshes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public partial class GameObject
    {
        private static Material _defaultMaterial;

        // A game object with a MeshFilter holding the primitive's mesh, a MeshRenderer with the
        // default material and the matching collider.
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var gameObject = new GameObject(type.ToString());
            Mesh mesh = PrimitiveMeshes.Build(type);
            gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
            if (_defaultMaterial == null) _defaultMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
            gameObject.AddComponent<MeshRenderer>().sharedMaterial = _defaultMaterial;
            switch (type)
            {
                case PrimitiveType.Sphere:
                    gameObject.AddComponent<SphereCollider>();
                    break;
                case PrimitiveType.Capsule:
                case PrimitiveType.Cylinder:
                    gameObject.AddComponent<CapsuleCollider>();
                    break;
                case PrimitiveType.Cube:
                    gameObject.AddComponent<BoxCollider>();
                    break;
                default:
                    gameObject.AddComponent<MeshCollider>().sharedMesh = mesh;
                    break;
            }

            return gameObject;
        }
    }

    internal static class PrimitiveMeshes
    {
        internal static Mesh Build(PrimitiveType type)
        {
            switch (type)
            {
                case PrimitiveType.Cube: return Box("Cube", new Vector3(1f, 1f, 1f));
                case PrimitiveType.Sphere: return Box("Sphere", new Vector3(1f, 1f, 1f));
                case PrimitiveType.Capsule: return Box("Capsule", new Vector3(1f, 2f, 1f));
                case PrimitiveType.Cylinder: return Box("Cylinder", new Vector3(1f, 2f, 1f));
                case PrimitiveType.Plane: return Flat("Plane", 10f);
                default: return Quad();
            }
        }

        // 24 vertices (4 per face, so each face has its own normals), 12 triangles, centred.
        internal static Mesh Box(string name, Vector3 size)
        {
            var h = size * 0.5f;
            Vector3[] normals = { new Vector3(0, 0, 1), new Vector3(0, 0, -1), new Vector3(0, 1, 0), new Vector3(0, -1, 0), new Vector3(1, 0, 0), new Vector3(-1, 0, 0) };
            var vertices = new List<Vector3>();
            var faceNormals = new List<Vector3>();
            var uvs = new List<Vector2>();
            var triangles = new List<int>();
            foreach (var n in normals)
            {
                // Two axes across the face, chosen so that the winding is clockwise seen from outside.
                Vector3 u = Math.Abs(n.y) > 0.5f ? new Vector3(1, 0, 0) : Vector3.up;
                Vector3 v = Vector3.Cross(n, u);
                int start = vertices.Count;
                Vector3 c = Vector3.Scale(n, h);
                Vector3 du = Vector3.Scale(u, h), dv = Vector3.Scale(v, h);
                vertices.Add(c - du - dv); vertices.Add(c + du - dv); vertices.Add(c + du + dv); vertices.Add(c - du + dv);
                uvs.Add(new Vector2(0, 0)); uvs.Add(new Vector2(1, 0)); uvs.Add(new Vector2(1, 1)); uvs.Add(new Vector2(0, 1));
                for (int i = 0; i < 4; i++) faceNormals.Add(n);
                triangles.AddRange(new[] { start, start + 1, start + 2, start, start + 2, start + 3 });
            }

            return Finish(name, vertices, faceNormals, uvs, triangles);
        }

        // A square in the xz plane facing up.
        private static Mesh Flat(string name, float size)
        {
            float h = size / 2f;
            var vertices = new List<Vector3> { new Vector3(-h, 0, -h), new Vector3(h, 0, -h), new Vector3(h, 0, h), new Vector3(-h, 0, h) };
            return Finish(name, vertices, new List<Vector3> { Vector3.up, Vector3.up, Vector3.up, Vector3.up },
                new List<Vector2> { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) }, new List<int> { 0, 2, 1, 0, 3, 2 });
        }

        // A unit square in the xy plane facing negative z.
        private static Mesh Quad()
        {
            var vertices = new List<Vector3> { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(-0.5f, 0.5f, 0) };
            var back = new Vector3(0, 0, -1);
            return Finish("Quad", vertices, new List<Vector3> { back, back, back, back },
                new List<Vector2> { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) }, new List<int> { 0, 2, 1, 0, 3, 2 });
        }

        private static Mesh Finish(string name, List<Vector3> vertices, List<Vector3> normals, List<Vector2> uvs, List<int> triangles)
        {
            var mesh = new Mesh { name = name };
            mesh.SetVertices(vertices);
            mesh.SetNormals(normals);
            mesh.SetUVs(0, uvs);
            mesh.SetTriangles(triangles, 0);
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
