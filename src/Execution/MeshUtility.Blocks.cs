using UnityEngine;

namespace Execution
{
    /// <summary>
    /// The block meshes' clipping: one mesh cut by another, with no vertex limit.
    /// </summary>
    internal static partial class MeshUtility
    {
        /// <summary>
        /// Cuts from the target filter's mesh the part inside the box filter's mesh, both placed
        /// where their objects are.
        /// </summary>
        internal static bool TryClipFiltersSimplified(MeshFilter target, MeshFilter box, out Mesh result, out string error)
        {
            if (target == null || box == null)
            {
                result = null;
                error = "No mesh filter to clip.";
                return false;
            }

            Matrix4x4 boxToTarget = target.transform.worldToLocalMatrix * box.transform.localToWorldMatrix;
            return TryClipSimplified(target.sharedMesh, box.sharedMesh, boxToTarget, int.MaxValue, out result, out error);
        }

        /// <summary>
        /// Cuts from the target mesh the part inside the box mesh, both in the same space.
        /// </summary>
        internal static bool TryClipSimplified(Mesh target, Mesh box, out Mesh result, out string error)
        {
            return TryClipSimplified(target, box, Matrix4x4.identity, int.MaxValue, out result, out error);
        }
    }
}
