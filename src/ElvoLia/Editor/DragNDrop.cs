using System;
using UnityEditor;
using UnityEngine.UIElements;
using Object = UnityEngine.Object;

namespace ElvoLia.Editor
{
    /// <summary>
    /// Accepts editor drags onto an area: each dropped object of type T is passed on as it is,
    /// each dropped script as its asset path. Other objects are refused.
    /// </summary>
    internal class DragNDrop<T> where T : Object
    {
        private readonly VisualElement _dropArea;
        private readonly VisualElement _root;

        internal event Action<object> ItemReceived;

        internal DragNDrop(VisualElement dropArea, VisualElement root)
        {
            _dropArea = dropArea;
            _root = root;

            _dropArea.RegisterCallback<DragUpdatedEvent>(OnDragUpdated);
            _dropArea.RegisterCallback<DragPerformEvent>(OnDragPerform);
            // A drag that ends anywhere in the window clears the hover state of the area.
            _root.RegisterCallback<DragExitedEvent>(OnDragExited);
            _dropArea.RegisterCallback<DragLeaveEvent>(OnDragLeave);
        }

        private static bool IsAccepted(Object obj)
        {
            return obj is T || obj is MonoScript;
        }

        private void OnDragUpdated(DragUpdatedEvent evt)
        {
            bool accepted = Array.Exists(DragAndDrop.objectReferences ?? Array.Empty<Object>(), IsAccepted);
            DragAndDrop.visualMode = accepted ? DragAndDropVisualMode.Copy : DragAndDropVisualMode.Rejected;
            _dropArea.EnableInClassList("scene-stripes-hover", accepted);
        }

        private void OnDragPerform(DragPerformEvent evt)
        {
            DragAndDrop.AcceptDrag();
            _dropArea.RemoveFromClassList("scene-stripes-hover");

            foreach (Object obj in DragAndDrop.objectReferences ?? Array.Empty<Object>())
            {
                if (obj is T item)
                {
                    ItemReceived?.Invoke(item);
                }
                else if (obj is MonoScript script)
                {
                    ItemReceived?.Invoke(AssetDatabase.GetAssetPath(script));
                }
            }
        }

        private void OnDragLeave(DragLeaveEvent evt)
        {
            _dropArea.RemoveFromClassList("scene-stripes-hover");
        }

        private void OnDragExited(DragExitedEvent evt)
        {
            _dropArea.RemoveFromClassList("scene-stripes-hover");
        }
    }
}
