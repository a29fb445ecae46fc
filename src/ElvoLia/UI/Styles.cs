using Localization;

namespace ElvoLia.UI
{
    /// <summary>
    /// Style classes of the asset library buttons.
    /// </summary>
    internal static class Styles
    {
        internal static readonly string AssetLibraryItemButtonHover = StringTable.AssetLibraryItemButtonHover();
        internal static readonly string AssetLibraryItemButtonSelected = StringTable.AssetLibraryItemButtonSelected();
    }
}
