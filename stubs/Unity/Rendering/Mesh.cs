// Stand-in for the Unity host: meshes as plain vertex and index arrays.
// Component state sits in private fields named like their properties, so listing a component's
// fields by reflection shows no more than its properties (the host keeps this state natively).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private List<int[]> _subMeshes = new List<int[]> { new int[0] };

        // The filter that made this copy for itself through MeshFilter.mesh.
        internal MeshFilter _owner;

        public Mesh() { }

        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])_normals.Clone(); set => _normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])_uv.Clone(); set => _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        public int vertexCount => _vertices.Length;
        public Bounds bounds { get; set; }

        public int subMeshCount
        {
            get => _subMeshes.Count;
            set
            {
                while (_subMeshes.Count < value) _subMeshes.Add(new int[0]);
                if (value >= 0 && _subMeshes.Count > value) _subMeshes.RemoveRange(value, _subMeshes.Count - value);
            }
        }

        // All sub-meshes' indices one after another, as Unity gives them.
        public int[] triangles
        {
            get => _subMeshes.SelectMany(s => s).ToArray();
            set { _subMeshes = new List<int[]> { value == null ? new int[0] : (int[])value.Clone() }; }
        }

        public void SetTriangles(int[] triangles, int submesh) => _subMeshes[submesh] = (int[])triangles.Clone();
        public void SetTriangles(List<int> triangles, int submesh) => _subMeshes[submesh] = triangles.ToArray();
        public void SetVertices(List<Vector3> inVertices) => _vertices = inVertices.ToArray();
        public void SetNormals(List<Vector3> inNormals) => _normals = inNormals.ToArray();
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) _uv = uvs.ToArray(); }

        public void Clear()
        {
            _vertices = new Vector3[0];
            _normals = new Vector3[0];
            _uv = new Vector2[0];
            _subMeshes = new List<int[]> { new int[0] };
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(_vertices[0], Vector3.zero);
            for (int i = 1; i < _vertices.Length; i++) b.Encapsulate(_vertices[i]);
            bounds = b;
        }

        internal Mesh Copy()
        {
            var m = new Mesh { name = name + " Instance", _vertices = _vertices, _normals = _normals, _uv = _uv, bounds = bounds };
            m._subMeshes = _subMeshes.Select(s => (int[])s.Clone()).ToList();
            return m;
        }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh SharedMesh;

        public Mesh sharedMesh { get => SharedMesh; set => SharedMesh = value; }

        // Like Unity: reading mesh gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (SharedMesh != null && !ReferenceEquals(SharedMesh._owner, this)) { SharedMesh = SharedMesh.Copy(); SharedMesh._owner = this; }
                return SharedMesh;
            }
            set => sharedMesh = value;
        }
    }
}
