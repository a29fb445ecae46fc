/*
 * A reference entry built from a UXML asset loaded from Resources. Setup fills its label and icon
 * and connects the select and confirm buttons to the given callbacks. ExpandToFill lets the icon
 * and the element grow to fill the space around them.
 */
using System;
using App.AssetPaths;
using Localization;
using UnityEngine.UIElements;

namespace ElvoLia.UI
{
    public class ReferenceElement : VisualElement
    {
        private Label ElementText => this.Q<Label>(StringTable.ReferenceLabelName());
        private VisualElement ElementImage => this.Q<VisualElement>(StringTable.ReferenceImageName());
        private Button ConfirmButton => this.Q<Button>(StringTable.ConfirmButtonName());
        private Button ReferenceButton => this.Q<Button>(StringTable.ReferenceButtonName());

        internal ReferenceElement()
        {
            VisualTreeAsset visualTree = global::UnityEngine.Resources.Load<VisualTreeAsset>(StringTable.ReferenceElementName());

            visualTree.CloneTree(this);
        }

        /// <summary>
        /// Handlers are added on each call, so calling Setup twice makes each button run its
        /// callback twice.
        /// </summary>
        internal void Setup(string refText, string imagePath, Action onConfirmReference, Action onSelectReference)
        {
            ElementText.text = refText;
            PageNavigator.SetIcon(ElementImage, imagePath);
            ReferenceButton.clicked += onSelectReference;
            ConfirmButton.clicked += onConfirmReference;
        }

        internal void ExpandToFill()
        {
            this.Q<VisualElement>(StringTable.ReferenceIconName()).style.flexGrow = 1f;
            this.Q<VisualElement>(StringTable.ReferenceElementName()).style.flexGrow = 1f;

        }
    }
}
