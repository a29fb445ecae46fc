using Localization;

namespace ElvoLia.UI
{
    /// <summary>
    /// Element names of the asset library panel.
    /// </summary>
    internal static class UINames
    {
        internal static readonly string UIActiveObjectPath = StringTable.UIActiveObjectPath();
        internal static readonly string UIButtonCollection = StringTable.UIButtonCollection();
        internal static readonly string UIButtonSizeSlider = StringTable.UIButtonSizeSlider();
        internal static readonly string UIFilterDropDown = StringTable.UIFilterDropDown();
        internal static readonly string UIRefreshButton = StringTable.UIRefreshButton();
        internal static readonly string UISearchBar = StringTable.UISearchBar();
    }
}
