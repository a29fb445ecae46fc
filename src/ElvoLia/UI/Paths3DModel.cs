using Localization;

namespace ElvoLia.UI
{
    /// <summary>
    /// Element and class names of the 3D model preview and action result panels.
    /// </summary>
    internal static class Paths3DModel
    {
        internal static readonly string AIDisplayContainer = StringTable.AIDisplayContainer();
        internal static readonly string ActionContainerName = StringTable.ActionContainerName();
        internal static readonly string ActionOneOffsName = StringTable.ActionOneOffsName();
        internal static readonly string ActionPanelName = StringTable.ActionPanelName();
        internal static readonly string ActionTitleBarName = StringTable.ActionTitleBarName();
        internal static readonly string DownloadModelName = StringTable.DownloadModelName();
        internal static readonly string ModalContainerName = StringTable.ModalContainerName();
        internal static readonly string ModalHoverName = StringTable.ModalHoverName();
        internal static readonly string ModelViewName = StringTable.ModelViewName();
        internal static readonly string ModelViewSelectName = StringTable.ModelViewSelectName();
        internal static readonly string ModelViewUnSelectName = StringTable.ModelViewUnSelectName();
        internal static readonly string ThinkingContainerName = StringTable.ThinkingContainerName();
        internal static readonly string ThinkingLabelName = StringTable.ThinkingLabelName();
        internal static readonly string UndoElementName = StringTable.UndoElementName();
        internal static readonly string ViewModelContainerName = StringTable.ViewModelContainerName();
    }
}
