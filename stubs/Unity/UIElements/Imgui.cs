// A stand-in for the Unity host: the immediate-mode input event that scene-view handlers read.
namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseMove = 2,
        MouseDrag = 3,
        KeyDown = 4,
        KeyUp = 5,
        Repaint = 7,
        Layout = 8,
        Used = 12
    }

    public class Event
    {
        /// <summary>The event being handled; the host sets it before calling the handlers.</summary>
        public static Event current { get; set; }

        public EventType type { get; set; }
        public int button { get; set; }
        public bool alt { get; set; }
        public Vector2 mousePosition { get; set; }

        public void Use() => type = EventType.Used;
    }

    public static class GUIUtility
    {
        public static int hotControl { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        KeypadEnter = 271
    }
}
