#pragma warning disable 0219

namespace Localization {
    internal partial class StringTable {
        /// <summary>
        /// The accessors behind the missing constant holders of the UI and code-context files (EditorGUIDs,
        /// Paths3DModel, PathUtils, NFStatics, UINames, UIPaths, Styles, ModuleStatics, NimbleConstants) and the
        /// page that PageNavigator opens from the window's Discord button, numbered on from index 5033 (5032
        /// is StringTable.Keyword.cs's) in ordinal order of their names; then the tooltip of an action's run button
        /// when it affects no ticket (ElvoLiaConfirmationPopup.noTicketsTooltip) at 5133, after the terrain
        /// accessors. Their encoded text is not in this checkout, so every start is the end of the last
        /// block (87111) and every count is 0.
        /// </summary>
        public static string AIDisplayContainer() {
            return CachedStrings[5033] ?? DecodeString(5033, 87111, 0);
        }

        public static string ActionContainerExecute() {
            return CachedStrings[5034] ?? DecodeString(5034, 87111, 0);
        }

        public static string ActionContainerName() {
            return CachedStrings[5035] ?? DecodeString(5035, 87111, 0);
        }

        public static string ActionIconId() {
            return CachedStrings[5036] ?? DecodeString(5036, 87111, 0);
        }

        public static string ActionNameLabelId() {
            return CachedStrings[5037] ?? DecodeString(5037, 87111, 0);
        }

        public static string ActionOneOffsName() {
            return CachedStrings[5038] ?? DecodeString(5038, 87111, 0);
        }

        public static string ActionPanelName() {
            return CachedStrings[5039] ?? DecodeString(5039, 87111, 0);
        }

        public static string ActionTargetIndicator() {
            return CachedStrings[5040] ?? DecodeString(5040, 87111, 0);
        }

        public static string ActionTitleBarName() {
            return CachedStrings[5041] ?? DecodeString(5041, 87111, 0);
        }

        public static string ActionUIGuid() {
            return CachedStrings[5042] ?? DecodeString(5042, 87111, 0);
        }

        public static string ActionUIMaxGuid() {
            return CachedStrings[5043] ?? DecodeString(5043, 87111, 0);
        }

        public static string AiScriptContextDependencyList() {
            return CachedStrings[5044] ?? DecodeString(5044, 87111, 0);
        }

        public static string AiScriptContextFileFormat() {
            return CachedStrings[5045] ?? DecodeString(5045, 87111, 0);
        }

        public static string AlertMsg() {
            return CachedStrings[5046] ?? DecodeString(5046, 87111, 0);
        }

        public static string AllActionsUndone() {
            return CachedStrings[5047] ?? DecodeString(5047, 87111, 0);
        }

        public static string AssetLibraryItemButtonHover() {
            return CachedStrings[5048] ?? DecodeString(5048, 87111, 0);
        }

        public static string AssetLibraryItemButtonSelected() {
            return CachedStrings[5049] ?? DecodeString(5049, 87111, 0);
        }

        public static string ChunkNameFormat() {
            return CachedStrings[5050] ?? DecodeString(5050, 87111, 0);
        }

        public static string ClearAllRefId() {
            return CachedStrings[5051] ?? DecodeString(5051, 87111, 0);
        }

        public static string CreatingContextsInBackground() {
            return CachedStrings[5052] ?? DecodeString(5052, 87111, 0);
        }

        public static string DiscordPageUrl() {
            return CachedStrings[5053] ?? DecodeString(5053, 87111, 0);
        }

        public static string DownloadModelName() {
            return CachedStrings[5054] ?? DecodeString(5054, 87111, 0);
        }

        public static string DragAndDropLabel() {
            return CachedStrings[5055] ?? DecodeString(5055, 87111, 0);
        }

        public static string DragAndDropReferenceId() {
            return CachedStrings[5056] ?? DecodeString(5056, 87111, 0);
        }

        public static string DragAndDropSceneId() {
            return CachedStrings[5057] ?? DecodeString(5057, 87111, 0);
        }

        public static string ExecuteActionButton() {
            return CachedStrings[5058] ?? DecodeString(5058, 87111, 0);
        }

        public static string ExecuteBtnId() {
            return CachedStrings[5059] ?? DecodeString(5059, 87111, 0);
        }

        public static string ExportBlockSuccessLog() {
            return CachedStrings[5060] ?? DecodeString(5060, 87111, 0);
        }

        public static string FileEnding() {
            return CachedStrings[5061] ?? DecodeString(5061, 87111, 0);
        }

        public static string FileTicketContextId() {
            return CachedStrings[5062] ?? DecodeString(5062, 87111, 0);
        }

        public static string FirstPartOfAirules() {
            return CachedStrings[5063] ?? DecodeString(5063, 87111, 0);
        }

        public static string FirstProjectCodebase() {
            return CachedStrings[5064] ?? DecodeString(5064, 87111, 0);
        }

        public static string FormattedInfoLayout() {
            return CachedStrings[5065] ?? DecodeString(5065, 87111, 0);
        }

        public static string FullyExtractedSourceCode() {
            return CachedStrings[5066] ?? DecodeString(5066, 87111, 0);
        }

        public static string HideActionsMessage() {
            return CachedStrings[5067] ?? DecodeString(5067, 87111, 0);
        }

        public static string InCodeExamples() {
            return CachedStrings[5068] ?? DecodeString(5068, 87111, 0);
        }

        public static string LaterProjectAnalysis() {
            return CachedStrings[5069] ?? DecodeString(5069, 87111, 0);
        }

        public static string LaterProjectCodebase() {
            return CachedStrings[5070] ?? DecodeString(5070, 87111, 0);
        }

        public static string LaterProjectCodebaseContextEnding() {
            return CachedStrings[5071] ?? DecodeString(5071, 87111, 0);
        }

        public static string LoadingActionId() {
            return CachedStrings[5072] ?? DecodeString(5072, 87111, 0);
        }

        public static string ModalContainerName() {
            return CachedStrings[5073] ?? DecodeString(5073, 87111, 0);
        }

        public static string ModalHoverName() {
            return CachedStrings[5074] ?? DecodeString(5074, 87111, 0);
        }

        public static string ModelViewName() {
            return CachedStrings[5075] ?? DecodeString(5075, 87111, 0);
        }

        public static string ModelViewSelectName() {
            return CachedStrings[5076] ?? DecodeString(5076, 87111, 0);
        }

        public static string ModelViewUnSelectName() {
            return CachedStrings[5077] ?? DecodeString(5077, 87111, 0);
        }

        public static string MoreLines() {
            return CachedStrings[5078] ?? DecodeString(5078, 87111, 0);
        }

        public static string NodeCountMismatchError() {
            return CachedStrings[5079] ?? DecodeString(5079, 87111, 0);
        }

        public static string ObjectPrefabTicketContextId() {
            return CachedStrings[5080] ?? DecodeString(5080, 87111, 0);
        }

        public static string ObjectTicketContextId() {
            return CachedStrings[5081] ?? DecodeString(5081, 87111, 0);
        }

        public static string OptionToChitChat() {
            return CachedStrings[5082] ?? DecodeString(5082, 87111, 0);
        }

        public static string P3DModelPreviewName() {
            return CachedStrings[5083] ?? DecodeString(5083, 87111, 0);
        }

        public static string P3DModelUIPath() {
            return CachedStrings[5084] ?? DecodeString(5084, 87111, 0);
        }

        public static string P3dPreviewUIPath() {
            return CachedStrings[5085] ?? DecodeString(5085, 87111, 0);
        }

        public static string ProjectCodebaseEnding() {
            return CachedStrings[5086] ?? DecodeString(5086, 87111, 0);
        }

        public static string RefLabel() {
            return CachedStrings[5087] ?? DecodeString(5087, 87111, 0);
        }

        public static string ReferenceLinesFormat() {
            return CachedStrings[5088] ?? DecodeString(5088, 87111, 0);
        }

        public static string RegionBlockEnd() {
            return CachedStrings[5089] ?? DecodeString(5089, 87111, 0);
        }

        public static string RegionBlockStart() {
            return CachedStrings[5090] ?? DecodeString(5090, 87111, 0);
        }

        public static string ResourceNimbleCreditsUxmlPath() {
            return CachedStrings[5091] ?? DecodeString(5091, 87111, 0);
        }

        public static string ScriptFilePrefix() {
            return CachedStrings[5092] ?? DecodeString(5092, 87111, 0);
        }

        public static string SecondProjectAnalysis() {
            return CachedStrings[5093] ?? DecodeString(5093, 87111, 0);
        }

        public static string SkipCanceledTicket() {
            return CachedStrings[5094] ?? DecodeString(5094, 87111, 0);
        }

        public static string SkipProcessingSuffix() {
            return CachedStrings[5095] ?? DecodeString(5095, 87111, 0);
        }

        public static string SourceCodeFilesFrom() {
            return CachedStrings[5096] ?? DecodeString(5096, 87111, 0);
        }

        public static string SourceCodeFilesFromEnding() {
            return CachedStrings[5097] ?? DecodeString(5097, 87111, 0);
        }

        public static string SourceCodeIndexingRegion() {
            return CachedStrings[5098] ?? DecodeString(5098, 87111, 0);
        }

        public static string SourceCodeLineNumberOutOfRange() {
            return CachedStrings[5099] ?? DecodeString(5099, 87111, 0);
        }

        public static string SourceCodeNoLines() {
            return CachedStrings[5100] ?? DecodeString(5100, 87111, 0);
        }

        public static string StartOfCodebaseRule() {
            return CachedStrings[5101] ?? DecodeString(5101, 87111, 0);
        }

        public static string ThinkingContainerName() {
            return CachedStrings[5102] ?? DecodeString(5102, 87111, 0);
        }

        public static string ThinkingLabelName() {
            return CachedStrings[5103] ?? DecodeString(5103, 87111, 0);
        }

        public static string ThirdAirulesPart() {
            return CachedStrings[5104] ?? DecodeString(5104, 87111, 0);
        }

        public static string TicketAlreadyInEvaluation() {
            return CachedStrings[5105] ?? DecodeString(5105, 87111, 0);
        }

        public static string TicketContextNull() {
            return CachedStrings[5106] ?? DecodeString(5106, 87111, 0);
        }

        public static string TicketIndexingTaskName() {
            return CachedStrings[5107] ?? DecodeString(5107, 87111, 0);
        }

        public static string TranslatedExamples() {
            return CachedStrings[5108] ?? DecodeString(5108, 87111, 0);
        }

        public static string UIActiveObjectPath() {
            return CachedStrings[5109] ?? DecodeString(5109, 87111, 0);
        }

        public static string UIButtonCollection() {
            return CachedStrings[5110] ?? DecodeString(5110, 87111, 0);
        }

        public static string UIButtonSizeSlider() {
            return CachedStrings[5111] ?? DecodeString(5111, 87111, 0);
        }

        public static string UIFilterDropDown() {
            return CachedStrings[5112] ?? DecodeString(5112, 87111, 0);
        }

        public static string UIRefreshButton() {
            return CachedStrings[5113] ?? DecodeString(5113, 87111, 0);
        }

        public static string UISearchBar() {
            return CachedStrings[5114] ?? DecodeString(5114, 87111, 0);
        }

        public static string UXMLAssetLibraryContainer() {
            return CachedStrings[5115] ?? DecodeString(5115, 87111, 0);
        }

        public static string UndoElementName() {
            return CachedStrings[5116] ?? DecodeString(5116, 87111, 0);
        }

        public static string UsingCollectionFailedLog() {
            return CachedStrings[5117] ?? DecodeString(5117, 87111, 0);
        }

        public static string UsingEditorBeginCMethod() {
            return CachedStrings[5118] ?? DecodeString(5118, 87111, 0);
        }

        public static string UsingEditorEndCMethod() {
            return CachedStrings[5119] ?? DecodeString(5119, 87111, 0);
        }

        public static string UsingEditorGetCountMethod() {
            return CachedStrings[5120] ?? DecodeString(5120, 87111, 0);
        }

        public static string UsingEditorGetDeclarationMethod() {
            return CachedStrings[5121] ?? DecodeString(5121, 87111, 0);
        }

        public static string UsingEditorType() {
            return CachedStrings[5122] ?? DecodeString(5122, 87111, 0);
        }

        public static string UsingEditorUpdateUsingsMethod() {
            return CachedStrings[5123] ?? DecodeString(5123, 87111, 0);
        }

        public static string UsingTriggerFailedLog() {
            return CachedStrings[5124] ?? DecodeString(5124, 87111, 0);
        }

        public static string UsingTypeFlagsField() {
            return CachedStrings[5125] ?? DecodeString(5125, 87111, 0);
        }

        public static string UsingTypeNamespaceField() {
            return CachedStrings[5126] ?? DecodeString(5126, 87111, 0);
        }

        public static string UsingTypeStruct() {
            return CachedStrings[5127] ?? DecodeString(5127, 87111, 0);
        }

        public static string ViewActionsMessage() {
            return CachedStrings[5128] ?? DecodeString(5128, 87111, 0);
        }

        public static string ViewModelContainerName() {
            return CachedStrings[5129] ?? DecodeString(5129, 87111, 0);
        }

        public static string VisualElementName() {
            return CachedStrings[5130] ?? DecodeString(5130, 87111, 0);
        }

        public static string NoTicketsTooltip() {
            return CachedStrings[5133] ?? DecodeString(5133, 87111, 0);
        }
    }
}
