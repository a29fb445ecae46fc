// A stand-in for the Unity host: the editor's drag-and-drop state, which the plug-in's drop area reads (owner: editor).
namespace UnityEditor
{
    public enum DragAndDropVisualMode
    {
        None = 0,
        Copy = 1,
        Rejected = 32
    }

    public static class DragAndDrop
    {
        public static UnityEngine.Object[] objectReferences { get; set; } = new UnityEngine.Object[0];
        public static DragAndDropVisualMode visualMode { get; set; }
        public static void AcceptDrag() { }
    }
}
