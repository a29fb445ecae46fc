using Localization;

namespace ElvoLia.UI
{
    /// <summary>
    /// Texts and class names of the action result panel.
    /// </summary>
    internal static class NFStatics
    {
        internal static readonly string Action = "Action";
        internal static readonly string ActionContainerExecute = StringTable.ActionContainerExecute();
        internal static readonly string Actions = "Actions";
        internal static readonly string AllActionsUndone = StringTable.AllActionsUndone();
        internal static readonly string EmptyString = string.Empty;
        internal static readonly string HideActionsMessage = StringTable.HideActionsMessage();
        internal static readonly string OptionToChitChat = StringTable.OptionToChitChat();
        internal static readonly string ViewActionsMessage = StringTable.ViewActionsMessage();
    }
}
