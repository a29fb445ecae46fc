// A plain stand-in for the Unity host: editor windows (created once, with their UI root) and the scene view.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }
}

namespace UnityEditor
{
    public class EditorWindow : ScriptableObject
    {
        private static readonly List<EditorWindow> Open = new List<EditorWindow>();

        public GUIContent titleContent { get; set; }

        public UnityEngine.UIElements.VisualElement rootVisualElement { get; } = new UnityEngine.UIElements.VisualElement();

        /// <summary>The open window of type T, or a new one (OnEnable, then CreateGUI).</summary>
        public static T GetWindow<T>() where T : EditorWindow
        {
            foreach (EditorWindow window in Open)
            {
                if (window is T found && found != null)
                    return found;
            }
            T created = CreateInstance<T>();
            created.titleContent = new GUIContent(typeof(T).Name);
            Open.Add(created);
            created.Call("OnEnable");
            created.Call("CreateGUI");
            return created;
        }

        public void Close()
        {
            if (!Open.Remove(this))
                return;
            Call("OnDisable");
            Call("OnDestroy");
            DestroyImmediate(this);
        }

        private void Call(string message)
        {
            for (Type type = GetType(); type != null && type != typeof(EditorWindow); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    // As in the editor, an exception thrown by a window message is logged and the
                    // window stays open.
                    try
                    {
                        method.Invoke(this, null);
                    }
                    catch (TargetInvocationException exception)
                    {
                        Debug.LogException(exception.InnerException);
                    }
                    return;
                }
            }
        }
    }

    public class SceneView : EditorWindow
    {
        public static SceneView lastActiveSceneView { get; private set; }

        public static event Action<SceneView> duringSceneGui;

        public SceneView()
        {
            lastActiveSceneView = this;
        }

        /// <summary>Frames the selection; the stand-in draws nothing, so nothing changes.</summary>
        public bool FrameSelected()
        {
            return Selection.activeObject != null;
        }

        /// <summary>Unity repaints every scene view, calling duringSceneGui; the stand-in repaints in that sense only.</summary>
        public static void RepaintAll()
        {
            if (lastActiveSceneView != null)
                duringSceneGui?.Invoke(lastActiveSceneView);
        }
    }
}
