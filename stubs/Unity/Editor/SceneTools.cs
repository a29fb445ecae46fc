// A plain stand-in for the Unity host: asset previews, the scene view's GUI rays, global object ids and the editor's default mode.
using UnityEngine;

namespace UnityEditor
{
    public static class AssetPreview
    {
        /// <summary>The stand-in renders nothing: a preview is a blank 128x128 texture.</summary>
        public static Texture2D GetAssetPreview(Object asset)
        {
            return asset == null ? null : new Texture2D(128, 128);
        }
    }

    public static class HandleUtility
    {
        /// <summary>
        /// The ray through a GUI point of the scene view, whose camera is the scene's main camera;
        /// GUI points count from the top left, screen points from the bottom left.
        /// </summary>
        public static Ray GUIPointToWorldRay(Vector2 position)
        {
            Camera camera = Camera.main;
            return camera.ScreenPointToRay(new Vector3(position.x, camera.pixelHeight - position.y, 0f));
        }
    }

    /// <summary>This host hands out no global object ids (its search items carry instance ids), so none parses.</summary>
    public struct GlobalObjectId
    {
        public static bool TryParse(string value, out GlobalObjectId id)
        {
            id = default(GlobalObjectId);
            return false;
        }

        public static Object GlobalObjectIdentifierToObjectSlow(GlobalObjectId id)
        {
            return null;
        }
    }

    public enum EditorBehaviorMode
    {
        Mode3D,
        Mode2D
    }

    public static class EditorSettings
    {
        public static EditorBehaviorMode defaultBehaviorMode { get; set; } = EditorBehaviorMode.Mode3D;
    }
}
