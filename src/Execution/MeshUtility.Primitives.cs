using System;
using UnityEngine;

namespace Execution
{
    /// <summary>
    /// Mesh helpers. This part holds the two that build a Unity primitive's mesh from its name,
    /// for a particle shape whose mesh id names a primitive such as "Cube" or "Sphere".
    /// </summary>
    internal static partial class MeshUtility
    {
        /// <summary>
        /// True when the text, ignoring case and surrounding blanks, is the name of a primitive.
        /// </summary>
        internal static bool TryParsePrimitive(string name, out PrimitiveType primitiveType)
        {
            primitiveType = default;
            return !string.IsNullOrWhiteSpace(name)
                && Enum.TryParse(name.Trim(), true, out primitiveType)
                && Enum.IsDefined(typeof(PrimitiveType), primitiveType);
        }

        /// <summary>
        /// The shared mesh of the named primitive, taken from a temporary primitive object that is
        /// destroyed again; null when the name is no primitive.
        /// </summary>
        internal static Mesh CreateNamedPrimitiveMesh(string name)
        {
            if (!TryParsePrimitive(name, out PrimitiveType primitiveType))
            {
                return null;
            }

            GameObject temporary = GameObject.CreatePrimitive(primitiveType);
            Mesh mesh = temporary.GetComponent<MeshFilter>().sharedMesh;
            UnityEngine.Object.DestroyImmediate(temporary);
            return mesh;
        }
    }
}
