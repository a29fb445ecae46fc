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

    /// <summary>
    /// The stand-in renders no previews.
    /// </summary>
    public static class AssetPreview
    {
        public static UnityEngine.Texture2D GetAssetPreview(UnityEngine.Object asset) => null;
    }

    /// <summary>
    /// The stand-in has no scene view camera: the ray starts at the GUI point and runs along z.
    /// </summary>
    public static class HandleUtility
    {
        public static UnityEngine.Ray GUIPointToWorldRay(UnityEngine.Vector2 position)
        {
            return new UnityEngine.Ray(new UnityEngine.Vector3(position.x, position.y, 0f), UnityEngine.Vector3.forward);
        }
    }
}

namespace UnityEditor.Compilation
{
    public enum AssembliesType
    {
        Editor = 0,
        Player = 1,
        PlayerWithoutTestAssemblies = 2
    }
}
