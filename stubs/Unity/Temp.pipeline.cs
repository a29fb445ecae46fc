// Stand-in for the Unity host: temporary minimal editor types the pipeline files need until the editor helper's versions land.
using System;

namespace UnityEditor
{
    public enum EditorBehaviorMode
    {
        Mode3D = 0,
        Mode2D = 1
    }

    public static class EditorSettings
    {
        public static EditorBehaviorMode defaultBehaviorMode { get; set; } = EditorBehaviorMode.Mode3D;
    }

    /// <summary>
    /// No object has a persistent global id in the stand-in, so no text parses as one.
    /// </summary>
    public struct GlobalObjectId
    {
        public static bool TryParse(string value, out GlobalObjectId id)
        {
            id = default;
            return false;
        }

        public static UnityEngine.Object GlobalObjectIdentifierToObjectSlow(GlobalObjectId id) => null;
    }
}
