// A stand-in for the Unity host: minimal types that the UI stand-in needs until their owners' types land on main.
namespace UnityEngine
{
    // Owner: render.
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
}

namespace UnityEditor
{
    // Editor drag-and-drop state, read by the plug-in's drop area (owner: editor).
    public enum DragAndDropVisualMode
    {
        None = 0,
        Copy = 1,
        Rejected = 32
    }

    public static class DragAndDrop
    {
        public static UnityEngine.Object[] objectReferences { get; set; } = new UnityEngine.Object[0];
        public static string[] paths { get; set; } = new string[0];
        public static DragAndDropVisualMode visualMode { get; set; }
        public static void AcceptDrag() { }
    }
}
