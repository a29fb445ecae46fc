// A plain stand-in for the Unity host: dialogs and progress bars answered by the host, selection, clipboard.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class EditorUtility
    {
        /// <summary>Host's handle: what every dialog answers (the first button when true).</summary>
        public static bool DialogAnswer { get; set; } = true;

        /// <summary>Host's view of the progress bar: its title, text and progress while one is shown, else null.</summary>
        public static (string title, string info, float progress)? Progress { get; private set; }

        /// <summary>Unity marks the object to be saved; the stand-in saves every asset on SaveAssets.</summary>
        public static void SetDirty(Object target)
        {
        }

        public static bool DisplayDialog(string title, string message, string ok, string cancel = "")
        {
            Console.WriteLine("[Dialog] " + title + ": " + message + " -> " + (DialogAnswer ? ok : cancel));
            return DialogAnswer;
        }

        public static void DisplayProgressBar(string title, string info, float progress)
        {
            if (Progress == null || Progress.Value.title != title || Progress.Value.info != info)
                Console.WriteLine("[Progress] " + title + ": " + info + " " + (int)(progress * 100) + "%");
            Progress = (title, info, progress);
        }

        public static void ClearProgressBar()
        {
            Progress = null;
        }

        public static Object InstanceIDToObject(int instanceID) => Object.FindLive(instanceID);
    }

    public static class EditorGUIUtility
    {
        public static string systemCopyBuffer { get; set; } = string.Empty;
    }

    public static class Selection
    {
        private static Object _active;

        public static Object activeObject
        {
            get => _active == null ? null : _active;
            set => _active = value;
        }

        public static GameObject activeGameObject
        {
            get => Object.GameObjectOf(activeObject);
            set => _active = value;
        }
    }
}

namespace UnityEditorInternal
{
    public static class InternalEditorUtility
    {
        /// <summary>The project's tags: Unity's built-in ones.</summary>
        public static string[] tags => new[] { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };
    }
}

namespace UnityEditor
{
    public enum DragAndDropVisualMode
    {
        None = 0,
        Copy = 1,
        Rejected = 32
    }

    /// <summary>The drag in progress: what the host drags in, and how the drop target answers.</summary>
    public static class DragAndDrop
    {
        public static UnityEngine.Object[] objectReferences { get; set; } = new UnityEngine.Object[0];

        public static DragAndDropVisualMode visualMode { get; set; }

        /// <summary>Host's view: whether the drop target took the drag.</summary>
        public static bool accepted { get; private set; }

        public static void AcceptDrag()
        {
            accepted = true;
        }
    }
}
