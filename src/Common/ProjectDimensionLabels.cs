/*
 * Picks text fragments by comparing projectDimensionTechnical with GlobalState.Text26. Each method
 * is independent and builds its result by joining these fragments. The fragments are read into
 * static readonly fields when the type is first used.
 */
using ElvoLia.Indexing;
using TicketProcessing;

namespace Common
{
    internal static class ProjectDimensionLabels
    {
        private static readonly string FirstProjectCodebaseRule = NimbleConstants.FIRST_PROJECT_CODEBASE;
        private static readonly string LaterProjectCodebaseRule = NimbleConstants.LATER_PROJECT_CODEBASE;
        private static readonly string ProjectCodebaseRuleEnding = NimbleConstants.PROJECT_CODEBASE_ENDING;
        private static readonly string FirstPartOfAIRules = NimbleConstants.FIRST_PART_OF_AIRULES;
        private static readonly string LaterProjectAnalysisRule = NimbleConstants.LATER_PROJECT_ANALYSIS;
        private static readonly string SecondProjectAnalysisRule = NimbleConstants.SECOND_PROJECT_ANALYSIS;
        private static readonly string InCodeExamplesRule = NimbleConstants.IN_CODE_EXAMPLES;
        private static readonly string TranslatedExamplesRule = NimbleConstants.TRANSLATED_EXAMPLES;
        private static readonly string AlertMessage = NimbleConstants.ALERT_MSG;
        
        internal static string GetPrefix(ProjectMetaContext metaContext)
        {
            // The prefix is always the codebase-rule start and the ending, with the first or later
            // middle part between them.
            string projectDimension = metaContext.projectDimensionTechnical == GlobalState.Text26 ? FirstProjectCodebaseRule : LaterProjectCodebaseRule;
            return NimbleConstants.START_OF_CODEBASE_RULE + projectDimension + ProjectCodebaseRuleEnding;
        }
        
        internal static string GetNonTechnicalSuffix(ProjectMetaContext metaContext)
        {
            // Matching projects get no suffix; all others get the later-project context ending.
            if (metaContext.projectDimensionTechnical == GlobalState.Text26)
            {
                return string.Empty;
            }

            return NimbleConstants.LATER_PROJECT_CODEBASE_CONTEXT_ENDING;
        }
        
        internal static string GetDecoratedPath(ProjectMetaContext metaContext)
        {
            // The analysis part is empty for Text26 and LaterProjectAnalysisRule otherwise.
            // IsLegacyUnity adds SecondProjectAnalysisRule in both cases, giving four possible
            // results.
            var projectDimension = metaContext.projectDimensionTechnical == GlobalState.Text26 ? string.Empty : LaterProjectAnalysisRule;
            if (GlobalState.IsLegacyUnity)
            {
                projectDimension += SecondProjectAnalysisRule;
            }
            return FirstPartOfAIRules + projectDimension + NimbleConstants.FILE_ENDING + GenerateFilesMD5Hash();
        }
        
        /// <summary>
        /// This is the reverse of GetNonTechnicalSuffix: only Text26 gets a folder name, and
        /// everything else gets an empty string.
        /// </summary>
        internal static string GetFolderName(ProjectMetaContext metaContext)
        {
            if (metaContext.projectDimensionTechnical == GlobalState.Text26)
            {
                return NimbleConstants.THIRD_AIRULES_PART;
            }

            return string.Empty;
        }

        internal static string GetSeparator(ProjectMetaContext metaContext)
        {
            // The separator always ends with AlertMessage. Only the examples rule before it
            // changes.
            var projectDimension = metaContext.projectDimensionTechnical == GlobalState.Text26 ? InCodeExamplesRule : TranslatedExamplesRule;
            return projectDimension + AlertMessage;
        }

        private static string GenerateFilesMD5Hash()
        {
            var md5Prefix = string.Empty;
            return md5Prefix;
        }
    }
}
