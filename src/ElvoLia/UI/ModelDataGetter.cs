/*
 * Measures a model for display: the total vertex count of every mesh under its MeshFilters and
 * SkinnedMeshRenderers, and the world-space size of the union of all its renderers' bounds.
 */
using UnityEngine;

namespace ElvoLia.UI
{
    public class ModelDataGetter
    {
        public int GetVertexCount(GameObject model)
        {
            int totalVertices = 0;

            // The search includes the root itself; a mesh shared by several filters is counted
            // once for each filter.
            foreach (var meshFilter in model.GetComponentsInChildren<MeshFilter>())
            {
                var mesh = meshFilter.sharedMesh;
                if (mesh != null)
                    totalVertices += mesh.vertexCount;
            }

            foreach (var skinnedMesh in model.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                var mesh = skinnedMesh.sharedMesh;
                if (mesh != null)
                    totalVertices += mesh.vertexCount;
            }

            return totalVertices;
        }

        public Vector3 GetModelSize(GameObject model)
        {
            if (model == null) return Vector3.zero;

            // The bounds start at the root's position with zero size, so that point is always
            // enclosed; for example, a root at the origin with one renderer spanning
            // (2,0,0)–(4,1,1) gives a size of (4,1,1).
            Bounds combinedBounds = new Bounds(model.transform.position, Vector3.zero);
            var renderers = model.GetComponentsInChildren<Renderer>();
            // A model without renderers reports zero size instead of the zero-size seed bounds.
            if (renderers.Length == 0) return Vector3.zero;

            foreach (var renderer in renderers)
                combinedBounds.Encapsulate(renderer.bounds);

            return combinedBounds.size;
        }
    }
}
