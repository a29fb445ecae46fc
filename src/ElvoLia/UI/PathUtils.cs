using Localization;

namespace ElvoLia.UI
{
    /// <summary>
    /// Layout paths and popup names of the 3D model previews.
    /// </summary>
    internal static class PathUtils
    {
        internal static readonly string P3DModelPreviewName = StringTable.P3DModelPreviewName();
        internal static readonly string P3DModelUIPath = StringTable.P3DModelUIPath();
        internal static readonly string P3dPreviewUIPath = StringTable.P3dPreviewUIPath();
        internal static readonly string VisualElementName = StringTable.VisualElementName();
    }
}
