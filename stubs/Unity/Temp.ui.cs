// A stand-in for the Unity host: minimal core types that the UI stand-in needs until their owners' types land on main.
namespace UnityEngine
{
    public partial class Object
    {
        public string name { get; set; }
        public static implicit operator bool(Object o) => o is not null;
    }

    public class ScriptableObject : Object { }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new Quaternion { w = 1 };
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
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
