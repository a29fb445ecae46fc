using Localization;

namespace ElvoLia.Editor
{
    /// <summary>
    /// Names of the action-row and drag-and-drop elements and the ids of the action-row layouts.
    /// </summary>
    internal static class EditorGUIDs
    {
        internal static readonly string actionIconId = StringTable.ActionIconId();
        internal static readonly string actionNameLabelId = StringTable.ActionNameLabelId();
        internal static readonly string actionTargetIndicator = StringTable.ActionTargetIndicator();
        internal static readonly string actionUIGuid = StringTable.ActionUIGuid();
        internal static readonly string actionUI_Max_guid = StringTable.ActionUIMaxGuid();
        internal static readonly string clearAllRefId = StringTable.ClearAllRefId();
        internal static readonly string dragAndDropLabel = StringTable.DragAndDropLabel();
        internal static readonly string dragAndDropReferenceId = StringTable.DragAndDropReferenceId();
        internal static readonly string dragAndDropSceneId = StringTable.DragAndDropSceneId();
        internal static readonly string executeActionButton = StringTable.ExecuteActionButton();
        internal static readonly string executeBtnId = StringTable.ExecuteBtnId();
        internal static readonly string loadingActionId = StringTable.LoadingActionId();
        internal static readonly string refLabel = StringTable.RefLabel();
    }
}
