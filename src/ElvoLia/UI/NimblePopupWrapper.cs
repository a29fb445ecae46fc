using UnityEngine;
using UnityEngine.UIElements;

namespace ElvoLia.UI
{
    /// <summary>
    /// Shows one panel at a time in the window's popup area, under a title with a close button.
    /// Closing hides the area and detaches the panel, so panels that save on detach do so then.
    /// </summary>
    internal class NimblePopupWrapper
    {
        private readonly VisualElement _root;
        private readonly Label _title;
        private readonly VisualElement _contentSlot;
        private VisualElement _content;

        internal NimblePopupWrapper(VisualElement root)
        {
            _root = root;

            var header = new VisualElement();
            header.style.flexDirection = FlexDirection.Row;
            _title = new Label();
            _title.style.flexGrow = 1f;
            var closeButton = new Button(Close) { name = "Popup-Close-Button", text = "X" };
            header.Add(_title);
            header.Add(closeButton);

            _contentSlot = new VisualElement();
            _contentSlot.style.flexGrow = 1f;

            _root.Add(header);
            _root.Add(_contentSlot);
            _root.style.display = DisplayStyle.None;
        }

        /// <summary>
        /// Replaces any panel already shown. The offset, when given, moves the panel from the top
        /// left of the area.
        /// </summary>
        internal void Display(VisualElement content, string contentName, string title, Vector2? offset = null)
        {
            Close();

            _content = content;
            _content.name = contentName;
            _title.text = title;
            if (offset.HasValue)
            {
                _content.style.marginLeft = offset.Value.x;
                _content.style.marginTop = offset.Value.y;
            }

            _contentSlot.Add(_content);
            _root.style.display = DisplayStyle.Flex;
        }

        internal void Close()
        {
            if (_content != null)
            {
                _content.RemoveFromHierarchy();
                _content = null;
            }

            _title.text = string.Empty;
            _root.style.display = DisplayStyle.None;
        }
    }
}
