using Localization;

namespace ElvoLia.UI
{
    /// <summary>
    /// Layout path of the asset library panel.
    /// </summary>
    internal static class UIPaths
    {
        internal static readonly string UXMLAssetLibraryContainer = StringTable.UXMLAssetLibraryContainer();
    }
}
