/*
 * Hosts a chat-style editor window in which stored tickets appear as prompt/response pairs and new
 * prompts are submitted as tickets. CreateGUI builds the UI from a visual tree, wires buttons and
 * ticket events, creates the API client, ticket dispatcher and key synchronizer, then shows the
 * newest stored tickets and passes them to ticket processing. Submitting creates a ticket, raises
 * the created event so it appears in the chat log, notifies the dispatcher and stores it in the
 * project database. _currentlyHandledTicket holds the in-progress ticket and decides whether the
 * submit or the stop button shows. OnDisable unsubscribes from ticket events and saves scroll
 * position and chat mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.AssetPaths;
using App.Config;
using App.Factories;
using Common;
using AnimatorExport;
using Localization;
using TicketProcessing;
using ElvoLia.Database.Data;
using UnityEditor;
using ElvoLia.Tickets;
using UnityEngine;
using UnityEngine.UIElements;
using Logger = TicketProcessing.Logger;
namespace ElvoLia.UI {
    /// <summary>
    /// Every service and element field below is null until CreateGUI runs, so the event and button
    /// handlers assume CreateGUI has completed.
    /// </summary>
    public class ElvoLiaEditor : EditorWindow
    {

        /// <summary>
        /// Project database session, used as the store for tickets, UI state, subscription data and
        /// the value passed as the user identifier.
        /// </summary>
        private IProjectSession _database;
        private ITicketListener _ticketProcessingService;
        private IProcessingClient _generativeService;
        private ApiKeySynchronizer _UISynchronizer;

        /// <summary>
        /// Signature for per-frame callbacks; OnEditorUpdate passes the seconds elapsed since the
        /// previous editor update.
        /// </summary>
        public delegate void OnUpdate(float deltaTime);
        
        // UI Elements
        [SerializeField] private VisualTreeAsset _tree;

        private TextField _inputTextField;
        private Button _submitButton;
        private Button _stopButton;
        private ScrollView _chatLog;
        private Button _profileButton;
        private Button _discordButton;
        private Button _jumpBackButton;
        private Button _loadOlderMessages;
        private Button _assetLibraryButton; 
        private Button _settingsButton2; 
        /// <summary>
        /// Persisted chat mode and scroll position, read in CreateGUI and written back in
        /// OnDisable.
        /// </summary>
        private UIStateData _uiState;
        private ElvoLiaConfirmationPopup _confirmationPopup;
        private AssetLibraryContainer _assetLibraryContainer;
        internal NimblePopupWrapper _popupWrapper;
        private const float DEFAULT_TEXT_BOX_MAX_HEIGHT = 200;
        private const int DEFAULT_DISPLAYED_MESSAGE_COUNT = 5;
        private const int TICKETS_LOADED_PER_BATCH = 5;

        /// <summary>
        /// Number of newest tickets requested for display; starts at
        /// DEFAULT_DISPLAYED_MESSAGE_COUNT and grows by TICKETS_LOADED_PER_BATCH with each
        /// load-older click.
        /// </summary>
        private int _currentlyDisplayedTicketsCount = 0;
        /// <summary>
        /// Ticket ID to chat log element; AddNewTicketElement uses it to skip a ticket that is
        /// already shown, so re-running DisplayTickets over a wider range adds only the missing
        /// ones.
        /// </summary>
        private Dictionary<string, VisualElement> _currentlyDisplayedTickets = new Dictionary<string, VisualElement>();

        /// <summary>
        /// Static, so every open instance of the window shares one timestamp for computing update
        /// deltas.
        /// </summary>
        private static double _lastTime;
        public OnUpdate onUpdate;
        private DragAndDropWrapper _dragAndDropWrapper;
        private AssetPathManager _fileUtils;

        /// <summary>
        /// Non-null only while the ticket it holds is IN_PROGRESS; UpdateSubmitAndCancelButtons
        /// clears it as soon as its status is anything else.
        /// </summary>
        private Ticket _currentlyHandledTicket;
        internal NimbleEditorMode mode;
        private void ClearTickets()
        {
            _chatLog.Clear();
        }
        private void UpdateJumpBackButton()
        {

            if (_chatLog == null)
            {
                Logger.LogNote(StringTable.NW());
                return;
            }
            // Worked example: content height 2000, viewport height 600 gives an overflow of 1400;
            // with a scroll offset of 900 the view sits 500 above the bottom, which exceeds the
            // 300 threshold.
            float scrollOffset = _chatLog.scrollOffset.y;
            float heightOverflow = _chatLog.contentContainer.layout.height - _chatLog.contentViewport.layout.height;
            // Clamped at zero so a short log, whose content is shorter than the viewport, counts
            // as being at the bottom.
            float offsetFromBottom = Mathf.Max(0f, heightOverflow - scrollOffset);
            const float visibilityThreshold = 300f;

            // The ClassListContains checks swap the two classes only when the state actually
            // changes, because this method runs every 50 ms from SetupScrollView.
            if (offsetFromBottom > visibilityThreshold && !_jumpBackButton.ClassListContains(StringTable.Nw()))
            {
                _jumpBackButton.RemoveFromClassList(StringTable.NX());
                _jumpBackButton.AddToClassList(StringTable.Nw());
            }
            else if (offsetFromBottom <= visibilityThreshold && !_jumpBackButton.ClassListContains(StringTable.NX()))
            {
                _jumpBackButton.RemoveFromClassList(StringTable.Nw());
                _jumpBackButton.AddToClassList(StringTable.NX());
            }
        }

        private void JumpToBottom()
        {
            if (_chatLog == null)
            {
                Logger.LogNote(StringTable.NW());
                return;
            }
            // Setting the offset to the full content height scrolls to the end; the button state
            // is then refreshed at once rather than waiting for the next 50 ms poll.
            _chatLog.scrollOffset = new Vector2(0, _chatLog.contentContainer.layout.height);
            UpdateJumpBackButton();
        }


        /// <summary>
        /// Handler for ticket display status events; it swaps in the newer ticket object when the
        /// IDs match, and the button update that follows then clears the handled ticket if its
        /// status has left IN_PROGRESS.
        /// </summary>
        private void TicketDisplayStatusUpdated(Ticket ticket)
        {
            // keep the newest instance of the ticket that is being handled
            if (_currentlyHandledTicket != null && _currentlyHandledTicket.ID == ticket.ID)
            {
                _currentlyHandledTicket = ticket;
            }
            UpdateSubmitAndCancelButtons();
        }

        /// <summary>
        /// Handler for refresh requests; it re-sends the stored copy of the ticket to the
        /// dispatcher and silently ignores unknown IDs or a dispatcher that has not been created
        /// yet.
        /// </summary>
        private void RefreshTicketProcessingRequested(string ticketId)
        {
            if (_ticketProcessingService == null)
            {
                return;
            }

            var ticket = _database.FindTicket(ticketId);
            if (ticket == null)
            {
                return;
            }

            _ticketProcessingService.OnTicketUpdated(ticket);
        }

        private void UpdateChatModeState()
        {
        }

        /// <summary>
        /// Displays up to <paramref name="displayCount"/> of the most recent tickets.
        /// </summary>
        private void DisplayTickets(IReadOnlyList<Ticket> tickets, int displayCount) {
            // Walks from the newest ticket backwards. With 12 tickets and displayCount 5 it visits
            // indices 11 down to 7, and it stops early once the index goes below zero when fewer
            // tickets exist.
            for (int i = 0; i < displayCount; i++)
            {
                int index = tickets.Count - 1 - i;
                if (index < 0)
                {
                    break;
                }
                var ticket = tickets[index];
                // A failure on one ticket is logged with its ID and skipped, so one bad ticket
                // does not stop the remaining ones from being shown.
                try{
                    AddNewTicketElement(ticket);
                }catch(Exception e){
                    Logger.LogNote(string.Format(StringTable.Nx(), ticket.ID, e));
                    continue;
                }
            }
        }
        #region Update
        /// <summary>
        /// Fire-and-forget version check; the empty catch means a failed request has no visible
        /// effect on the window.
        /// </summary>
        private async void CheckForUpdate(){
            try {
                VersionResponse response = await ApiClient.GetVersionAsync();
                // A log entry is written only when the returned version differs from the
                // StringTable value and the response is flagged as breaking.
                if(response.version != StringTable.aAH()){
                    if(response.breaking){
                        Logger.LogUnityInfo(StringTable.aCR() + response.message);
                    }
                }
            }catch {
                
            }
        }
        #endregion
        /// <summary>
        /// The increase is applied to the fixed default, not to the current maximum, so calling
        /// with 50 twice still yields 250.
        /// </summary>
        public void IncreaseTextBoxMaxHeight(float increase) {
            _inputTextField.style.maxHeight = DEFAULT_TEXT_BOX_MAX_HEIGHT + increase;
        }

        /// <summary>
        /// Handler for the stop button; the dispatcher is reset first, so processing stops even
        /// when no ticket is currently tracked.
        /// </summary>
        private void CancelCurrentTask() {
            _ticketProcessingService.Reset();
            if (_currentlyHandledTicket == null) {
                Logger.LogFlagged(StringTable.NY(), false);
                return;
            }

            string canceledTicketId = _currentlyHandledTicket.ID;
            // Prefers the stored copy so the cancel flags are written onto the database version,
            // and falls back to the in-memory ticket when the lookup returns null.
            Ticket ticket = _database.FindTicket(canceledTicketId) ?? _currentlyHandledTicket;

            ticket.TicketDisplayData ??= new TicketDisplayData();
            ticket.TicketDisplayData.WasCanceled = true;
            ticket.UserInputRequestsLocked = true;
            // Setting DONE is what lets UpdateSubmitAndCancelButtons below clear the handled
            // ticket and bring back the submit button; it also makes CanSubmitTicket accept a new
            // prompt.
            ticket.Status = TicketStatus.DONE;

            _database.AddTicket(ticket);

            _currentlyHandledTicket = ticket;
            UpdateSubmitAndCancelButtons();
            // Not awaited; closing the session and refreshing the subscription happen in the
            // background while the UI has already switched back to submit.
            _ = NotifyCanceledTicketProcessEnd(canceledTicketId);
        }

        /// <summary>
        /// Closes the ticket's session and then re-reads the subscription; each call is in its own
        /// try block, so a failed session close still lets the subscription refresh run.
        /// </summary>
        private async Task NotifyCanceledTicketProcessEnd(string ticketId)
        {
            if (string.IsNullOrEmpty(ticketId) || _generativeService == null || _database == null)
            {
                return;
            }

            try
            {
                await _generativeService.CloseSession(ticketId);
            }
            catch (Exception e)
            {
                Logger.LogDetail(string.Concat(StringTable.aCr(), e.Message));
            }

            try
            {
                UserSubscriptionData sub = await _generativeService.GetUserSubscription(ticketId);
                _database.SetSubscription(sub);
            }
            catch (Exception e)
            {
                Logger.LogDetail(string.Concat(StringTable.aCS(), e.Message));
            }
        }

        private void OnEnable() {
            // Seeds the static timestamp so the first OnEditorUpdate delta is measured from
            // enabling rather than from an old value.
            _lastTime = EditorApplication.timeSinceStartup;
            EditorApplication.update += OnEditorUpdate;

            if(GlobalState.IsReady){
                Logger.LogDetail(StringTable.Ny() + GlobalState.StatusMessage);
            }
        }

        private void OnDisable() {
            EditorApplication.update -= OnEditorUpdate;
            // Removes the handlers added in SubscribeToEvents so a disabled window stops reacting
            // to ticket events.
            TicketEvents.OnTicketCreated -= CreateNewTicket;
            TicketEvents.OnTicketCleared -= ClearTickets;
            TicketEvents.OnRefreshTicketProcessing -= RefreshTicketProcessingRequested;

            // Must run before SetUiState below so the stored object already holds the current chat
            // mode and scroll position.
            SaveEditorWindowDisplayState();

            if (_database != null) {
                _database.SetUiState(_uiState);
            }
            else{
                Logger.LogNote(StringTable.NZ());
            }

            if (_ticketProcessingService != null) {
                _ticketProcessingService.Reset();
            }
        }

        private void SaveEditorWindowDisplayState() {
            if (_uiState != null) {
                _uiState.ChatMode = mode;
                if (_chatLog != null) {
                    _uiState.ScrollPosition = _chatLog.scrollOffset.y;
                }
                else {
                    Logger.LogDetail(StringTable.Nz());
                }
            }
            else {
                Logger.LogDetail(StringTable.nA());
            }
        }

        /// <summary>
        /// Whitespace-only or null input fails with an empty output; any other input succeeds with
        /// leading and trailing whitespace removed.
        /// </summary>
        private bool ValidateUserMessage(string inputString, out string cleanedString) {
            if (string.IsNullOrWhiteSpace(inputString)) {
                cleanedString = string.Empty;
                return false;
            }

            cleanedString = string.IsNullOrEmpty(inputString) ? inputString : inputString.Trim();
            return true;
        }

        private void OpenProfilePopup() {
            _popupWrapper.Display(new ElvoLiaLoginPopupContent(this), StringTable.na(), StringTable.nB());
        }

        private void OpenSettingsPopup()
        {
            _popupWrapper.Display(new ElvoLiaSettingsPopupContent(this), StringTable.nb(), StringTable.nC());
        }

        internal void MarkNimbleResponseAsCompleted() {
            UpdateSubmitAndCancelButtons();
        }

        /// <summary>
        /// Keeps exactly one of the submit and stop buttons visible: stop while an in-progress
        /// ticket is tracked, submit otherwise, with submit also disabled while the input is blank.
        /// </summary>
        private void UpdateSubmitAndCancelButtons() {
            // If ticket processing ended, clear the state
            if (_currentlyHandledTicket != null && _currentlyHandledTicket.Status != TicketStatus.IN_PROGRESS) {
                _currentlyHandledTicket = null;
            }

            _submitButton.style.display = _currentlyHandledTicket != null ? DisplayStyle.None : DisplayStyle.Flex;
            _stopButton.style.display =
                _currentlyHandledTicket != null ? DisplayStyle.Flex : DisplayStyle.None;
                UpdateSubmitButtonEnabled();
        }

        private void UpdateSubmitButtonEnabled() {
            _submitButton.SetEnabled(!string.IsNullOrWhiteSpace(_inputTextField.text));
        }
        
        /// <summary>
        /// Handler for the ticket created event; new tickets go to the end of the log and scroll it
        /// to the bottom.
        /// </summary>
        private void CreateNewTicket(Ticket ticket) {
            AddNewTicketElement(ticket, true);
        }

        /// <summary>
        /// Adds the user message and response of a ticket to the chat log, once per ticket.
        /// </summary>
        private void AddNewTicketElement(Ticket ticket, bool isNewTicket = false) {
            
            if(_chatLog == null){
                Logger.LogNote(StringTable.nc());
                return;
            }

            // Duplicate guard: a ticket already in the dictionary is never added a second time,
            // which is what lets DisplayTickets be re-run over overlapping ranges.
            if (_currentlyDisplayedTickets.ContainsKey(ticket.ID))
            {
                return;
            }

            // Each ticket becomes one group holding the prompt view and the response view; the
            // response view is told whether the ticket was loaded from storage (not new).
            VisualElement ticketGroup = new VisualElement();
            var userMessage = new NimbleUserMessage(this, ticket.userPrompt);
            var completedTicket = new CompleteNimbleResponseWrapper(this, _confirmationPopup, _database, _fileUtils, ticket, !isNewTicket);
            ticketGroup.Add(userMessage);
            ticketGroup.Add(completedTicket);

            if(isNewTicket){
                _chatLog.Add(ticketGroup);
            }else{
                // Older tickets are inserted at index 1 rather than 0, leaving the element at
                // index 0 in front. Because DisplayTickets goes newest to oldest, each insert
                // pushes the previous one down, so the final order runs oldest to newest.
                _chatLog.Insert(1, ticketGroup);
            }

            _currentlyDisplayedTickets.Add(ticket.ID, ticketGroup);
            

            // a ticket that is still being processed becomes the handled one
            if (ticket.Status == TicketStatus.IN_PROGRESS)
            {
                _currentlyHandledTicket = ticket;
                TryResetChatLogScroller();
            }

            UpdateSubmitAndCancelButtons();

            // Only newly created tickets force a scroll to the bottom; loading older history
            // leaves the scroll position to LoadOlderMessages.
            if(isNewTicket){
                ResetScroller();
            }
        }


        /// <summary>
        /// Adds these hotkeys/commands to the text input field.
        /// </summary>
        private void RegisterHotkeys() {
            // add shortcuts to the chat box
            _inputTextField.RegisterCallback<KeyDownEvent>(e => {
                // Registered with TrickleDown, so this runs before the text field handles the key
                // itself and can stop the event from reaching it.
                var isEnterEvent = (e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter);
                // Shift plus Enter appends the StringTable value to the input instead of sending.
                if (isEnterEvent && e.shiftKey) {
                    _inputTextField.value += StringTable.bZ();
                    e.StopPropagation();
                    e.StopImmediatePropagation();
                    return;
                }
                
                // Plain Enter, from either the main or the keypad key, sends the message.
                if (isEnterEvent && !e.shiftKey) {
                    e.StopPropagation();
                    e.StopImmediatePropagation();
                    TrySendUserMessage();
                }
            }, TrickleDown.TrickleDown);
        }

        /// <summary>
        /// Deducts one token from the stored subscription; it returns false without changes when
        /// there is no subscription or fewer than 1 token left, so 3 becomes 2 while 0.5 is
        /// refused.
        /// </summary>
        private bool SpendTokensInClient()
        {
            UserSubscriptionData sub = _database.GetSubscription();
            if (sub == null || sub.TokensLeft < 1f)
            {
                return false;
            }

            sub.TokensLeft -= 1f;
            _database.SetSubscription(sub);
            return true;
        }

        /// <summary>
        /// Makes chat log scroll to bottom.
        /// </summary>
        internal void TryResetChatLogScroller() {
            // The layout height, size and scroll offset are read and their values discarded before
            // the deferred scroll is scheduled.
            _ = _chatLog.contentContainer.layout.height;
            _ = _chatLog.layout.height;
            _ = _chatLog.scrollOffset;
            ResetScroller();
        }
        internal void ResetScroller(){
             // Deferred by 5 ms through the element scheduler so the scroll uses the content
             // height measured after the newly added elements have been laid out.
             _chatLog.schedule.Execute(()=>{
                    _chatLog.scrollOffset = new Vector2(0,_chatLog.contentContainer.layout.height);
            }).ExecuteLater(5);
        }

        /// <summary>
        /// Registers the window under the Window menu with a keyboard shortcut and sets its title
        /// from GlobalState.
        /// </summary>
        [MenuItem("Window/ElvoLia _%t")]
        public static void ShowExample() {
            var editorWindow = GetWindow<ElvoLiaEditor>();
            editorWindow.titleContent = new GUIContent(GlobalState.Text08);
        }

        /// <summary>
        /// Static constructor: queues OnDelayCall for the editor's next delayCall pass after this
        /// class loads.
        /// </summary>
        static ElvoLiaEditor() {
            EditorApplication.delayCall += OnDelayCall;
        }
        
        /// <summary>
        /// Resumes loading actions against a fresh database state and refreshes the scene,
        /// independent of whether any window is open.
        /// </summary>
        public static void OnDelayCall() {
            ActionRunner.ResumeLoadingActions(ProjectDatabase.ClearState());
            ElvoLia.Interactors.GenericSceneActions.TryRefreshScene();
        }

        internal ApiKeySynchronizer UISynchronizer => _UISynchronizer;
        internal IProjectSession Database => _database;
        internal IProcessingClient GenerativeService => _generativeService;
        internal ITicketListener TicketProcessingService => _ticketProcessingService;


        /// <summary>
        /// Creates the UI of the editor window.
        /// </summary>
        private void CreateGUI() {
            // Called before SubscribeToEvents so the handlers registered later in this method are
            // not affected by it.
            TicketEvents.ClearAllHandlers();
            if(GlobalState.Settings.DevMode){
                Logger.LogUnityError(StringTable.nD() + GlobalState.Text08 + StringTable.nd());
            }

            _fileUtils = new AssetPathManager(PathProvider.GetRootPath());
            // The database must be set before the UI state is read and before any service is
            // created, since all of them take it.
            _database = ProjectDatabase.ClearState();
            _uiState = _database.GetUiState() ?? new UIStateData();

            // The tree must be cloned into rootVisualElement before any Q lookup, including the
            // confirmation popup container and AssignElementReferences.
            _tree = _fileUtils.LoadVisualTree();
            _tree.CloneTree(rootVisualElement);

            var confirmationPopupContainer = rootVisualElement.Q<VisualElement>(StringTable.nE());
            _confirmationPopup = new ElvoLiaConfirmationPopup(confirmationPopupContainer);


            AssignElementReferences();
            _dragAndDropWrapper = new DragAndDropWrapper(this, rootVisualElement);
            mode = _uiState.ChatMode;

            new ModeSwitchView(rootVisualElement, this);

            SubscribeToEvents();
            RegisterHotkeys();
            AttachUIHooks();
            // Services must exist before PrimeProfileData, which returns early without a
            // synchronizer, and before LoadState, which hands tickets to the dispatcher.
            SetUpGenerativeServices(_fileUtils);
            PrimeProfileData();
            SetupScrollView();
            // Runs after SetupScrollView, so the saved scroll position is restored by a scheduled
            // action and not overwritten during ticket display.
            LoadState();

            // just open profile popup if there's no credentials
            if (string.IsNullOrEmpty(_database.GetLocale()) && (!GlobalState.Settings.NoAuthenticationMode || !GlobalState.Settings.DevMode)) {
                // Opens when the database value from GetLocale is empty, unless
                // NoAuthenticationMode and DevMode are both enabled.
                OpenProfilePopup();
            }

            CheckForUpdate();
        }

        /// <summary>
        /// Refreshes token usage for the stored user value; it is skipped when services are
        /// missing, when no-authentication dev mode is active, or when that value is empty.
        /// </summary>
        private void PrimeProfileData() {
            if (_database == null || _UISynchronizer == null) {
                return;
            }

            if (GlobalState.Settings.NoAuthenticationMode && GlobalState.Settings.DevMode) {
                return;
            }

            string userGuid = _database.GetLocale();
            if (string.IsNullOrEmpty(userGuid)) {
                return;
            }

            _UISynchronizer.RefreshTokenUsageForSettings(userGuid, false, null);
        }

        #region GUI Helpers
        /// <summary>
        /// Element names come from StringTable; a name that is missing from the tree leaves its
        /// field null.
        /// </summary>
        private void AssignElementReferences() {
            _inputTextField = rootVisualElement.Q<TextField>(StringTable.ne());
            _submitButton = rootVisualElement.Q<Button>(StringTable.nF());
            _stopButton = rootVisualElement.Q<Button>(StringTable.nf());
            _chatLog = rootVisualElement.Q<ScrollView>(StringTable.nG());
            _profileButton = rootVisualElement.Q<Button>(StringTable.ng());
            _discordButton = rootVisualElement.Q<Button>(StringTable.nH());
            _settingsButton2 = rootVisualElement.Q<Button>(StringTable.nh());
            _jumpBackButton = rootVisualElement.Q<Button>(StringTable.nI());
            _loadOlderMessages = rootVisualElement.Q<Button>(StringTable.ni());
            _assetLibraryButton = rootVisualElement.Q<Button>(StringTable.nJ());
            _popupWrapper = new NimblePopupWrapper(rootVisualElement.Q<VisualElement>(StringTable.nj()));
        }

        private void SubscribeToEvents() {
            TicketEvents.OnTicketCreated += CreateNewTicket;
            TicketEvents.OnTicketDisplayStatusUpdate += TicketDisplayStatusUpdated;
            TicketEvents.OnTicketCleared += ClearTickets;
            TicketEvents.OnRefreshTicketProcessing += RefreshTicketProcessingRequested;
        }

        /// <summary>
        /// Binds each button to its handler; the value-changed callback keeps the submit button's
        /// enabled state matched to whether the input has non-blank text.
        /// </summary>
        private void AttachUIHooks() {
            _stopButton.clicked += CancelCurrentTask;
            _profileButton.clicked += OpenProfilePopup;
            _discordButton.clicked += PageNavigator.OpenDiscordPage;
            _discordButton.tooltip = GlobalState.Text33;
            _settingsButton2.clicked += OpenSettingsPopup;
            
            _submitButton.clicked += TrySendUserMessage;
            _jumpBackButton.clicked += JumpToBottom;
            _loadOlderMessages.clicked += LoadOlderMessages;
            _assetLibraryButton.clicked += OpenAssetLibrary;

            _inputTextField.RegisterValueChangedCallback(evt => {
                UpdateSubmitButtonEnabled();
            });
        }

        private void OpenAssetLibrary() {
            Logger.LogStatus(StringTable.nK(), 1);
            // The library container is created on first use and reused afterwards, but refreshed
            // each time it is opened.
            if (_assetLibraryContainer == null) {
                _assetLibraryContainer = new AssetLibraryContainer(this);
            }

            _assetLibraryContainer.RefreshLibrary();
            _assetLibraryContainer.style.flexGrow = 1f;
            _popupWrapper.Display(
                _assetLibraryContainer,
                StringTable.nk(),
                StringTable.nL(),
                new Vector2(24f, 90f)
            );
        }

        /// <summary>
        /// Since we're loading 5 at a time, if there are more tickets the button has to show to let the user load more tickets
        /// </summary>
        private void UpdateLoadOlderMessagesVisibility(int totalTicketCount) {
            // Compares against the dictionary, which also counts tickets added live. With 5 of 12
            // shown the button appears; with 12 of 12 it hides.
            var hasOlderMessages = _currentlyDisplayedTickets.Count < totalTicketCount;
            _loadOlderMessages.style.display = hasOlderMessages ? DisplayStyle.Flex : DisplayStyle.None;
        }

        /// <summary>
        /// Upon user command, shows 5 more tickets.
        ///
        /// The scroll offset is moved by the added content height so the view stays on the same messages.
        /// </summary>
        private void LoadOlderMessages() {
            // Worked example: the request count goes from 5 to 10. If the content height grows
            // from 1200 to 1800, the offset is raised by 600 so the messages that were in view
            // stay in view.
            List<Ticket> tickets = _database.GetTickets();

            // Store current scroll position and content height before loading
            var preLoadContentHeight = _chatLog.contentContainer.layout.height;
            var preLoadScrollOffset = _chatLog.scrollOffset.y;

            _currentlyDisplayedTicketsCount += TICKETS_LOADED_PER_BATCH;
            // Re-walks the newest tickets up to the new count; the ones already shown are skipped
            // by the dictionary guard, so only the older ones are inserted.
            DisplayTickets(tickets, _currentlyDisplayedTicketsCount);
            UpdateLoadOlderMessagesVisibility(tickets.Count);

            // Wait until the new content is laid out, then adjust
            _chatLog.schedule.Execute(AdjustScrollWheelPosition).ExecuteLater(20);

            // Runs 20 ms later through the scheduler, once the inserted elements have a measured
            // height.
            void AdjustScrollWheelPosition(){
                var postLoadContentHeight = _chatLog.contentContainer.layout.height;
                var heightChange = postLoadContentHeight - preLoadContentHeight;
                _chatLog.scrollOffset += new Vector2(0, heightChange);
                preLoadScrollOffset = _chatLog.scrollOffset.y;
            }
        }


        private void SetUpGenerativeServices(AssetPathManager fileUtils) {
            _generativeService = CreateGenerativeService(_database, fileUtils);
            _UISynchronizer = new ApiKeySynchronizer(_database);
            // The dispatcher receives the generative client, the database and this window, so it
            // must be rebuilt whenever the client is replaced.
            _ticketProcessingService = new AnimatorExport.TicketDispatcher(_generativeService, _database, this);
        }

        /// <summary>
        /// Resets the dispatcher and rebuilds the path manager and all three services so they pick
        /// up the current root path and the database values read at construction.
        /// </summary>
        internal void ReinitializeConfigBoundServices() {
            _ticketProcessingService.Reset();
            _fileUtils = new AssetPathManager(PathProvider.GetRootPath());
            SetUpGenerativeServices(_fileUtils);
        }

        private static IProcessingClient CreateGenerativeService(IProjectSession database, AssetPathManager fileUtils) {
            // The client captures the database's GetLocale and GetLastError values when created,
            // so later changes need ReinitializeConfigBoundServices.
            return new ApiClient(database.GetLocale(), database.GetLastError());
        }


        /// <summary>
        /// Displays the stored tickets and hands them to the ticket processing.
        /// </summary>
        private void LoadState() {
            List<Ticket> tickets = _database.GetTickets();

            _currentlyDisplayedTicketsCount = DEFAULT_DISPLAYED_MESSAGE_COUNT;
            // Tentatively tracks the latest ticket; the button update below keeps it only if it is
            // IN_PROGRESS, so a finished latest ticket leaves submit visible.
            _currentlyHandledTicket = tickets.Count > 0 ? tickets[^1] : null;
            DisplayTickets(tickets, _currentlyDisplayedTicketsCount);
            UpdateSubmitAndCancelButtons();
            UpdateLoadOlderMessagesVisibility(tickets.Count);

            // All stored tickets, not just the displayed ones, are passed to ticket processing
            // together with the dispatcher.
            Common.TicketProcessor.ProcessTickets(tickets, _ticketProcessingService);
        }

        /// <summary>
        /// Register an update callback to show/hide the button based on distance from bottom.
        /// </summary>
        private void SetupScrollView() {
            // Polls every 50 ms so the jump-back button follows both scrolling and content growth.
            _chatLog.schedule.Execute(() => UpdateJumpBackButton()).Every(50);
            // Scheduled without delay, so the saved scroll position is applied on the scheduler's
            // next pass rather than immediately.
            _chatLog.schedule.Execute(() => _chatLog.scrollOffset = new Vector2(0, _uiState.ScrollPosition));
        }


        #endregion

        /// <summary>
        /// Only the latest ticket decides: an empty list, or a latest status of NEW, DONE or ERROR,
        /// allows a submission; any other status blocks it.
        /// </summary>
        internal bool CanSubmitTicket() {
            List<Ticket> tickets = _database.GetTickets();
            if (tickets == null || tickets.Count == 0) {
                return true;
            }

            var latestTicket = tickets[^1];
            TicketStatus status = latestTicket.Status;
            return status == TicketStatus.NEW || status == TicketStatus.DONE || status == TicketStatus.ERROR;
        }

        private void TrySendUserMessage() {
            // The input is cleared only when a ticket was actually created; a rejected prompt
            // stays in the field for editing.
            if (TrySubmitUserPrompt(_inputTextField.text, null, _dragAndDropWrapper.GetTicketReferences, true)) {
                _inputTextField.Blur();
                _inputTextField.SetValueWithoutNotify(string.Empty);
            }
        }

        /// <summary>
        /// The validity check only gates submission; the prompt handed to SubmitTicket is the raw
        /// text, and an empty ticket reference list is substituted there for a null one.
        /// </summary>
        internal bool TrySubmitUserPrompt(string rawPrompt, TicketProcessingMode? processingModeOverride = null, List<TicketReference> ticketReferences = null, bool clearReferences = false) {
            if (!CanSubmitTicket()) {
                Logger.LogDetail(StringTable.nl());
                Logger.LogUnityInfo(StringTable.nM());
                return false;
            }

            if (!ValidateUserMessage(rawPrompt, out string cleanedString))
            {
                return false;
            }

            Logger.ClearLog();
            // An explicit override wins; otherwise ChatMode maps to CHAT and every other mode to
            // CREATE.
            TicketProcessingMode processingMode =
                processingModeOverride
                ?? (mode == NimbleEditorMode.ChatMode
                    ? TicketProcessingMode.CHAT
                    : TicketProcessingMode.CREATE);
            Ticket ticket = SubmitTicket(rawPrompt, processingMode, TicketMessageSource.User, ticketReferences, clearReferences);
            Logger.ResetLog();

            return ticket != null;
        }

        internal static bool TrySendAssistantMessageFromBackend(string assistantPrompt, TicketProcessingMode processingMode, Ticket seededTicket = null)
        {
            // Static entry point that uses the first open instance of this window; with no window
            // open it logs and returns false.
            ElvoLiaEditor window = Resources.FindObjectsOfTypeAll<ElvoLiaEditor>().FirstOrDefault();
            if (window == null)
            {
                Logger.LogNote(StringTable.nm());
                return false;
            }

            if (!window.CanSubmitTicket())
            {
                return false;
            }

            return window.SubmitTicket(
                assistantPrompt,
                processingMode,
                TicketMessageSource.Assistant,
                new List<TicketReference>(),
                false,
                seededTicket) != null;
        }

        /// <summary>
        /// Refuses to create a ticket while any stored ticket is IN_PROGRESS, even when the latest
        /// ticket is not the one in progress.
        /// </summary>
        private Ticket SubmitTicket(string rawPrompt, TicketProcessingMode processingMode, TicketMessageSource messageSource, List<TicketReference> ticketReferences, bool clearReferences, Ticket seededTicket = null) {
            List<Ticket> tickets = _database.GetTickets();
            if (tickets != null && tickets.Any((Ticket t) => t != null && t.Status == TicketStatus.IN_PROGRESS))
            {
                Logger.LogNote(StringTable.nN());
                Logger.LogUnityWarning(StringTable.nn());
                return null;
            }

            string userInput = rawPrompt ?? string.Empty;
            const int MaxPromptLength = 100000;
            // Prompts over 100000 characters are cut to that length; a 120000-character prompt
            // becomes 100000, and only user prompts trigger the warning.
            if (userInput.Length > MaxPromptLength)
            {
                if (messageSource == TicketMessageSource.User)
                    Logger.LogUnityWarning(string.Format(StringTable.nO(), userInput.Length, MaxPromptLength));
                userInput = userInput.Substring(0, MaxPromptLength);
            }

            if (userInput.Length == 0)
            {
                return null;
            }

            ticketReferences = ticketReferences ?? new List<TicketReference>();
            // A seeded ticket is used only for assistant messages, producing a follow-up ticket;
            // every other case builds a ticket from the given references.
            Ticket ticket = seededTicket != null && messageSource == TicketMessageSource.Assistant
                ? TicketFactory.CreateFollowUpTicket(userInput, _database, processingMode, seededTicket)
                : TicketFactory.CreateTicketFromReferences(userInput, ticketReferences, _database, processingMode, messageSource);
            // Raising the event first adds the chat log element through CreateNewTicket, and may
            // set the handled ticket, before the dispatcher and the database see the ticket.
            TicketEvents.RaiseTicketCreated(ticket);
            _ticketProcessingService.OnTicketUpdated(ticket);

            _database.AddTicket(ticket);
            _UISynchronizer.RefreshTokenUsage();

            // References are cleared only after the ticket has been created and stored, so a
            // rejected submission keeps them.
            if (clearReferences) {
                _dragAndDropWrapper.ClearAllReferences();
            }

            return ticket;
        }

        private void RemoveClientTicketById(string ticketId)
        {

        }

        /// <summary>
        /// Computes the elapsed seconds from the shared static timestamp; at 100.25 after 100.0
        /// subscribers receive 0.25.
        /// </summary>
        private void OnEditorUpdate() {
            var currentTime = EditorApplication.timeSinceStartup;
            var deltaTime = (float) (currentTime - _lastTime);
            _lastTime = currentTime;
            onUpdate?.Invoke(deltaTime);
        }

    }
}
