using App.AssetPaths;
using App.Config;
using Localization;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

namespace ElvoLia.UI
{
    /// <summary>
    /// Small view helpers shared by the panels: icons, visibility, selection and opening pages.
    /// </summary>
    internal static partial class PageNavigator
    {
        /// <summary>
        /// Shows the icon found at the given path under the plug-in's base folder as the element's
        /// background; a missing icon leaves no background.
        /// </summary>
        internal static void SetIcon(VisualElement element, string iconPath)
        {
            if (element == null)
                return;

            Texture2D icon = string.IsNullOrEmpty(iconPath) ? null : new AssetPathManager(PathProvider.GetRootPath()).LoadTexture(iconPath);
            element.style.backgroundImage = icon;
        }

        internal static DisplayStyle ToDisplayStyle(bool visible)
        {
            return visible ? DisplayStyle.Flex : DisplayStyle.None;
        }

        /// <summary>
        /// Selects the object in the editor, so the inspector and hierarchy show it.
        /// </summary>
        internal static void SetEditorProperty(GameObject gameObject)
        {
            if (gameObject == null)
                return;

            Selection.activeObject = gameObject;
        }

        /// <summary>
        /// Draws attention to an element that is already present by pulsing it once.
        /// </summary>
        internal static void ApplyInfoText(VisualElement element)
        {
            if (element == null)
                return;

            new PulseAnimation(element, 1.2f, 0.6f, 0.6f, 1f).TriggerTween();
        }

        internal static void OpenUrl(string url)
        {
            Application.OpenURL(url);
        }

        /// <summary>
        /// Opens the community page from the window's Discord button.
        /// </summary>
        internal static void OpenDiscordPage()
        {
            OpenUrl(StringTable.DiscordPageUrl());
        }
    }
}
