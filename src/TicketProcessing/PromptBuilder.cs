/*
 * Turns a ticket's processing data into the two payloads for the unified builder: BuildInput
 * gathers prompt, project metadata, chat history and evaluator output into a
 * UnifiedBuilderInputDto, and BuildContext gathers scene, prefab, file and codebase context into a
 * UnifiedBuilderContextDto. Most text fields pass through FormatOptionalNonEmptyTrimmed, so blank
 * values become "[]" rather than null. Prompt evaluation output, the MCP transcript and chat
 * history are instead left null when empty. SerializePrompt is the JSON entry point for the input
 * side. The methods read ticket data and GlobalState.Settings and keep no state of their own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using ElvoLia;
using ElvoLia.Interactors.Commands;
using Common;
using App.AssetPaths;

namespace TicketProcessing
{
    /// Maps the ticket + chat history to the two unified builder inputs.
    internal static class PromptBuilder
    {
        internal static UnifiedBuilderInputDto BuildInput(TicketProcessData data, ElvoLia.Tickets.ChatHistory chatHistory)
        {
            // The user prompt is only trimmed, so a missing prompt becomes an empty string, not
            // the "[]" placeholder used for the metadata fields below.
            var userPrompt = GetUnifiedInputUserPromptTrimmed(data);
            var userReferences = FormatOptionalNonEmptyTrimmed(data.Ticket.userReferences, "[]");
            var answerSoFar = FormatOptionalNonEmptyTrimmed(data.Ticket.GetAnswerText(), "[]");
            var projectDimension = FormatOptionalNonEmptyTrimmed(
                data.Ticket.ticketContext.projectMetaContext.projectDimension, "[]");
            var gamePerspective = FormatOptionalNonEmptyTrimmed(
                ResolveGamePerspectiveForUnifiedInput(data),
                "[]");
            var elvoLiaMode = FormatOptionalNonEmptyTrimmed(
                ResolveElvoLiaModeForUnifiedInput(data),
                "[]");
            var gameDescription = FormatOptionalNonEmptyTrimmed(
                data.Ticket.ticketContext.projectMetaContext.projectDescription, "[]");
            var unitySetting = FormatOptionalNonEmptyTrimmed(
                data.Ticket.ticketContext.projectMetaContext.projectSetup, "[]");
            // Only the first scene group feeds the essential hierarchy; an empty group list or a
            // null first entry gives null, which the next line turns into "[]".
            var groupsSceneReferences = data.Ticket.ticketContext.sceneContext.groups.Count > 0 ?
                data.Ticket.ticketContext.sceneContext.groups[0]?.ToReadableString(null) : null;
            var essentialSceneHierarchy = FormatOptionalNonEmptyTrimmed(groupsSceneReferences, "[]");
            var promptEvaluationRaw = data.PromptEvaluation == null
                ? null
                : data.PromptEvaluation.RawOutput;
            // Unlike the metadata fields, blank evaluation output stays null instead of becoming
            // "[]".
            var projectEvaluationRaw = string.IsNullOrWhiteSpace(promptEvaluationRaw)
                ? null
                : promptEvaluationRaw.Trim();
            // Full mode both sets the marker value and logs the request; with the setting off the
            // field stays null and nothing is logged.
            var forceExecutionMode = GlobalState.Settings.ForceFullMode ? WebDtoNames.ForceExecutionMode : null;
            if(GlobalState.Settings.ForceFullMode) Logger.LogDetail(WebDtoNames.RequestedToForceExecutionModeOnCore);
         
            return new UnifiedBuilderInputDto
            {
                ProjectMetadata = new UnifiedBuilderProjectMetadataDto
                {
                    ProjectDimension = projectDimension,
                    GamePerspective = gamePerspective,
                    UnitySettings = unitySetting,
                    GameDescription = gameDescription,
                    ElvoLiaMode = elvoLiaMode,
                },
                Request = new UnifiedBuilderRequestDto
                {
                    UserPrompt = userPrompt,
                    UserReferences = userReferences,
                    AnswerSoFar = answerSoFar,
                    ChatHistory = chatHistory == null || chatHistory.IsEmpty ? null : chatHistory,
                },
                EssentialSceneHierarchy = essentialSceneHierarchy,
                Generic = new UnifiedBuilderGenericDto
                {
                    ForceExecutionMode = forceExecutionMode,
                    PromptEvaluationRaw = projectEvaluationRaw,
                    McpTranscript = ResolveOptionalMcpTranscriptTrimmed(data),
                    ProjectTargetAnimatorControllerPairs = data.ProjectAnimatorControllerPairs,
                },
            };
        }

        /// <summary>
        /// Builds the two large text blocks first, caps the serialized hierarchy, then hands both
        /// to the private overload that converts the group lists.
        /// </summary>
        internal static UnifiedBuilderContextDto BuildContext(TicketProcessData data)
        {
            var sw = Stopwatch.StartNew();

            // An empty report, including the case of missing codebase context, becomes "[]" here.
            var codebaseCrawlerOutput = FormatOptionalNonEmptyTrimmed(
                GetSceneKnowledgeBaseFullUnifiedBuilder(data), "[][]");
            var refValPopulatedHierarchy = FormatOptionalNonEmptyTrimmed(
                data.Ticket.ticketContext.SerializeForPrompt(data.Ticket),
                "[]");
            // The value cannot be null here because the formatter returns "[]" for blanks. A
            // 200000-character hierarchy, for example, keeps only the leading whole lines whose
            // joined length stays within 150000.
            if (refValPopulatedHierarchy.Length > 150000)
            {

                refValPopulatedHierarchy = TruncateToLines(refValPopulatedHierarchy, 150000);
            }
            sw.Restart();

            return BuildContext(data, codebaseCrawlerOutput, refValPopulatedHierarchy);
        }

        /// <summary>
        /// Scene and prefab groups share one conversion path since both are ObjectContextGroup
        /// lists; file groups use their own. Each user-reference group is converted on its own and
        /// may come back null.
        /// </summary>
        private static UnifiedBuilderContextDto BuildContext(TicketProcessData data, string codebaseCrawlerOutput, string refValPopulatedHierarchy)
        {
            var sw = Stopwatch.StartNew();

            var sceneGroups = BuildSceneGroupDtos(data.Ticket.ticketContext.sceneContext.groups);
            var sceneUserRefs = ConvertSceneGroup(data.Ticket.ticketContext.sceneContext.userReferenceSceneContextGroup);
            sw.Restart();

            var prefabGroups = BuildSceneGroupDtos(data.Ticket.ticketContext.prefabsContext.groups);
            var prefabUserRefs = ConvertSceneGroup(data.Ticket.ticketContext.prefabsContext.userReferencePrefabContextGroup);
            sw.Restart();

            var fileGroups = BuildFileGroupDtos(data.Ticket.ticketContext.filesContext.groups);
            var fileUserRefs = ConvertFileGroup(data.Ticket.ticketContext.filesContext.userReferenceFileContextGroup);
            sw.Restart();

            var codebaseWholeScripts = BuildCodebaseWholeScripts(data);

            return new UnifiedBuilderContextDto
            {
                Scene = new UnifiedBuilderSceneContextDto { Groups = sceneGroups, UserReferences = sceneUserRefs },
                Prefabs = new UnifiedBuilderPrefabsContextDto { Groups = prefabGroups, UserReferences = prefabUserRefs },
                Files = new UnifiedBuilderFilesContextDto { Groups = fileGroups, UserReferences = fileUserRefs },
                Codebase = new UnifiedBuilderCodebaseContextDto
                {
                    CrawlerOutput = codebaseCrawlerOutput,
                    WholeScripts = codebaseWholeScripts,
                },
                RefValPopulatedHierarchy = refValPopulatedHierarchy,
            };
        }

        private static List<UnifiedBuilderObjectContextGroupDto> BuildSceneGroupDtos(
            List<ObjectContextGroup> groups)
        {
            var result = new List<UnifiedBuilderObjectContextGroupDto>();
            // Object groups pass through ContextGroupDeduplicator before conversion; file groups
            // in BuildFileGroupDtos do not.
            var sorted = ContextGroupDeduplicator.DeduplicateGroups(groups);
            for (var i = 0; i < sorted.Count; i++)
            {
                var dto = ConvertSceneGroup(sorted[i]);
                // Null or empty groups convert to null and are dropped, so the result can be
                // shorter than the input.
                if (dto != null)
                {
                    result.Add(dto);
                }
            }

            return result;
        }

        private static List<UnifiedBuilderFileContextGroupDto> BuildFileGroupDtos(
            List<FileContextGroup> groups)
        {
            var result = new List<UnifiedBuilderFileContextGroupDto>();
            // groups is indexed without a null check, so the caller must pass a list.
            for (var i = 0; i < groups.Count; i++)
            {
                var dto = ConvertFileGroup(groups[i]);
                if (dto != null)
                {
                    result.Add(dto);
                }
            }

            return result;
        }

        private static UnifiedBuilderObjectContextGroupDto ConvertSceneGroup(ObjectContextGroup group)
        {
            // A group with no object knowledge yields null rather than a DTO with empty data.
            if (group == null || group.ObjectKnowledges.Count == 0)
            {
                return null;
            }

            return new UnifiedBuilderObjectContextGroupDto
            {
                Id = group.Id,
                Name = group.Name,
                CollapseContext = group.CollapseContext,
                Data = ObjectContextGroupPrinter.BuildDataJSON(group),
            };
        }

        private static UnifiedBuilderFileContextGroupDto ConvertFileGroup(FileContextGroup group)
        {
            if (group == null || group.FileKnowledges.Count == 0)
            {
                return null;
            }

            return new UnifiedBuilderFileContextGroupDto
            {
                Id = group.Id,
                Name = group.Name,
                Data = FileContextGroupPrinter.BuildDataJSON(group, true),
            };
        }

        private static List<NimbleScript> BuildCodebaseWholeScripts(TicketProcessData data)
        {
            var list = new List<NimbleScript>();
            var ctxData = data.Ticket.ticketContext.codebaseContextData;
            var scriptsList = ScriptBuilder.BuildFromSourceView(ctxData);
            // A null script list yields an empty list, so WholeScripts is never null from this
            // path.
            if (scriptsList == null)
            {
                return list;
            }

            for (var i = 0; i < scriptsList.Count; i++)
            {
                var m = scriptsList[i];
                // Entries without NewScriptData carry no script to send and are skipped.
                if (m == null || m.NewScriptData == null)
                {
                    continue;
                }

                list.Add(new NimbleScript
                {
                    ScriptName = m.NewScriptData.ScriptName,
                    LocalPath = m.NewScriptData.LocalPath,
                    Contents = m.NewScriptData.Code,
                });
            }

            return list;
        }

        private static string ResolveOptionalMcpTranscriptTrimmed(TicketProcessData data)
        {
            var s = data.Ticket.EvaluatorMcpTranscript;
            // A blank transcript becomes null, not "[]", matching the evaluation output.
            if (!string.IsNullOrWhiteSpace(s))
            {
                return s.Trim();
            }

            return null;
        }

        internal static string SerializePrompt(
            TicketProcessData data, ElvoLia.Tickets.ChatHistory chatHistory)
        {
            var innerInput = BuildInput(data, chatHistory);
            // The input is wrapped under the inputData member of a PromptData before
            // Newtonsoft.Json serializes it.
            return JsonConvert.SerializeObject(new PromptData { inputData = innerInput });
        }

        private static string GetUnifiedInputUserPromptTrimmed(TicketProcessData data)
        {
            return (data.Ticket.userPrompt ?? string.Empty).Trim();
        }

        private static string ResolveGamePerspectiveForUnifiedInput(TicketProcessData data)
        {
            // With no ticket or meta context it logs a note and returns empty, which BuildInput's
            // formatter then turns into "[]".
            if (data.Ticket.ticketContext == null ||
                data.Ticket.ticketContext.projectMetaContext == null)
            {
                Logger.LogNote(
                    ElvoLiaMod.ElvoLiaBaseLog.MsgCantResolveGamePerspectiveProjectMetaCtxMissing);
                return string.Empty;
            }

            // A case-insensitive match of the technical dimension against GlobalState.Text26
            // overrides the sprite perspective with a fixed label; otherwise the label comes from
            // spritePerspective through TicketTextHelpers.GetModeLabel.
            if (string.Equals(
                    data.Ticket.ticketContext.projectMetaContext.projectDimensionTechnical,
                    GlobalState.Text26,
                    StringComparison.OrdinalIgnoreCase))
            {
                return ElvoLiaMod.ElvoLiaBaseLog.TopDownWith2DSprites;
            }

            return TicketTextHelpers.GetModeLabel(
                data.Ticket.ticketContext.projectMetaContext.spritePerspective);
        }

        private static string ResolveElvoLiaModeForUnifiedInput(TicketProcessData data)
        {
            // Every mode other than CHAT gets the innovation-enabled value; CHAT gets the
            // bootstrap-only one.
            if (data.Ticket.processingMode != ElvoLia.Tickets.TicketProcessingMode.CHAT)
            {
                return ElvoLiaMod.ElvoLiaBaseLog.EnableInnovationForAllowedContexts;
            }

            return ElvoLiaMod.ElvoLiaBaseLog.DisableInnovationWarmUpBootstrapOnly;
        }

        private static string GetSceneKnowledgeBaseFullUnifiedBuilder(TicketProcessData data)
        {
            var tc = data.Ticket.ticketContext;
            // Missing ticket or codebase context logs a note and returns empty; a null SourceView
            // returns empty without logging.
            if (tc == null || tc.codebaseContextData == null)
            {
                Logger.LogNote(
                    ElvoLiaMod.ElvoLiaBaseLog.MsgCantResolveGamePerspectiveTicketCtxMissing);
                return string.Empty;
            }

            var sliceSetsList = tc.codebaseContextData.SourceView;
            if (sliceSetsList == null)
            {
                return string.Empty;
            }

            var builderResult = ScriptReportBuilder.BuildNormalizedSliceReport(
                sliceSetsList, true);
            // A blank report is replaced by "[]" here, so BuildContext's own formatting sees
            // non-blank text.
            return FormatOptionalNonEmptyTrimmed(
                builderResult,
                "[][]");
        }

        private static string FormatOptionalNonEmptyTrimmed(string rawValue, string placeholderWhenBlank)
        {
            // Whitespace-only input counts as blank: null and "  " both return "[]", while " a "
            // returns "a".
            if (!string.IsNullOrWhiteSpace(rawValue))
            {
                return rawValue.Trim();
            }

            return "[]";
        }
        
        private static string TruncateToLines(string text, int maxChars) {
            // Null gives an empty string, and text at or under maxChars comes back unchanged and
            // untrimmed.
            if (string.IsNullOrEmpty(text) || text.Length <= maxChars) return text ?? string.Empty;

            // Line endings are normalized by replacing SessionLog.CrLf with SessionLog.Lf and bare
            // '\r' with '\n', and the text is then split on '\n'.
            string[] lines = text
                .Replace(SessionLog.CrLf, SessionLog.Lf)
                .Replace('\r', '\n')
                .Split('\n');
            var kept = new List<string>();
            int total = 0;
            foreach (string line in lines) {
                // Each line after the first costs one extra for its separator; with maxChars 10
                // and lines "abcd", "efgh", "ij" the totals go 4, 9, then 12 stops the loop,
                // keeping "abcd" and "efgh".
                int cost = line.Length + (kept.Count > 0 ? 1 : 0);
                // Stopping at the first line that does not fit keeps only a prefix of whole lines;
                // if the first line alone is too long the result is empty.
                if (total + cost > maxChars) break;
                kept.Add(line);
                total += cost;
            }

            // The kept lines are rejoined with SessionLog.Lf and trimmed, which can only shorten
            // them further.
            return string.Join(SessionLog.Lf, kept).Trim();
        }
    }
}
