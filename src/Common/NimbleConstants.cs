using Localization;

namespace Common
{
    /// <summary>
    /// Texts, formats and reflection names of the code-context export and the ticket indexing.
    /// </summary>
    internal static class NimbleConstants
    {
        internal static readonly string AI_SCRIPT_CONTEXT_DEPENDENCY_LIST = StringTable.AiScriptContextDependencyList();
        internal static readonly string AI_SCRIPT_CONTEXT_FILE_FORMAT = StringTable.AiScriptContextFileFormat();
        internal static readonly string ALERT_MSG = StringTable.AlertMsg();
        internal static readonly string CHUNK_NAME_FORMAT = StringTable.ChunkNameFormat();
        internal static readonly string CREATING_CONTEXTS_IN_BACKGROUND = StringTable.CreatingContextsInBackground();
        internal static readonly string EXPORT_BLOCK_SUCCESS_LOG = StringTable.ExportBlockSuccessLog();
        internal static readonly string FILE_ENDING = StringTable.FileEnding();
        internal static readonly string FILE_TICKET_CONTEXT_ID = StringTable.FileTicketContextId();
        internal static readonly string FIRST_PART_OF_AIRULES = StringTable.FirstPartOfAirules();
        internal static readonly string FIRST_PROJECT_CODEBASE = StringTable.FirstProjectCodebase();
        internal static readonly string FORMATTED_INFO_LAYOUT = StringTable.FormattedInfoLayout();
        internal static readonly string FULLY_EXTRACTED_SOURCE_CODE = StringTable.FullyExtractedSourceCode();
        internal static readonly string IN_CODE_EXAMPLES = StringTable.InCodeExamples();
        internal static readonly string LATER_PROJECT_ANALYSIS = StringTable.LaterProjectAnalysis();
        internal static readonly string LATER_PROJECT_CODEBASE = StringTable.LaterProjectCodebase();
        internal static readonly string LATER_PROJECT_CODEBASE_CONTEXT_ENDING = StringTable.LaterProjectCodebaseContextEnding();
        internal static readonly string MORE_LINES = StringTable.MoreLines();
        internal static readonly string NODE_COUNT_MISMATCH_ERROR = StringTable.NodeCountMismatchError();
        internal static readonly string OBJECT_PREFAB_TICKET_CONTEXT_ID = StringTable.ObjectPrefabTicketContextId();
        internal static readonly string OBJECT_TICKET_CONTEXT_ID = StringTable.ObjectTicketContextId();
        internal static readonly string PROJECT_CODEBASE_ENDING = StringTable.ProjectCodebaseEnding();
        internal static readonly string REFERENCE_LINES_FORMAT = StringTable.ReferenceLinesFormat();
        internal static readonly string REGION_BLOCK_END = StringTable.RegionBlockEnd();
        internal static readonly string REGION_BLOCK_START = StringTable.RegionBlockStart();
        internal static readonly string SCRIPT_FILE_PREFIX = StringTable.ScriptFilePrefix();
        internal static readonly string SECOND_PROJECT_ANALYSIS = StringTable.SecondProjectAnalysis();
        internal static readonly string SKIP_CANCELED_TICKET = StringTable.SkipCanceledTicket();
        internal static readonly string SKIP_PROCESSING_SUFFIX = StringTable.SkipProcessingSuffix();
        internal static readonly string SOURCE_CODE_FILES_FROM = StringTable.SourceCodeFilesFrom();
        internal static readonly string SOURCE_CODE_FILES_FROM_ENDING = StringTable.SourceCodeFilesFromEnding();
        internal static readonly string SOURCE_CODE_INDEXING_REGION = StringTable.SourceCodeIndexingRegion();
        internal static readonly string SOURCE_CODE_LINE_NUMBER_OUT_OF_RANGE = StringTable.SourceCodeLineNumberOutOfRange();
        internal static readonly string SOURCE_CODE_NO_LINES = StringTable.SourceCodeNoLines();
        internal static readonly string START_OF_CODEBASE_RULE = StringTable.StartOfCodebaseRule();
        internal static readonly string THIRD_AIRULES_PART = StringTable.ThirdAirulesPart();
        internal static readonly string TICKET_ALREADY_IN_EVALUATION = StringTable.TicketAlreadyInEvaluation();
        internal static readonly string TICKET_CONTEXT_NULL = StringTable.TicketContextNull();
        internal static readonly string TICKET_INDEXING_TASK_NAME = StringTable.TicketIndexingTaskName();
        internal static readonly string TRANSLATED_EXAMPLES = StringTable.TranslatedExamples();
        internal static readonly string USING_COLLECTION_FAILED_LOG = StringTable.UsingCollectionFailedLog();
        internal static readonly string USING_EDITOR_BEGIN_C_METHOD = StringTable.UsingEditorBeginCMethod();
        internal static readonly string USING_EDITOR_END_C_METHOD = StringTable.UsingEditorEndCMethod();
        internal static readonly string USING_EDITOR_GET_COUNT_METHOD = StringTable.UsingEditorGetCountMethod();
        internal static readonly string USING_EDITOR_GET_DECLARATION_METHOD = StringTable.UsingEditorGetDeclarationMethod();
        internal static readonly string USING_EDITOR_TYPE = StringTable.UsingEditorType();
        internal static readonly string USING_EDITOR_UPDATE_USINGS_METHOD = StringTable.UsingEditorUpdateUsingsMethod();
        internal static readonly string USING_TRIGGER_FAILED_LOG = StringTable.UsingTriggerFailedLog();
        internal static readonly string USING_TYPE_FLAGS_FIELD = StringTable.UsingTypeFlagsField();
        internal static readonly string USING_TYPE_NAMESPACE_FIELD = StringTable.UsingTypeNamespaceField();
        internal static readonly string USING_TYPE_STRUCT = StringTable.UsingTypeStruct();
    }
}
