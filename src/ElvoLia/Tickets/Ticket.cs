/*
 * Holds one user request as it moves through processing: the prompt and its referenced scene,
 * prefab and file groups, the generated responses, actions and input requests, undo data, and a
 * status. A ticket is built in one of three ways: fresh from a prompt, as a copy of another
 * ticket, or from JSON. The JSON path swaps missing members for empty objects and folds extra
 * response keys into ChatResponses. Assigning Status or Progress calls back into a static
 * dictionary of listeners keyed by ticket ID and raises TicketEvents. Once status reaches DONE or
 * ERROR, it also completes the task that WaitUntilDone hands out. Each JsonProperty name must
 * match the JSON constructor parameter with the same key, or loaded data will not reach the field.
 */
using Newtonsoft.Json;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElvoLia.Interactors.Commands;
using ElvoLia.Indexing;
using ElvoLia.Assets;
using TicketProcessing;
using Common;
using Execution;
using App.Factories;
using Localization;

namespace ElvoLia.Tickets
{

    /// <summary>
    /// Unity persists only the internal fields marked [SerializeField], and Newtonsoft reads them
    /// back through the [JsonConstructor] below. The completion source, the lookup cache and
    /// IndexingProcessTask have no serialized form, so they start fresh after every load.
    /// </summary>
    [System.Serializable]
    class Ticket
    {
        /// <summary>
        /// The first constructor fills this with eight random characters, and copies keep the same
        /// value. It is also the key under which progress listeners are stored, so tickets with
        /// equal IDs share those callbacks.
        /// </summary>
        [UnityEngine.SerializeField]
        [JsonProperty("ID")]
        internal string ID;

        [UnityEngine.SerializeField]
        [JsonProperty("SessionID")]
        internal string SessionID;

        [UnityEngine.SerializeField]
        [JsonProperty("Name")]
        internal string Name;


        /// <summary>
        /// Set from DateTime.Now.Ticks, which is local time. ToString turns it back into a DateTime
        /// for display.
        /// </summary>
        [UnityEngine.SerializeField]
        [JsonProperty("DateCreatedTicks")]
        internal long DateCreatedTicks;

        [UnityEngine.SerializeField]
        [JsonProperty("Favourite")]
        internal bool Favourite;


        [UnityEngine.SerializeField]
        [JsonProperty("PingOnDisplay")]
        internal bool PingOnDisplay;

        /// <summary>
        /// Assigning through Progress notifies listeners. The constructors write this field
        /// directly, so loading or copying a ticket fires no progress callback.
        /// </summary>
        [SerializeField]
        [JsonProperty("ProcessingProgressValue")]
        float _processingProgressValue;

        [UnityEngine.SerializeField]
        [JsonProperty("TicketDisplayData")]
        internal TicketDisplayData TicketDisplayData;


        [UnityEngine.SerializeField]
        [JsonProperty("processingMode")]
        internal TicketProcessingMode processingMode;

        [UnityEngine.SerializeField]
        [JsonProperty("ticketSourceData")]
        internal TicketMessageSourceData ticketSourceData;

        [UnityEngine.SerializeField]
        [JsonProperty("ChatHistory")]
        internal ChatHistory ChatHistory;

        [UnityEngine.SerializeField]
        [JsonProperty("EvaluatorMcpTranscript")]
        internal string EvaluatorMcpTranscript;

        [UnityEngine.SerializeField]
        [JsonProperty("ProjectPlannerResponse")]
        internal string ProjectPlannerResponse;

        #region STATUS
        /// <summary>
        /// The Status setter reads this when status becomes ERROR and puts it into the exception
        /// given to WaitUntilDone callers. Set it before assigning ERROR, or waiters get the old
        /// text.
        /// </summary>
        [UnityEngine.SerializeField]
        [JsonProperty("errorSystemMessage")]
        internal string errorSystemMessage;

        /// <summary>
        /// Written directly by the constructors, so a ticket loaded as DONE does not rerun
        /// GetTicketDataCommand or raise status events. Other code should assign Status to get
        /// those effects.
        /// </summary>
        [UnityEngine.SerializeField]
        [JsonProperty("StatusValue")]
        TicketStatus _statusValue;

        /// <summary>
        /// Created on first use by DoneCompletionSource and never persisted, so waiters exist only
        /// in memory for the current instance.
        /// </summary>
        [NonSerialized, JsonIgnore]
        TaskCompletionSource<bool> _doneCompletionSource;
        #endregion STATUS


        [UnityEngine.SerializeField]
        [JsonProperty("userPrompt")]
        internal string userPrompt;

        [UnityEngine.SerializeField]
        [JsonProperty("ChatResponses")]
        internal NimbleChatResponses ChatResponses;

        [UnityEngine.SerializeField]
        [JsonProperty("userReferenceSceneContextGroup")]
        internal ObjectContextGroup userReferenceSceneContextGroup;

        [UnityEngine.SerializeField]
        [JsonProperty("userReferencePrefabContextGroup")]
        internal ObjectContextGroup userReferencePrefabContextGroup;

        [UnityEngine.SerializeField]
        [JsonProperty("userReferenceFileContextGroup")]
        internal FileContextGroup userReferenceFileContextGroup;

        [UnityEngine.SerializeField]
        [JsonProperty("userReferences")]
        internal string userReferences;

        /// <summary>
        /// The JSON key "likeDislike" differs from the field name. The JSON constructor parameter
        /// uses the same key, so both must change together.
        /// </summary>
        [UnityEngine.SerializeField]
        [JsonProperty("likeDislike")]
        internal TicketLikeDislike likeDislikeState;

        /// <summary>
        /// Stored under "likeDislikeUpdateCount", which again must match the constructor
        /// parameter's key.
        /// </summary>
        [UnityEngine.SerializeField]
        [JsonProperty("likeDislikeUpdateCount")]
        internal int likeDislikeBackendUpdateCount;

        [UnityEngine.SerializeField]
        [JsonProperty("Actions")]
        internal List<NimbleAction> Actions;

        /// <summary>
        /// SetActions resets this to false whenever it installs a new action list.
        /// </summary>
        [UnityEngine.SerializeField]
        [JsonProperty("ActionsWiped")]
        internal bool ActionsWiped;

        [UnityEngine.SerializeField]
        [JsonProperty("HasExecuted")]
        internal bool HasExecuted;

        /// <summary>
        /// MarkDone sets this to true just before switching status to DONE. Apart from
        /// initialization, none of the code here sets it back to false.
        /// </summary>
        [UnityEngine.SerializeField]
        [JsonProperty("HasEverFullyExecuted")]
        internal bool HasEverFullyExecuted;

        [UnityEngine.SerializeField]
        [JsonProperty("UserInputRequests")]
        internal List<NimbleUserInputRequest> UserInputRequests;

        [UnityEngine.SerializeField]
        [JsonProperty("UserInputRequestsLocked")]
        internal bool UserInputRequestsLocked;

        [UnityEngine.SerializeField]
        [JsonProperty("referencedScriptPaths")]
        internal List<string> referencedScriptPaths;

        /// <summary>
        /// Searched and read through the lazily built ScriptModificationLookup rather than
        /// directly.
        /// </summary>
        [UnityEngine.SerializeField]
        [JsonProperty("ScriptModifications")]
        internal List<ScriptModification> ScriptModifications;

        [UnityEngine.SerializeField]
        [JsonProperty("ticketContext")]
        internal TicketContext ticketContext;

        [UnityEngine.SerializeField]
        [JsonProperty("placementContext")]
        internal PlacementContext placementContext;

        [UnityEngine.SerializeField]
        [JsonProperty("registry")]
        internal NimbleRegistry registry;

        [UnityEngine.SerializeField]
        [JsonProperty("FileUndoManager")]
        internal FileUndoManager FileUndoManager;

        [UnityEngine.SerializeField]
        [JsonProperty("AssetBasket")]
        internal ElvoLia.Assets.AssetBasket AssetBasket;

        /// <summary>
        /// Reading is a plain field read. Writing also notifies the listeners registered for this
        /// ticket's ID.
        /// </summary>
        internal float Progress
        {
            get => _processingProgressValue;
            set
            {
                // There is no range check, so any float is stored and passed on as is, with the
                // status flag false.
                _processingProgressValue = value;
                Notify(ID, _processingProgressValue);
            }
        }

        /// <summary>
        /// Returns a new empty list when ChatResponses is null, so callers can read Count without a
        /// null check. The list is rebuilt on every call.
        /// </summary>
        [JsonIgnore]
        internal System.Collections.Generic.List<TextResponse> NonEmptyAnswers
            => ChatResponses?.NonEmptyAnswers ?? new System.Collections.Generic.List<TextResponse>();

        [JsonIgnore]
        internal string LatestAnswerContent => ChatResponses.LatestAnswerContent;

        /// <summary>
        /// Adds or replaces a response of the given type and mode token. It returns whether
        /// anything changed.
        /// </summary>
        internal bool AddResponse(string content, TextResponseType type, string modeToken = null)
        {
            // Creates the container on first use, so a response can be added even when
            // ChatResponses is null.
            if (ChatResponses == null)
            {
                ChatResponses = new NimbleChatResponses();
            }

            var changed = ChatResponses.AddOrReplaceModeResponse(content, type, modeToken);
            // The summary event is raised only when AddOrReplaceModeResponse reports a change.
            // Storing the same response again therefore notifies no one.
            if (changed)
            {
                TicketEvents.RaiseTicketSummaryGenerated(this);
            }

            return changed;
        }

        internal string GetResponseContent(TextResponseType type)
        {
            return ChatResponses.GetContent(type);
        }

        internal string GetAnswerText()
        {
            return ChatResponses.GetStatusResponseContent();
        }

        /// <summary>
        /// Replaces the container with an empty one instead of clearing it in place. The Status
        /// setter and the constructors call this for errored tickets.
        /// </summary>
        internal void ClearChatResponses()
        {
            ChatResponses = new NimbleChatResponses();
        }

        public override string ToString()
        {
            // Each answer prints as "[type] content", one per line, with a StringTable text used
            // when there are none. Null paths print as an empty list, and null Actions or
            // ChatHistory print as 0.
            return $"ID: {ID}\nName: {Name}\nStatus: {Status}\nDateCreated: {new System.DateTime(DateCreatedTicks)}\nFavourite: {Favourite}\nPingOnDisplay: {PingOnDisplay}\nProcessingProgressValue: {Progress}\nlikeDislike: {likeDislikeState}\n" +
                   $"userPrompt: {userPrompt}\n" + $"Answers: {(NonEmptyAnswers.Count > 0 ? string.Join("\n", NonEmptyAnswers.Select(a => $"[{a.ResponseType}] {a.Content}")) : StringTable.wm())}\n errorSystemMessage: {errorSystemMessage}\n userReferences: {userReferences}\n referencedScriptPaths: {string.Join(", ", referencedScriptPaths ?? new List<string>())}\nActions: {(Actions != null ? Actions.Count : 0)}\nChat Interactions: {(this.ChatHistory != null ? this.ChatHistory.Count : 0)}";
        }



        /// <summary>
        /// The field initializer runs before every constructor body, and all three constructors
        /// assign this list again.
        /// </summary>
        [UnityEngine.HideInInspector]
        [UnityEngine.SerializeField]
        [JsonProperty("UndoRecordingTimeline")]
        internal List<int> UndoRecordingTimeline = new List<int>();

        /// <summary>
        /// Copied or restored exactly as stored. The constructors do not check it against the
        /// timeline's length.
        /// </summary>
        [UnityEngine.HideInInspector]
        [UnityEngine.SerializeField]
        [JsonProperty("UndoRecordingCursor")]
        internal int UndoRecordingCursor;
        /// <summary>
        /// Builds a new in-progress ticket from a prompt and its referenced groups. Optional inputs
        /// that are null get empty defaults, and every undo, action and context member starts
        /// empty.
        /// </summary>
        internal Ticket(string SessionID, string UserPrompt, ObjectContextGroup UserReferenceSceneContextGroup, ObjectContextGroup UserReferencePrefabContextGroup, FileContextGroup UserReferenceFileContextGroup, string userReferences, List<string> referencedScriptAssetPaths, ChatHistory chatHistory, NimbleRegistry nimbleRegistry, TicketProcessingMode processingMode = TicketProcessingMode.CREATE)
        {
            this.SessionID = SessionID;
            this.userPrompt = UserPrompt;
       
            this.userReferenceSceneContextGroup = UserReferenceSceneContextGroup;
            this.userReferencePrefabContextGroup = UserReferencePrefabContextGroup;
            this.userReferenceFileContextGroup = UserReferenceFileContextGroup;
            this.userReferences = userReferences;
            this.processingMode = processingMode;
            // Marks the ticket as coming from the user, with an empty list and null for the third
            // argument.
            this.ticketSourceData = new TicketMessageSourceData(TicketMessageSource.User, new List<string>(), null);
            this.likeDislikeState = TicketLikeDislike.NEUTRAL;
            this.likeDislikeBackendUpdateCount = 0;
            this.TicketDisplayData = new TicketDisplayData();
            this.ChatResponses = new NimbleChatResponses();
            this.referencedScriptPaths = referencedScriptAssetPaths ?? new List<string>();
            this.GetTicketDataCommandIndex = -1; // Initialize the command index to -1, indicating no command has been executed yet
            this.ChatHistory = chatHistory ?? new ChatHistory(); // Initialize ChatHistory if not provided


            
            // Stores the registry argument as given. The copy constructor instead builds a new
            // NimbleRegistry from its source.
            registry = nimbleRegistry;
            this.ticketContext = new TicketContext();
            // Each of the three context groups is a new object built from the same argument, not
            // the same reference that was stored above.
            this.ticketContext.sceneContext.userReferenceSceneContextGroup = new ElvoLia.Interactors.Commands.ObjectContextGroup(UserReferenceSceneContextGroup);
            this.ticketContext.prefabsContext.userReferencePrefabContextGroup = new ElvoLia.Interactors.Commands.ObjectContextGroup(UserReferencePrefabContextGroup);
            this.ticketContext.filesContext.userReferenceFileContextGroup = new ElvoLia.Interactors.Commands.FileContextGroup(UserReferenceFileContextGroup);
            this.placementContext = new PlacementContext();
            this.ScriptModifications = new List<ScriptModification>();
            this.UserInputRequests = new List<NimbleUserInputRequest>();
            this.PingOnDisplay = false;

            // Assigned to the backing field, so construction triggers no notification, completion
            // signal or display event.
            _statusValue = TicketStatus.IN_PROGRESS;
            this.ProjectPlannerResponse = StringTable.o();
            this.EvaluatorMcpTranscript = string.Empty;
            this.Actions = new List<NimbleAction>();
            this.ActionsWiped = false;
            this.HasEverFullyExecuted = false;
            this.UndoRecordingTimeline = new List<int>();
            this.UndoRecordingCursor = 0;
            this.FileUndoManager = new FileUndoManager();
            this.Favourite = false;
            this.DateCreatedTicks = System.DateTime.Now.Ticks;
            this.Name = GlobalState.Text111;
            this.errorSystemMessage = string.Empty;
            // Enumerable.Repeat yields the GlobalState.Text24 string eight times, and one
            // character is picked from each at a random index. Random.Range with ints excludes its
            // upper bound, so for a set of n characters the index runs from 0 to n-1. Uniqueness
            // against other tickets is not checked.
            this.ID = new string(Enumerable.Repeat(GlobalState.Text24, 8).Select(s => s[UnityEngine.Random.Range(0, s.Length)]).ToArray());
            this.AssetBasket = new ElvoLia.Assets.AssetBasket();

        }

        /// <summary>
        /// Builds an independent ticket from another one. Most members are rebuilt through their
        /// own copy constructors, while plain values and strings are carried over.
        /// </summary>
        internal Ticket(Ticket otherTicket)
        {
            // The ID is kept, so the copy and its source share one entry in the static listener
            // dictionary and notify the same callbacks.
            this.ID = otherTicket.ID;
            this.SessionID = otherTicket.SessionID;
            this.Name = otherTicket.Name;
            this.DateCreatedTicks = otherTicket.DateCreatedTicks;
            this.TicketDisplayData = new TicketDisplayData(otherTicket.TicketDisplayData);
            this.Favourite = otherTicket.Favourite;
            this.PingOnDisplay = otherTicket.PingOnDisplay;
            // Reads through the Progress getter but writes the field, so copying notifies nobody.
            this._processingProgressValue = otherTicket.Progress;
            // Writing the field skips the setter, which would otherwise rerun GetTicketDataCommand
            // for DONE tickets and raise events during a copy.
            this._statusValue = otherTicket.Status; // Use backing field
            this.errorSystemMessage = otherTicket.errorSystemMessage;
            this.userPrompt = otherTicket.userPrompt;
            this.ChatResponses = new NimbleChatResponses(otherTicket.ChatResponses);
            // A copy of an errored ticket has no responses, matching what the Status setter does
            // when ERROR is assigned.
            if (_statusValue == TicketStatus.ERROR) ClearChatResponses();
            this.processingMode = otherTicket.processingMode;
            this.ticketSourceData = new TicketMessageSourceData(otherTicket.ticketSourceData);
            this.HasExecuted = otherTicket.HasExecuted;
            this.HasEverFullyExecuted = otherTicket.HasEverFullyExecuted;
            this.ActionsWiped = otherTicket.ActionsWiped;
            this.ProjectPlannerResponse = otherTicket.ProjectPlannerResponse;

            // Null entries are dropped and each remaining action is rebuilt, so a source list of
            // [a, null, b] becomes two new NimbleAction objects.
            this.Actions = otherTicket.Actions
                .Where(a => a != null)
                .Select(a => new NimbleAction(a))
                .ToList();

            // Same rule as for Actions: null requests are skipped and the rest are rebuilt one by
            // one.
            this.UserInputRequests = otherTicket.UserInputRequests
                .Where(r => r != null)
                .Select(r => new NimbleUserInputRequest(r))
                .ToList();

            this.UserInputRequestsLocked = otherTicket.UserInputRequestsLocked;



            this.userReferenceSceneContextGroup = new ObjectContextGroup(otherTicket.userReferenceSceneContextGroup);
            this.userReferencePrefabContextGroup = new ObjectContextGroup(otherTicket.userReferencePrefabContextGroup);
            this.userReferenceFileContextGroup = new FileContextGroup(otherTicket.userReferenceFileContextGroup);
            this.userReferences = otherTicket.userReferences;


            this.likeDislikeState = otherTicket.likeDislikeState;
            this.likeDislikeBackendUpdateCount = otherTicket.likeDislikeBackendUpdateCount;
            // A new list holding the same path strings, so adding or removing paths on the copy
            // leaves the source list alone.
            this.referencedScriptPaths = new List<string>(otherTicket.referencedScriptPaths);

            this.GetTicketDataCommandIndex = otherTicket.GetTicketDataCommandIndex; // Copy command index
            
            
            this.ChatHistory = new ChatHistory(otherTicket.ChatHistory);
            this.EvaluatorMcpTranscript = otherTicket.EvaluatorMcpTranscript;

            
            // The context is rebuilt from the source. Its three groups are then replaced by
            // objects built from the source ticket's top-level groups, not from whatever the
            // source's ticketContext held.
            this.ticketContext = new ElvoLia.Indexing.TicketContext(otherTicket.ticketContext);
            this.ticketContext.sceneContext.userReferenceSceneContextGroup = new ElvoLia.Interactors.Commands.ObjectContextGroup(otherTicket.userReferenceSceneContextGroup);
            this.ticketContext.prefabsContext.userReferencePrefabContextGroup = new ElvoLia.Interactors.Commands.ObjectContextGroup(otherTicket.userReferencePrefabContextGroup);
            this.ticketContext.filesContext.userReferenceFileContextGroup = new ElvoLia.Interactors.Commands.FileContextGroup(otherTicket.userReferenceFileContextGroup);
            this.placementContext = new ElvoLia.Indexing.PlacementContext(otherTicket.placementContext);
            // A new list containing the source's elements, so changes to the list itself stay
            // separate between the two tickets.
            this.ScriptModifications = new List<ScriptModification>(otherTicket.ScriptModifications);
            this.registry = new NimbleRegistry(otherTicket.registry);
            // The source may lack an undo manager. In that case the copy starts with an empty one
            // instead of copying null.
            this.FileUndoManager = otherTicket.FileUndoManager != null
                ? new FileUndoManager(otherTicket.FileUndoManager)
                : new FileUndoManager();
            this.AssetBasket = new ElvoLia.Assets.AssetBasket(otherTicket.AssetBasket);
            this.UndoRecordingTimeline = new List<int>(otherTicket.UndoRecordingTimeline);
            // The completion source, lookup cache and IndexingProcessTask are not copied. The copy
            // gets its own from field initializers or lazy creation.
            this.UndoRecordingCursor = otherTicket.UndoRecordingCursor;
        }

        /// <summary>
        /// Newtonsoft matches these parameters by their JsonProperty keys. DisplayStatus,
        /// InitialResponseTime and ActionWaitTime are read but unused. Answers, ResponseSummary,
        /// PlanSummary and backendTextResponse have no matching field, so they are folded into
        /// ChatResponses and never written back.
        /// </summary>
        [JsonConstructor]
        internal Ticket(
            [JsonProperty("ID")] string ID,
            [JsonProperty("SessionID")] string SessionID,
            [JsonProperty("Name")] string Name,
            [JsonProperty("DateCreatedTicks")] long DateCreatedTicks,
            [JsonProperty("Favourite")] bool Favourite,
            [JsonProperty("PingOnDisplay")] bool PingOnDisplay,
            [JsonProperty("TicketDisplayData")] TicketDisplayData ticketDisplayData,
            [JsonProperty("ProcessingProgressValue")] float _processingProgressValue,
            [JsonProperty("StatusValue")] TicketStatus _statusValue,
            [JsonProperty("DisplayStatus")] TicketStatus DisplayStatus, // Legacy ticket field; ignored.
            [JsonProperty("backendTextResponse")] string backendTextResponse,
            [JsonProperty("errorSystemMessage")] string errorSystemMessage,
            [JsonProperty("userPrompt")] string userPrompt,
            [JsonProperty("ChatResponses")] NimbleChatResponses chatResponses,
            [JsonProperty("Answers")] List<TextResponse> legacyAnswers,
            [JsonProperty("ResponseSummary")] string ResponseSummary,
            [JsonProperty("PlanSummary")] string PlanSummary,
            [JsonProperty("InitialResponseTime")] int initialResponseTime, // Legacy ticket field; ignored.
            [JsonProperty("userReferenceSceneContextGroup")] ObjectContextGroup userReferenceSceneContextGroup,
            [JsonProperty("userReferencePrefabContextGroup")] ObjectContextGroup userReferencePrefabContextGroup,
            [JsonProperty("userReferenceFileContextGroup")] FileContextGroup userReferenceFileContextGroup,
            [JsonProperty("userReferences")] string userReferences,
            [JsonProperty("processingMode")] TicketProcessingMode processingMode,
            [JsonProperty("ticketSourceData")] TicketMessageSourceData ticketSourceData,
            [JsonProperty("likeDislike")] TicketLikeDislike likeDislikeState,
            [JsonProperty("likeDislikeUpdateCount")] int likeDislikeBackendUpdateCount,
            [JsonProperty("Actions")] List<NimbleAction> Actions,
            [JsonProperty("ActionsWiped")] bool actionsWiped,
            [JsonProperty("HasExecuted")] bool hasExecuted,
            [JsonProperty("HasEverFullyExecuted")] bool HasEverFullyExecuted,
            [JsonProperty("ActionWaitTime")] int actionWaitTime, // Legacy ticket field; ignored.
            [JsonProperty("UserInputRequests")] List<NimbleUserInputRequest> UserInputRequests,
            [JsonProperty("UserInputRequestsLocked")] bool UserInputRequestsLocked,
            [JsonProperty("referencedScriptPaths")] List<string> referencedScriptPaths,
            [JsonProperty("ChatHistory")] ChatHistory ChatHistory,
            [JsonProperty("EvaluatorMcpTranscript")] string evaluatorMcpTranscript,
            [JsonProperty("ticketContext")] TicketContext ticketContext,
            [JsonProperty("placementContext")] ElvoLia.Indexing.PlacementContext placementContext,
            [JsonProperty("ScriptModifications")] List<ScriptModification> ScriptModifications,
            [JsonProperty("registry")] NimbleRegistry registry,
            [JsonProperty("FileUndoManager")] FileUndoManager fileUndoManager,
            [JsonProperty("AssetBasket")] ElvoLia.Assets.AssetBasket AssetBasket,
            [JsonProperty("ProjectPlannerResponse")] string projectPlannerResponse,
            [JsonProperty("UndoRecordingTimeline")] List<int> undoRecordingTimeline,
            [JsonProperty("UndoRecordingCursor")] int undoRecordingCursor,
            [JsonProperty("GetTicketDataCommandIndex")] long GetTicketDataCommandIndex = -1)
        {
            this.ID = ID;
            this.SessionID = SessionID;
            this.Name = Name;
            this.DateCreatedTicks = DateCreatedTicks;
            // Missing JSON members arrive as null and are replaced with empty objects here and in
            // most of the assignments below.
            this.TicketDisplayData = ticketDisplayData ?? new TicketDisplayData();
            this.Favourite = Favourite;
            this.PingOnDisplay = PingOnDisplay;
            this._processingProgressValue = _processingProgressValue;
            this._statusValue = _statusValue; // Use backing field
            this.errorSystemMessage = errorSystemMessage;
            this.userPrompt = userPrompt;
            // A stored ChatResponses object is preferred. When that key is absent, the container
            // is built from the "Answers" list instead.
            this.ChatResponses = chatResponses != null
                ? new NimbleChatResponses(chatResponses)
                : new NimbleChatResponses(legacyAnswers);
            // The three extra strings are merged in after the container exists. A file holding
            // only PlanSummary still ends up with that text as a response.
            this.ChatResponses.AddOrReplaceIfPresent(PlanSummary, ResponseSummary, backendTextResponse);
            // This runs after the merge, so an errored ticket loads with no responses even if the
            // JSON contained some.
            if (_statusValue == TicketStatus.ERROR) ClearChatResponses();
            this.userReferenceSceneContextGroup = userReferenceSceneContextGroup ?? new ObjectContextGroup();
            this.userReferencePrefabContextGroup = userReferencePrefabContextGroup ?? new ObjectContextGroup();
            this.userReferenceFileContextGroup = userReferenceFileContextGroup ?? new FileContextGroup();
            this.userReferences = userReferences;

            this.processingMode = processingMode;
            // Kept exactly as read, with no fallback object, unlike most members here.
            this.ticketSourceData = ticketSourceData;

            this.likeDislikeState = likeDislikeState;
            this.likeDislikeBackendUpdateCount = likeDislikeBackendUpdateCount;
            this.Actions = Actions ?? new List<NimbleAction>();
            this.ActionsWiped = actionsWiped;
            this.UserInputRequests = UserInputRequests ?? new List<NimbleUserInputRequest>();
            this.UserInputRequestsLocked = UserInputRequestsLocked;
            this.referencedScriptPaths = referencedScriptPaths ?? new List<string>();

            this.ChatHistory = ChatHistory ?? new ChatHistory();
            this.EvaluatorMcpTranscript = evaluatorMcpTranscript ?? string.Empty;

            this.ticketContext = ticketContext ?? new TicketContext();
            // Whatever groups the stored ticketContext held are discarded and rebuilt from the
            // loaded top-level group parameters.
            this.ticketContext.sceneContext.userReferenceSceneContextGroup = new ElvoLia.Interactors.Commands.ObjectContextGroup(userReferenceSceneContextGroup);
            this.ticketContext.prefabsContext.userReferencePrefabContextGroup = new ElvoLia.Interactors.Commands.ObjectContextGroup(userReferencePrefabContextGroup);
            this.ticketContext.filesContext.userReferenceFileContextGroup = new ElvoLia.Interactors.Commands.FileContextGroup(userReferenceFileContextGroup);

            this.placementContext = placementContext ?? new PlacementContext();
            this.ScriptModifications = ScriptModifications ?? new List<ScriptModification>();
            this.registry = registry; // Assign registry
            this.FileUndoManager = fileUndoManager ?? new FileUndoManager();

            this.HasExecuted = hasExecuted;
            this.HasEverFullyExecuted = HasEverFullyExecuted;
            this.AssetBasket = AssetBasket ?? new ElvoLia.Assets.AssetBasket();

            this.ProjectPlannerResponse = projectPlannerResponse;
            this.UndoRecordingTimeline = undoRecordingTimeline ?? new List<int>();
            this.UndoRecordingCursor = undoRecordingCursor;
            this.GetTicketDataCommandIndex = GetTicketDataCommandIndex; // Assign command index
        }

        /// <summary>
        /// The first constructor sets this to -1, the copy keeps the source's value, and the JSON
        /// constructor reads the key of the same name.
        /// </summary>
        [UnityEngine.SerializeField]
        [JsonProperty("GetTicketDataCommandIndex")]
        internal long GetTicketDataCommandIndex = -1; // Command number of GetTicketDataCommand, -1 if none executed yet

        /// <summary>
        /// A new signal per instance that is neither persisted nor copied, so loaded and copied
        /// tickets each start with their own.
        /// </summary>
        [JsonIgnore]
        internal CompletionSignal IndexingProcessTask = new CompletionSignal();

        // Progress listener management
        static readonly Dictionary<string, Action<float, bool>> _progressListeners = new Dictionary<string, Action<float, bool>>();

        /// <summary>
        /// The dictionary is static, so listeners are shared across all tickets and looked up by ID
        /// string alone. A listener can be added before any ticket with that ID exists. Combining
        /// onto the null entry yields the callback itself, and adding the same callback twice makes
        /// it run twice per notification.
        /// </summary>
        internal static void AddProgressListener(string ticketId, Action<float, bool> callback)
        {
            if (!_progressListeners.ContainsKey(ticketId))
            {
                _progressListeners[ticketId] = null;
            }
            _progressListeners[ticketId] += callback;
        }

        /// <summary>
        /// Delegate subtraction removes the last matching registration. The key is dropped once no
        /// callbacks remain, and an unknown ID or callback leaves the dictionary unchanged.
        /// </summary>
        internal static void RemoveProgressListener(string ticketId, Action<float, bool> callback)
        {
            if (_progressListeners.ContainsKey(ticketId))
            {
                _progressListeners[ticketId] -= callback;
                if (_progressListeners[ticketId] == null)
                {
                    _progressListeners.Remove(ticketId);
                }
            }
        }

        /// <summary>
        /// Sends progress updates with the flag set to false. IDs without listeners are ignored.
        /// </summary>
        static void Notify(string ticketId, float progress)
        {
            if (_progressListeners.TryGetValue(ticketId, out var listeners) && listeners != null)
            {
                listeners.Invoke(progress, false);
            }
        }
        
        /// <summary>
        /// Used by the Status setter for any status other than IN_PROGRESS. It passes -1 and true
        /// in place of a progress value, so callbacks tell status changes apart from progress by
        /// the flag.
        /// </summary>
        static void Notify(string ticketId)
        {
            if (_progressListeners.TryGetValue(ticketId, out var listeners) && listeners != null)
            {
                listeners.Invoke(-1.0f, true);
            }
        }

        /// <summary>
        /// Uses the ticketId argument, which need not equal this ticket's own ID.
        /// </summary>
        internal string GetScriptModificationText(string ticketId)
        {
            return ScriptModificationsLookup().NormalizedContextString(ScriptModifications, ticketId);
        }

        /// <summary>
        /// Goes through the same cached lookup as GetScriptModificationText, over this ticket's
        /// ScriptModifications list.
        /// </summary>
        internal ScriptModification FindScriptModification(string ticketId)
        {
            return ScriptModificationsLookup().Ensure(ScriptModifications, ticketId);
        }

        /// <summary>
        /// Built on first call and marked [NonSerialized], so it is rebuilt after a load or a copy.
        /// </summary>
        private ScriptModificationLookup ScriptModificationsLookup()
        {
            if (_scriptModificationsCache == null)
                _scriptModificationsCache = new ScriptModificationLookup();
            return _scriptModificationsCache;
        }

        [NonSerialized, JsonIgnore]
        ScriptModificationLookup _scriptModificationsCache;

        /// <summary>
        /// Stores the caller's list object itself, not a copy, so later changes the caller makes to
        /// that list appear here. It also clears ActionsWiped before raising the event, so handlers
        /// see the new state.
        /// </summary>
        internal void SetActions(List<NimbleAction> newActions)
        {
            this.Actions = newActions;
            this.ActionsWiped = false;
            TicketEvents.RaiseTicketActionsGenerated(this);
        }

        /// <summary>
        /// HasEverFullyExecuted is set first so that handlers triggered by the Status assignment
        /// already see it as true.
        /// </summary>
        internal void MarkDone()
        {
            HasEverFullyExecuted = true;
            Status = TicketStatus.DONE;

        }

        // Status property: notifies listeners on change.
        internal TicketStatus Status
        {
            get => _statusValue;
            set
            {
                // Every assignment runs all the steps below, even when the value is unchanged, so
                // assigning DONE twice calls RunAsync twice.
                _statusValue = value;

                // Responses are cleared before listeners are notified, so callbacks on an errored
                // ticket find no responses.
                if (_statusValue == TicketStatus.ERROR)
                {
                    ClearChatResponses();
                }

                // Covers DONE, ERROR and any other status besides IN_PROGRESS.
                if (Status != TicketStatus.IN_PROGRESS)
                {
                    Notify(ID);
                }

                if (Status == TicketStatus.DONE)
                {
                  // Called without await, so the steps below continue right after the call
                  // returns.
                  GetTicketDataCommand.RunAsync(this);
                }
                // Completes pending waiters before the display event is raised.
                SignalIfTerminal();
                TicketEvents.RaiseTicketDisplayStatusUpdate(this);
            }
        }

        /// <summary>
        /// Created on first access. RunContinuationsAsynchronously keeps awaiting code from running
        /// inline inside the Status setter. Calling SignalIfTerminal right after creation makes a
        /// wait on an already DONE or ERROR ticket finish at once.
        /// </summary>
        TaskCompletionSource<bool> DoneCompletionSource
        {
            get
            {
                if (_doneCompletionSource == null)
                {
                    _doneCompletionSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                    SignalIfTerminal();
                }
                return _doneCompletionSource;
            }
        }

        /// <summary>
        /// The returned task completes when status becomes DONE and faults with ObjectLoadException
        /// on ERROR. The token is applied through TaskCancellationExtensions.WithCancellation.
        /// </summary>
        internal Task WaitUntilDone(CancellationToken cancellationToken = default)
        {
            return TaskCancellationExtensions.WithCancellation<bool>(DoneCompletionSource.Task, cancellationToken);
        }

        /// <summary>
        /// Does nothing when no one has asked to wait yet. The Try methods ignore a source that is
        /// already completed. After DONE resolves a waiter, setting IN_PROGRESS discards that
        /// completed source, so the next WaitUntilDone waits for the following DONE. A source that
        /// is still pending is kept, so existing waiters go on waiting.
        /// </summary>
        void SignalIfTerminal()
        {
            var source = _doneCompletionSource;
            switch (_statusValue)
            {
                case TicketStatus.DONE:
                    source?.TrySetResult(true);
                    break;
                case TicketStatus.ERROR:
                    // The exception captures this ticket's ID and its errorSystemMessage at the
                    // moment ERROR is set.
                    source?.TrySetException(new ObjectLoadException(ID, errorSystemMessage));
                    break;
                default:
                    if (source != null && source.Task.IsCompleted)
                        _doneCompletionSource = null;
                    break;
            }
        }


        /// <summary>
        /// False when Actions is null or empty, true only when at least one entry exists.
        /// </summary>
        internal bool HasActions()
        {
            return Actions != null && Actions.Count > 0;
        }

        /// <summary>
        /// Returns the first action whose actionId matches, or null when none does.
        /// </summary>
        internal NimbleAction FindAction(string actionId)
        {
            return Actions.FirstOrDefault(a => a.actionId == actionId);
        }
    }
}
