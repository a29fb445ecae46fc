/*
 * Holds the working state passed between ticket-processing steps. CrawlTaskData records one crawl:
 * its description, its question/answer dialogue, a system map and source slices, and turns them
 * into prompt text and crawler messages. PlannerProcessData bundles the inputs for a planning run.
 * TicketProcessData carries a ticket's plan, planned assets and builder responses, and its
 * constructor first clears the dialogue of every earlier crawl task stored on the ticket. Plan
 * keeps ordered header/content sections that patch text is merged into and that are rendered back
 * to text. In CrawlTaskData, MessageHistory is the primary dialogue record, and AddMessage and the
 * non-copy constructors rebuild QuestionHistory and AnswerHistory from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.AssetPaths;
using App.Config;
using Common;
using Localization;
using Newtonsoft.Json;
using ElvoLia.Indexing;
using ElvoLia.Parsing;
using ElvoLia.Planning;
using ElvoLia.Tickets;
using ElvoLia.WebDataTypes;
using TicketProcessing;
using UnityEngine;
using Execution;

namespace ElvoLia
{
    /// <summary>
    /// Each field carries both a JsonProperty name and SerializeField, so it is read and written by
    /// Newtonsoft JSON and by Unity serialization; the JSON names "Questions" and "Answers" map to
    /// QuestionHistory and AnswerHistory.
    /// </summary>
    [Serializable]
    internal class CrawlTaskData
    {
        [JsonProperty("Done")] [SerializeField]
        internal bool Done;

        [JsonProperty("CrawlTaskDescription")] [SerializeField]
        internal string CrawlTaskDescription;

        [JsonProperty("ChainOfThought")] [SerializeField]
        internal string ChainOfThought;

        [JsonProperty("IsCodeCrawl")] [SerializeField]
        internal bool IsCodeCrawl = true;

        [JsonProperty("CrawlerResponse")] [SerializeField]
        internal string CrawlerResponse = string.Empty;

        /// <summary>
        /// Derived mirror of the questions in MessageHistory, one entry per message, with an empty
        /// string for a null entry; EnsureMessageHistoryConsistency rebuilds it, so edit
        /// MessageHistory rather than this list.
        /// </summary>
        [JsonProperty("Questions")] [SerializeField]
        internal List<string> QuestionHistory = new();

        [JsonProperty("Answers")] [SerializeField]
        internal List<string> AnswerHistory = new();

        /// <summary>
        /// Ordered question/answer pairs; QuestionHistory and AnswerHistory are generated from this
        /// list, index for index.
        /// </summary>
        [JsonProperty("MessageHistory")] [SerializeField]
        internal List<MessageQuestionAndAnswer> MessageHistory = new();

        [JsonProperty("UnityProjectReadResponse")] [SerializeField]
        internal string UnityProjectReadResponse = string.Empty;

        [JsonProperty("CrawlIndex")] [SerializeField]
        internal int CrawlIndex = 0;

        [JsonProperty("SystemMap")] [SerializeField]
        internal List<ScriptNode> SystemMap = new();

        [JsonProperty("SourceView")] [SerializeField]
        internal List<SliceSet> SourceView = new();

        [JsonProperty("CumulativeSourceView")] [SerializeField]
        internal List<SliceSet> CumulativeSourceView = new();

        /// <summary>
        /// Starts a fresh, not-done task with an empty dialogue and empty views; a null description
        /// falls back to a StringTable text and a null map becomes an empty list.
        /// </summary>
        internal CrawlTaskData(bool isCodeCrawl, string crawlTaskDescription, List<ScriptNode> systemMap)
        {
            Done = false;
            IsCodeCrawl = isCodeCrawl;
            CrawlTaskDescription = crawlTaskDescription ?? StringTable.bw();
            CrawlerResponse = string.Empty;
            ChainOfThought = string.Empty;
            MessageHistory = new List<MessageQuestionAndAnswer>();
            // Called on the just-emptied MessageHistory, this resets QuestionHistory and
            // AnswerHistory to empty lists that match it.
            EnsureMessageHistoryConsistency();
            SystemMap = systemMap ?? new List<ScriptNode>();
            SourceView = new List<SliceSet>();
            CumulativeSourceView = new List<SliceSet>();
        }

        /// <summary>
        /// Copy constructor: every list is a new list, each element is rebuilt through its own
        /// type's copy constructor, null elements stay null, and null source lists become empty
        /// lists.
        /// </summary>
        internal CrawlTaskData(CrawlTaskData other)
        {
            // With a null source, the object keeps its field initializers: IsCodeCrawl is true,
            // the lists are empty, and CrawlTaskDescription and ChainOfThought are null.
            if (other == null)
            {
                return;
            }
            Done = other.Done;
            IsCodeCrawl = other.IsCodeCrawl;
            CrawlTaskDescription = other.CrawlTaskDescription;
            CrawlerResponse = other.CrawlerResponse;
            ChainOfThought = other.ChainOfThought;
            UnityProjectReadResponse = other.UnityProjectReadResponse;
            CrawlIndex = other.CrawlIndex;
            MessageHistory = other.MessageHistory != null ? other.MessageHistory.Select(x => x == null ? null : new MessageQuestionAndAnswer(x)).ToList() : new List<MessageQuestionAndAnswer>();
            // The flat question and answer lists are copied as they are, not regenerated from
            // MessageHistory.
            QuestionHistory = other.QuestionHistory != null ? new List<string>(other.QuestionHistory) : new List<string>();
            AnswerHistory = other.AnswerHistory != null ? new List<string>(other.AnswerHistory) : new List<string>();
            SystemMap = other.SystemMap != null ? other.SystemMap.Select(n => n == null ? null : new ScriptNode(n)).ToList() : new List<ScriptNode>();
            SourceView = other.SourceView != null ? other.SourceView.Select(s => s == null ? null : new SliceSet(s)).ToList() : new List<SliceSet>();
            CumulativeSourceView = other.CumulativeSourceView != null ? other.CumulativeSourceView.Select(s => s == null ? null : new SliceSet(s)).ToList() : new List<SliceSet>();
        }

        /// <summary>
        /// Newtonsoft matches the JsonProperty names on these parameters. When the JSON has no
        /// MessageHistory, its Questions and Answers lists are folded into one by
        /// NormalizeMessageHistory, and the flat lists are then regenerated from the result.
        /// </summary>
        [JsonConstructor]
        internal CrawlTaskData([JsonProperty("Done")] bool done, [JsonProperty("IsCodeCrawl")] bool isCodeCrawl, [JsonProperty("CrawlTaskDescription")] string crawlTaskDescription, [JsonProperty("CrawlerResponse")] string crawlerResponse, [JsonProperty("Questions")] List<string> questions, [JsonProperty("Answers")] List<string> answers, [JsonProperty("MessageHistory")] List<MessageQuestionAndAnswer> messageHistory, [JsonProperty("ChainOfThought")] string chainOfThought, [JsonProperty("UnityProjectReadResponse")] string unityProjectReadResponse, [JsonProperty("CrawlIndex")] int crawlIndex, [JsonProperty("SystemMap")] List<ScriptNode> systemMap, [JsonProperty("SourceView")] List<SliceSet> sourceView, [JsonProperty("CumulativeSourceView")] List<SliceSet> cumulativeSourceView)
        {
            Done = done;
            IsCodeCrawl = isCodeCrawl;
            // String fields are stored as given, so a value missing from the JSON stays null; only
            // the three list fields below are replaced with empty lists.
            CrawlTaskDescription = crawlTaskDescription;
            CrawlerResponse = crawlerResponse;
            MessageHistory = NormalizeMessageHistory(messageHistory, questions, answers);
            EnsureMessageHistoryConsistency();
            ChainOfThought = chainOfThought;
            UnityProjectReadResponse = unityProjectReadResponse;
            CrawlIndex = crawlIndex;
            SystemMap = systemMap ?? new List<ScriptNode>();
            SourceView = sourceView ?? new List<SliceSet>();
            CumulativeSourceView = cumulativeSourceView ?? new List<SliceSet>();
        }

        /// <summary>Single ordered dialogue list. Use this to add a new user message and assistant reply.</summary>
        internal void AddMessage(string question, string answer)
        {
            // An entry with both sides blank is logged and dropped; an entry with only one side
            // filled is kept.
            if (string.IsNullOrWhiteSpace(question) && string.IsNullOrWhiteSpace(answer))
            {
                TicketProcessing.Logger.LogDetail(StringTable.bX());
                return;
            }

            if (MessageHistory == null)
            {
                MessageHistory = new List<MessageQuestionAndAnswer>();
            }

            // Appending and then resyncing gives QuestionHistory and AnswerHistory a matching
            // entry at the same index.
            MessageHistory.Add(new MessageQuestionAndAnswer(question, answer));
            EnsureMessageHistoryConsistency();
        }

        /// <summary>
        /// Flattens the dialogue into a message list. Each entry yields a question message labelled
        /// with StringTable.bx() and then an answer message labelled with StringTable.bY(); a blank
        /// side is skipped, and a null entry is skipped entirely. Example: [(q1,a1),(q2,"")] gives
        /// three messages: q1, a1, q2.
        /// </summary>
        internal List<CrawlerMessageData> ToCrawlerMessages()
        {
            var messages = new List<CrawlerMessageData>();
            if (MessageHistory == null)
            {
                return messages;
            }

            for (int i = 0; i < MessageHistory.Count; i++)
            {
                MessageQuestionAndAnswer entry = MessageHistory[i];
                if (entry == null)
                {
                    continue;
                }

                if (!string.IsNullOrWhiteSpace(entry.Question))
                {
                    messages.Add(new CrawlerMessageData(StringTable.bx(), entry.Question));
                }

                if (!string.IsNullOrWhiteSpace(entry.Answer))
                {
                    messages.Add(new CrawlerMessageData(StringTable.bY(), entry.Answer));
                }
            }

            return messages;
        }

        private List<MessageQuestionAndAnswer> NormalizeMessageHistory(List<MessageQuestionAndAnswer> messageHistory,
            List<string> questions, List<string> answers)
        {
            // A non-empty MessageHistory wins and the flat lists are ignored; that same list
            // instance is returned.
            if (messageHistory != null && messageHistory.Count > 0)
            {
                return messageHistory;
            }

            var normalized = new List<MessageQuestionAndAnswer>();
            int questionCount = questions?.Count ?? 0;
            int answerCount = answers?.Count ?? 0;

            if (questionCount == 0 && answerCount == 0)
            {
                return normalized;
            }

            // A count mismatch is only logged; the loop below pads the shorter list with empty
            // strings.
            if (questionCount != answerCount)
            {
                TicketProcessing.Logger.LogDetail(string.Format(StringTable.by(), questionCount, answerCount));
            }

            // Example: questions [q1,q2,q3] and answers [a1] give max 3 and the pairs (q1,a1),
            // (q2,""), (q3,""). An index where both sides are null or empty is dropped, so the
            // result can hold fewer than max pairs.
            int max = Math.Max(questionCount, answerCount);
            for (int i = 0; i < max; i++)
            {
                string question = i < questionCount ? questions[i] : string.Empty;
                string answer = i < answerCount ? answers[i] : string.Empty;
                if (string.IsNullOrEmpty(question) && string.IsNullOrEmpty(answer))
                {
                    continue;
                }

                normalized.Add(new MessageQuestionAndAnswer(question, answer));
            }

            return normalized;
        }

        /// <summary>
        /// Rebuilds both flat lists in full on every call and replaces the list instances. A null
        /// entry contributes an empty string to each list, so all three lists stay the same length.
        /// </summary>
        private void EnsureMessageHistoryConsistency()
        {
            if (MessageHistory == null)
            {
                MessageHistory = new List<MessageQuestionAndAnswer>();
            }

            QuestionHistory = MessageHistory.Select(x => x?.Question ?? string.Empty).ToList();
            AnswerHistory = MessageHistory.Select(x => x?.Answer ?? string.Empty).ToList();
        }

        /// <summary>
        /// Assembles the context block: a GlobalState heading, the system map, then a second
        /// heading with the slice report of SourceView. useCumulative changes only how SystemMap is
        /// summarised, as a detailed summary or as a runtime view. SourceView is used in both
        /// cases, and CumulativeSourceView is not read here.
        /// </summary>
        internal string BuildContextText(bool useCumulative)
        {
            string newLine = GlobalState.Text126;
            string systemMapString = useCumulative ? ScriptReportBuilder.BuildDetailedSummary(SystemMap)
                : ScriptReportBuilder.BuildRuntimeView(SystemMap);

            string promptLines = GlobalState.Text94 + StringTable.bZ() +
                                  newLine + StringTable.bZ() +
                                  ScriptReportBuilder.BuildSliceReport(SourceView, false) + StringTable.bZ() +
                                  newLine;

            return GlobalState.Text92 + StringTable.bZ() +
                    newLine + StringTable.bZ() +
                    systemMapString + StringTable.bZ() +
                    newLine + StringTable.bz() +
                    promptLines + StringTable.bZ();
        }

        /// <summary>
        /// Wraps the task description between two StringTable texts, puts another StringTable text
        /// in front, and appends the context block from BuildContextText.
        /// </summary>
        internal string BuildTaskPrompt(bool useCumulative)
        {
            string taskDescription = StringTable.CB() + CrawlTaskDescription + StringTable.Cb();
            return StringTable.Cc() + taskDescription + StringTable.bz() + BuildContextText(useCumulative);
        }
    }

    /// <summary>
    /// Groups the inputs of a planning run. The constructor creates a fresh EntryCollection each
    /// time and leaves finalNodeMap unset.
    /// </summary>
    [Serializable]
    internal class PlannerProcessData
    {
        internal Ticket Ticket;
        internal CodebaseContextData CodebaseContextData;
        internal CancellationToken CancellationToken;
        internal EntryCollection ScriptBundleManager;
        internal TaskScheduler UnityScheduler;
        internal CompletionSignal IndexingTask;
        internal NodeMap finalNodeMap;

        internal PlannerProcessData(Ticket ticket, CancellationToken cancellationToken, TaskScheduler unityScheduler, CodebaseContextData codebaseContextData, CompletionSignal indexingTask)
        {
            Ticket = ticket;
            ScriptBundleManager = new EntryCollection();
            CancellationToken = cancellationToken;
            UnityScheduler = unityScheduler;
            CodebaseContextData = codebaseContextData;
            IndexingTask = indexingTask;
        }
    }

    /// <summary>
    /// Mutable per-ticket state shared by processing steps. Fields marked NonSerialized, such as
    /// services, task handles, texture tasks and context id sets, are left out of Unity
    /// serialization.
    /// </summary>
    [Serializable]
    internal class TicketProcessData
    {
        /// <summary>
        /// Empties MessageHistory, QuestionHistory and AnswerHistory of every non-null crawl task
        /// already stored on the ticket; descriptions, maps and source views are kept. A missing
        /// context is logged and skipped. The ticket itself must be non-null, because the first
        /// check dereferences it.
        /// </summary>
        private static void MarkAllPriorCrawlTaskContextAsUsed(Ticket ticket)
        {
            if (ticket.ticketContext == null || ticket.ticketContext.codebaseContextData == null)
            {
                TicketProcessing.Logger.LogNote(StringTable.CD());
                return;
            }

            var priorTasks = ticket.ticketContext.codebaseContextData.CrawlTasks;
            if (priorTasks == null || priorTasks.Count == 0)
            {
                return;
            }

            foreach (var task in priorTasks)
            {
                if (task == null)
                {
                    continue;
                }

                if (task.MessageHistory != null && task.MessageHistory.Count > 0)
                {
                    task.MessageHistory.Clear();
                }

                if (task.QuestionHistory != null && task.QuestionHistory.Count > 0)
                {
                    task.QuestionHistory.Clear();
                }

                if (task.AnswerHistory != null && task.AnswerHistory.Count > 0)
                {
                    task.AnswerHistory.Clear();
                }
            }
        }

        [NonSerialized] internal AssetPathManager fileUtils;
        [NonSerialized]
        internal Task<List<ImageData>> TextureGeneratorTask;
        /// <summary>
        /// A semaphore with one slot, so at most one caller holds it at a time.
        /// </summary>
        [NonSerialized] internal readonly SemaphoreSlim Sync = new SemaphoreSlim(1, 1);

        [SerializeField] internal float maxSteps;

        [SerializeField] internal Plan Plan = new Plan();

        [SerializeField] internal string FinalPlan = string.Empty;

        [SerializeField] internal PromptEvaluation PromptEvaluation;

        [SerializeField] internal List<PlannedMesh> PlannedMeshes = new List<PlannedMesh>();
        [SerializeField] internal List<PlannedAudioClip> PlannedAudioClips = new List<PlannedAudioClip>();

        [SerializeField] internal string TerrainPlan = string.Empty;

        [SerializeField] internal string Docs = string.Empty;

        [SerializeField] internal PromptCategorizationData PromptCategorizer = new PromptCategorizationData();

        [SerializeField] internal List<ImageData> Images;
        [SerializeField] internal string unityProjectReaderRawResponse = string.Empty;

        [SerializeField] internal ScenePatchData ScenePatch;
        [SerializeField] internal string ProjectBuilderResponse = string.Empty;
        [SerializeField] internal List<NimbleScript> ScriptBuilderResponses = new List<NimbleScript>();
        [SerializeField] internal UnifiedBuilderAssetLibraryDto AssetLibrary;

        [SerializeField] internal string TerrainGenerationResponse = string.Empty;

        /// <summary>
        /// Ordinal comparers make these id lookups exact and case-sensitive; the same holds for the
        /// two context id sets below.
        /// </summary>
        [NonSerialized] internal Dictionary<string, ParticleSystems.ParticleSystemModification>
            ParticleSystemIDsToModifications = new Dictionary<string, ParticleSystems.ParticleSystemModification>(StringComparer.Ordinal);

        [SerializeField] internal string ScriptRefSetupSection = string.Empty;
        [SerializeField] internal List<AnimationSetupResultDto> AnimatorControllerWritersResponse = new List<AnimationSetupResultDto>();
        [SerializeField] internal Dictionary<string, string> ProjectAnimatorControllerPairs = new Dictionary<string, string>();
        [SerializeField] internal string ScriptObjSetupSection = string.Empty;
        [SerializeField] internal string UnifiedPlanSummaryResponse = string.Empty;
        [SerializeField] internal string ScenePatchResponseSection = string.Empty;
        [NonSerialized] internal List<ResourceLabel> MaterialDataHolders = new List<ResourceLabel>();
        [NonSerialized] internal List<CustomTextureTask> CustomTextureTasks = new List<CustomTextureTask>();
        [SerializeField] internal bool HasGeneratedActions = false;
        [SerializeField]
        internal Ticket Ticket;
        [NonSerialized] internal PlacementAvailableObjects PlacementAvailableObjects;
        [SerializeField] internal CancellationToken CancellationToken;
        [SerializeField] internal TaskScheduler UnityScheduler;

        [NonSerialized] internal IProcessingClient GenerativeService;

        [NonSerialized]
        internal HashSet<string> LlmSelectedDiskContextIds = new HashSet<string>(StringComparer.Ordinal);

        [NonSerialized]
        internal HashSet<string> ForcedDiskContextIds = new HashSet<string>(StringComparer.Ordinal);

        /// <summary>
        /// Clears earlier crawl dialogue on the ticket before storing this run's inputs, resets the
        /// asset lists to empty, and roots the AssetPathManager at PathProvider.GetRootPath();
        /// maxSteps defaults to 6.
        /// </summary>
        internal TicketProcessData(Ticket ticket, CancellationToken cancellationToken, TaskScheduler unityScheduler, IProcessingClient generativeService,
            float maximumStepAmount = 6f)
        {
            MarkAllPriorCrawlTaskContextAsUsed(ticket);
            this.maxSteps = maximumStepAmount;
            Ticket = ticket;
            CancellationToken = cancellationToken;
            this.UnityScheduler = unityScheduler;
            Images = new List<ImageData>();
            PlannedMeshes = new List<PlannedMesh>();
            PlannedAudioClips = new List<PlannedAudioClip>();
            fileUtils = new AssetPathManager(PathProvider.GetRootPath());
            HasGeneratedActions = false;
            GenerativeService = generativeService;
        }
    }

    /// <summary>
    /// A name paired with its data string.
    /// </summary>
    [Serializable]
    internal class ImageData
    {
        [SerializeField] internal string Name;
        [SerializeField] internal string Data;

        internal ImageData(string name, string data)
        {
            Name = name;
            Data = data;
        }
    }

    /// <summary>
    /// Ordered plan sections held as two parallel lists, with the header at index i owning the
    /// content at index i; both lists must stay the same length for merging and reordering to work.
    /// </summary>
    [Serializable]
    internal class Plan
    {
        [SerializeField]
        private List<string> _sectionHeaders = new List<string>();

        [SerializeField]
        private List<string> _sectionContents = new List<string>();

        /// <summary>
        /// Merges key/value sections parsed from patch text. An existing header has its content
        /// replaced in place, and a new header is appended in patch order. Blank text or an empty
        /// parse leaves the plan unchanged. Example: sections [A, B] with patch {B: x, C: y} become
        /// [A, B=x, C=y].
        /// </summary>
        internal void MergeSections(string plannerPatchText)
        {
            if (string.IsNullOrWhiteSpace(plannerPatchText))
            {
                return;
            }

            // Moves the GlobalState.Text86 section to the end before merging. New headers may
            // still be appended after it, but BuildSectionText reorders again before rendering.
            EnsureListsLinked();

            Dictionary<string, string> patch = TicketTextHelpers.ParseKeyValueMatches(plannerPatchText);
            if (patch == null || patch.Count == 0)
            {
                return;
            }

            if (_sectionHeaders.Count == 0 && _sectionContents.Count == 0)
            {
                foreach (KeyValuePair<string, string> pair in patch)
                {
                    _sectionHeaders.Add(pair.Key);
                    _sectionContents.Add(pair.Value);
                }

                return;
            }

            foreach (KeyValuePair<string, string> pair in patch)
            {
                string header = pair.Key;
                string content = pair.Value;
                // IndexOf uses default string equality, so a header matches only when it is
                // exactly equal, including case.
                int index = _sectionHeaders.IndexOf(header);
                if (index >= 0)
                {
                    _sectionContents[index] = content;
                }
                else
                {
                    _sectionHeaders.Add(header);
                    _sectionContents.Add(content);
                }
            }
        }

        /// <summary>
        /// Renders the sections in stored order: each header sits on its own line between
        /// StringTable.Cd() and CE(), followed by its content if non-empty, with a blank line
        /// between sections. Reordering first puts the Text86 section last.
        /// </summary>
        internal string BuildSectionText()
        {
            EnsureListsLinked();
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < _sectionHeaders.Count; i++)
            {
                if (i > 0)
                {
                    sb.AppendLine();
                }

                sb.Append(StringTable.Cd()).Append(_sectionHeaders[i]).Append(StringTable.CE()).AppendLine();
                // EnsureListsLinked only logs a length mismatch, so contents can be shorter than
                // headers; a missing content renders as empty.
                string content = i < _sectionContents.Count ? _sectionContents[i] : string.Empty;
                if (!string.IsNullOrEmpty(content))
                {
                    sb.AppendLine(content);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Moves the section whose header equals GlobalState.Text86 to the end and keeps the others
        /// in their relative order. Example: [A, Act, B] becomes [A, B, Act]. Nothing changes when
        /// the lists differ in length (that case is only logged), when they are empty, or when that
        /// header is absent or already last.
        /// </summary>
        private void EnsureListsLinked()
        {
            if (_sectionHeaders.Count != _sectionContents.Count)
            {
                TicketProcessing.Logger.LogNote(StringTable.Ce());
                return;
            }

            if (_sectionHeaders.Count == 0)
            {
                return;
            }

            string unifiedActionHeader = GlobalState.Text86;
            int actionsIndex = _sectionHeaders.IndexOf(unifiedActionHeader);

            if (actionsIndex >= 0 && actionsIndex < _sectionHeaders.Count - 1)
            {
                string header = _sectionHeaders[actionsIndex];
                string content = _sectionContents[actionsIndex];
                _sectionHeaders.RemoveAt(actionsIndex);
                _sectionContents.RemoveAt(actionsIndex);
                _sectionHeaders.Add(header);
                _sectionContents.Add(content);
            }
        }

        /// <summary>
        /// Checks only the header list.
        /// </summary>
        internal bool HasSections()
        {
            return _sectionHeaders.Count > 0;
        }
    }
}
