/*
 * Displays the AI response to one ticket: a thinking timer, an expandable list of action elements,
 * and controls that run or undo the ticket's actions. The constructor wires buttons and subscribes
 * to ticket events, attaching to a panel adds a subscription to recorded undo-group changes, and
 * OnDetached removes all of these. Ticket events carrying the same ticket ID replace _ticket, then
 * LoadActionContainer, CheckForUndos and RefreshActions run in that order. RefreshUI caches
 * whether the ticket ID appears in the repository's filtered list, and that one-off flag gates the
 * submit button, the count label and every undo refresh. Action elements are built lazily, the
 * first time the list is shown expanded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AnimatorExport;
using App.AssetPaths;
using App.Config;
using Execution;
using TicketProcessing;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

namespace ElvoLia.UI
{
    public class ElvoLiaActionResult : NimbleVisualElement
    {
        protected override string UXML_FILE_PATH => PathUtils.P3dPreviewUIPath;
        
        private VisualElement _actionContainer => this.Q(Paths3DModel.ActionContainerName);

        private Button _closeButton => this.Q<Button>("Close-Button");
        private VisualElement _actionPanel => this.Q(Paths3DModel.ActionPanelName);
        
        private Button _actionTitleBar => this.Q<Button>(Paths3DModel.ActionTitleBarName);

        private VisualElement _actionOneOffs => this.Q(Paths3DModel.ActionOneOffsName);

        private VisualElement _thinkingContainer => this.Q(Paths3DModel.ThinkingContainerName);

        private Label _thinkingLabel => this.Q<Label>(Paths3DModel.ThinkingLabelName);

        /// <summary>
        /// Original captions of the two submit buttons, captured in the constructor so
        /// CheckForUndos can restore them each time it rewrites labels and tooltips.
        /// </summary>
        private string _submitAllActionsButtonTitle;
        private string _submitAllActionsButtonVerb;
        
        private Label _actionCountMessageLabel => this.Q<Label>("Action-Count-Message");

        private VisualElement _undoContainer => this.Q(Paths3DModel.UndoElementName);

        private Button _submitAllActionsButton => this.Q<Button>("Submit-All-Actions-Button");
        private Button _submitAllActionsButtonText => this.Q<Button>("Submit-All-Actions-Button-Text");

        /// <summary>
        /// Set by the first ShowTicket call; later calls return early.
        /// </summary>
        private bool _aiResponseIsActions;
        /// <summary>
        /// Starts true so OnUpdate counts seconds from construction until UpdateText stops the
        /// timer.
        /// </summary>
        private bool isThinking = true;
        private float secondsThinking;
        
        ElvoLiaConfirmationPopup elvoLiaConfirmationPopup;
        
        /// <summary>
        /// Maps action IDs to their elements; only the first element per ID is kept here and later
        /// marked completed.
        /// </summary>
        Dictionary<string, NimbleActionElementMax> _actionElements = new Dictionary<string, NimbleActionElementMax>();
        ElvoLia.Tickets.Ticket _ticket;
        IProjectSession _repo;
        AssetPathManager _llmTicketHandler;
        
        private Clickable _undoHitBox;

        private bool _actionsLoaded;
        
        /// <summary>
        /// Last undo group seen by CheckForUndos; a non-forced call with the same group does
        /// nothing.
        /// </summary>
        private int _lastRecordedUndoGroup = int.MinValue;
        private bool _subscribedToUndoSync;
        private IVisualElementScheduledItem _undoSyncSchedule;

        /// <summary>
        /// Last whole second written to the label; -1 makes the first frame always write, since the
        /// first whole second is 0.
        /// </summary>
        private int _secondsThinking = -1;
        private PulseAnimation _optionalAIDisplay;

        /// <summary>
        /// Used to show elvolia's response to a ticket.
        /// </summary>
        /// <param name="ticket">The ticket to display.</param>
        internal ElvoLiaActionResult(ElvoLiaEditor elvoLiaEditor, ElvoLiaConfirmationPopup elvoLiaConfirmationPopup,
            IProjectSession repository,
            AssetPathManager llmTicketHandler, ElvoLia.Tickets.Ticket ticket) : base(elvoLiaEditor)
        {
            _repo = repository;
            _llmTicketHandler = llmTicketHandler;
            this.elvoLiaConfirmationPopup = elvoLiaConfirmationPopup;

            // A click on the undo container calls OnActionHover.
            _undoHitBox = new Clickable(OnActionHover);
            _undoContainer.AddManipulator(_undoHitBox);
            
            _ticket = ticket;
            
            // The title bar and undo container stay hidden until ShowTicket runs.
            _actionTitleBar.Show(false);
            _undoContainer.Show(false);
            
            _actionContainer.style.display = DisplayStyle.None;

            // The close button schedules running the ticket's actions; both submit buttons run
            // ExecuteAllActions.
            _closeButton.clicked += OnMaybeExecuteActions;
            _submitAllActionsButton.clicked += ExecuteAllActions;
            _submitAllActionsButtonText.clicked += ExecuteAllActions;

            _submitAllActionsButtonTitle = _submitAllActionsButton.text;
            _submitAllActionsButtonVerb = _submitAllActionsButtonText.text;

            _actionTitleBar.clicked += OnClickActionPanelToggle;

            _optionalAIDisplay = new PulseAnimation(_thinkingLabel, 1.2f, 0.6f, 0.6f,1f);
            
            if(!isThinking)
                _optionalAIDisplay.StopDotAnimation();
            
            // These handlers are removed in OnDetached; the undo-group subscription waits for
            // AttachToPanelEvent so it exists only while attached.
            TicketEvents.OnTicketDisplayStatusUpdate += LeftPanelUpdate;
            TicketEvents.OnTicketDisplayStatusUpdate += SaveActionResultIsOneOff;
            TicketEvents.OnTicketActionsGenerated += ActionExecuted;
            RegisterCallback<AttachToPanelEvent>(AttachToPanelEventHandler);

            // ShowAll reads the ticket's stored expanded state, so a ticket saved as expanded
            // builds its action elements immediately.
            ShowAll();
            RefreshUI();
            
            LeftPanelUpdate(_ticket);
            
            LoadActionContainer();
        }

        protected override void OnDetached(DetachFromPanelEvent evt)
        {
            TicketEvents.OnTicketDisplayStatusUpdate -= LeftPanelUpdate;
            TicketEvents.OnTicketDisplayStatusUpdate -= SaveActionResultIsOneOff;
            TicketEvents.OnTicketActionsGenerated -= ActionExecuted;
            UnsubscribeFromUndoSync();
            
            base.OnDetached(evt);
        }

        internal void ShowTicket(ElvoLia.Tickets.Ticket ticket, bool response)
        {
            // Only the first call has effect; it switches the view to show actions and the undo
            // container.
            if (_aiResponseIsActions)
            {
                return;
            }
            
            _aiResponseIsActions = true;
            
            _ticket = ticket;
            
            _undoContainer.Show(true);
            _actionTitleBar.Show(true);
            
            // More than one action gives the plural caption; one or zero gives the singular.
            _closeButton.text = ticket.Actions.Count > 1 ? "Actions" : "Action";
            
            LoadActionContainer();
            
            CheckForUndos(true);
            
            RefreshActions();
            
            ShowAll();
        }

        void AddNewActionToActionResult(List<ElvoLia.Tickets.NimbleAction> actions)
        {

            foreach (ElvoLia.Tickets.NimbleAction action in actions)
            {
                NimbleActionElementMax actionVisual = new NimbleActionElementMax(_elvoLiaEditor, action);
                // The element is added to the panel before the duplicate check, so a repeated
                // action ID still appears visually but is not tracked in the dictionary.
                _actionPanel.Add(actionVisual);

                if (_actionElements.ContainsKey(action.actionId))
                {
                    TicketProcessing.Logger.LogNote($"Action {action.actionId} already exists in action result.");
                    continue;
                }
                
                _actionElements.Add(action.actionId, actionVisual);
            }
        }
        
        void ActionExecuted(ElvoLia.Tickets.Ticket ticket)
        {
            // Events for other tickets are ignored; ID equality decides, not reference equality.
            if (ticket.ID != _ticket.ID)
                return;
            
            _ticket = ticket;
            LoadActionContainer();
            CheckForUndos(true);
            
            RefreshActions();
        }

        void RefreshActions()
        {
            // All executed means the ticket flag is set, or the list is non-empty and every entry
            // is non-null and executed; a null or empty list counts only when the ticket flag is
            // set.
            bool allExecuted = _ticket.HasExecuted ||
                               (_ticket.Actions != null && _ticket.Actions.Count > 0 &&
                                _ticket.Actions.All(action => action != null && action.HasExecuted));

            // Elements exist only after AddAutoExecutionsToActionContainer, so completion marks
            // wait until then.
            if (allExecuted && _actionsLoaded)
            {
                foreach (NimbleActionElementMax actionElement in _actionElements.Values)
                {
                    actionElement.MarkActionAsCompleted();
                }
            }

            RefreshUI();
            LeftPanelUpdate(_ticket);
        }

        void RefreshUI()
        {
            // CheckForUndos and OnUndoRedoPerformed read this cached flag, so it must be refreshed
            // here before CheckForUndos runs below.
            bool show = ShowActionOneOffContainer();
            _isActionResultOneOff = show;
            
            _submitAllActionsButton.Show(show);
            _actionCountMessageLabel.Show(show);
            // The AI display container shows exactly when the one-off controls are hidden.
            this.Q(Paths3DModel.AIDisplayContainer).Show(!show);
            _actionOneOffs.Show(show);

            if (show)
            {
                CheckForUndos(true);
            }
        }
        /// <summary>
        /// Same handling as ActionExecuted, subscribed to the display-status event instead.
        /// </summary>
        void SaveActionResultIsOneOff(ElvoLia.Tickets.Ticket ticket)
        {
            if (ticket.ID != _ticket.ID)
                return;
            
            _ticket = ticket;
            LoadActionContainer();
            CheckForUndos(true);
            
            RefreshActions();
        }

        #region Actions Button Show Or Hide

        private void ExecuteAllActions()
        {
            // Outside one-off mode the submit buttons do nothing.
            if (!ShowActionOneOffContainer())
            {
                return;
            }

            // Blocks running actions while the editor is in play mode.
            if (Application.isPlaying)
            {
                TicketProcessing.Logger.LogUnityInfo("Cannot execute actions while not in edit mode.");
                return;
            }
            
            // With ten or more actions this only opens the confirmation popup, yet the element
            // resets and UI refresh below still run straight away.
            MaybeExecuteAllActions();

            foreach (NimbleActionElementMax actionElement in _actionElements.Values)
            {
                actionElement.ResetState();
            }
            
            RefreshUI();
            CheckForUndos(true);
        }
        
        private void MaybeExecuteAllActions()
        {
            if (_ticket.ActionsWiped)
                return;
            
            int actionsCount = ActionCounter.OnlyCountActionsInLog(_ticket?.Actions, _repo);
            // Ten or more counted actions ask for confirmation first; yes closes the popup and runs
            // the actions, no closes the popup.
            if (actionsCount >= 10)
            {
                elvoLiaConfirmationPopup.Show($"Are you sure you want to run {actionsCount} actions? \n You will be charged for them.", () => { elvoLiaConfirmationPopup.Hide(); ExecuteActionsInTicket(); }, elvoLiaConfirmationPopup.Hide);
                return;
            }

            // Fewer than ten counted actions run without confirmation: 9 runs here, 10 opens the
            // popup.
            GameObjectLocator.ExecuteTicketActions(_ticket, _repo);
        }

        void LeftPanelUpdate(ElvoLia.Tickets.Ticket ticket)
        {
            // The state is read from _ticket; the parameter only lets this method serve as a
            // ticket event handler.
            bool actionsCanStillBeExecuted = _repo.GetTicketIdsFiltered(_llmTicketHandler).Contains(_ticket.ID);
            bool actionsCanBeUndone = _repo.GetTicketIds().Contains(_ticket.ID);
            
            // Enabled when actions are not wiped, the ticket is not in progress, and its ID is in
            // either the filtered or the full ticket list; this disables the container rather than
            // hiding it.
            bool showUndoElement = !_ticket.ActionsWiped && (_ticket.Status != ElvoLia.Tickets.TicketStatus.IN_PROGRESS && (actionsCanBeUndone || actionsCanStillBeExecuted));

            _undoContainer.SetEnabled(showUndoElement);
        }
           

        void OnClickActionPanelToggle()
        {
            // The expanded flag lives on the ticket's display data, so it survives rebuilding this
            // element.
            _ticket.TicketDisplayData.ExpandedActions = !_ticket.TicketDisplayData.ExpandedActions;

            ShowAll();
        }

        #endregion

        #region Fox Is Thinking

        protected override void OnUpdate(float deltaTime)
        {
            if (isThinking)
            {
                secondsThinking += deltaTime;
                
                // The label is rewritten only when the whole second changes: going from 2.97 to
                // 3.01 writes 3s once, not every frame.
                int currentSecond = (int)secondsThinking;
                if (currentSecond != _secondsThinking)
                {
                    _secondsThinking = currentSecond;
                    _thinkingLabel.text = $"Fox is thinking, {currentSecond}s";
                }
            }
            
            base.OnUpdate(deltaTime);
        }

        #endregion

        #region Actions Container Display Logic

        void LoadActionContainer()
        {
            if (_ticket == null)
            {
                return;
            }

            // A prompt still being evaluated, or one judged chit-chat, stops the timer and hides
            // the thinking row.
            if (!_ticket.TicketDisplayData.PromptEvaluationComplete || _ticket.TicketDisplayData.PromptEvaluationIsChitChat)
            {
                UpdateText();
                _thinkingContainer.style.display = DisplayStyle.None;

                return;
            }

            bool hasActions = _ticket.Actions != null && _ticket.Actions.Count > 0;
            
            // In progress with no actions yet: show the running timer and keep counting.
            if (_ticket.Status == ElvoLia.Tickets.TicketStatus.IN_PROGRESS && !hasActions)
            {
                _thinkingContainer.style.display = DisplayStyle.Flex;
                
                // secondsThinking is not reset, so counting resumes from its previous total.
                isThinking = true;

                _thinkingLabel.text = $"Fox is thinking, {(int)secondsThinking}s";
                return;
            }

            if (hasActions)
            {
                _thinkingContainer.style.display = DisplayStyle.Flex;

                // An ActionWaitTime of 0 means no time is stored yet. The first display records
                // the whole seconds spent thinking and saves the ticket, so later rebuilds show
                // the same figure. For example, 7.8 s of thinking with three actions stores 7 and
                // shows "Fox is giving 3 actions, 7s".
                int action = _ticket.TicketDisplayData.ActionWaitTime;

                if (action == 0)
                {
                    action = (int)secondsThinking;
                    _ticket.TicketDisplayData.ActionWaitTime = action; 
                    ((IProjectSession)ProjectDatabase.ClearState()).AddTicket(_ticket);
                }
                
                _thinkingLabel.text = $"Fox is giving {_ticket.Actions.Count} actions, {action}s";
                UpdateText();
                return;
            }

            // Finished with no actions: hide the thinking row and show the chit-chat option text.
            _thinkingContainer.style.display = DisplayStyle.None;
            UpdateText(NFStatics.OptionToChitChat);
        }

        private bool _isActionResultOneOff;

        void UpdateText(string message = null)
        {
            // Stops the timer and the pulse animation only once; a null or empty message leaves
            // the label text unchanged.
            if (isThinking)
            {
                isThinking = false;
                _optionalAIDisplay.StopDotAnimation();
            }

            if (!string.IsNullOrEmpty(message))
            {
                _thinkingLabel.text = message;
            }
        }
        #endregion

        private void OnActionHover()
        {
            // Acts only while the list is collapsed: in one-off mode it runs all actions,
            // otherwise it schedules RunAllActions.
            if (!_ticket.TicketDisplayData.ExpandedActions)
            {
                if (ShowActionOneOffContainer())
                {
                    ExecuteAllActions();
                    return;
                }

                OnMaybeExecuteActions();
            }
        }

        void AttachToPanelEventHandler(AttachToPanelEvent evt)
        {
            SubscribeToUndoSync();
        }

        private void DebouncedUpdateUndoState()
        {
            // The scheduled callback can fire after detaching, when there is no panel to update.
            if (panel == null)
            {
                return;
            }

            CheckForUndos(true);
        }

        private void ExecuteActionsInTicket()
        {
            GameObjectLocator.ExecuteTicketActions(_ticket, _repo);
        }

        private async void RunAllActions()
        {
            // async void: control returns to the scheduler at the await, and the undo labels
            // refresh once the run finishes.
            await ActionRunner.RunAsync(_repo, _ticket, _llmTicketHandler);

            CheckForUndos(true);
        }
        
        void OnMaybeExecuteActions()
        {
            // Defers the run to this element's scheduler instead of running it inside the click
            // handler.
            schedule.Execute(RunAllActions);
        }

        
        void SubscribeToUndoSync()
        {
            // The flag stops repeated attach events from adding the same handler twice.
            if (_subscribedToUndoSync)
                return;

            _subscribedToUndoSync = true;
            GameObjectLocator.RecordedUndoGroupsChanged += OnUndoRedoPerformed;
            CheckForUndos(true);
        }

        void UnsubscribeFromUndoSync()
        {
            if (!_subscribedToUndoSync)
                return;

            _subscribedToUndoSync = false;
            GameObjectLocator.RecordedUndoGroupsChanged -= OnUndoRedoPerformed;
        }

        void OnUndoRedoPerformed()
        {
            if ((panel == null))
            {
                return;
            }

            if (!_isActionResultOneOff)
            {
                return;
            }
            
            // Debounce: pausing the pending item and scheduling a new one 250 ms out collapses a
            // burst of undo changes into one CheckForUndos call after the last change.
            _undoSyncSchedule?.Pause();
            _undoSyncSchedule = schedule.Execute(DebouncedUpdateUndoState);
            _undoSyncSchedule.ExecuteLater(250);
        }

        void AddAutoExecutionsToActionContainer()
        {
            // Runs once; a null or empty action list leaves _actionsLoaded false, so a later
            // expansion can try again.
            if (_actionsLoaded)
            {
                return;
            }
            
            if (_ticket?.Actions == null || _ticket.Actions.Count == 0)
            {
                return;
            }

            AddNewActionToActionResult(_ticket.Actions);

            _actionsLoaded = true;
            RefreshActions();
        }
        
        //The css element for expanding all actions.
        void ShowAll()
        {
            _actionTitleBar.text =
                _ticket.TicketDisplayData.ExpandedActions
                    ? NFStatics.HideActionsMessage
                    : NFStatics.ViewActionsMessage;

            _actionContainer.Show(_ticket.TicketDisplayData.ExpandedActions);

            // Expanding builds the action elements on first use and moves the execute style class
            // from the undo container to the close and submit-text buttons; collapsing moves it
            // back.
            if (_ticket.TicketDisplayData.ExpandedActions)
            {
                AddAutoExecutionsToActionContainer();
                _undoContainer.RemoveFromClassList(NFStatics.ActionContainerExecute);
                _closeButton.AddToClassList(NFStatics.ActionContainerExecute);
                _submitAllActionsButtonText.AddToClassList(NFStatics.ActionContainerExecute);
            }
            else
            {
                _undoContainer.AddToClassList(NFStatics.ActionContainerExecute);
                _closeButton.RemoveFromClassList(NFStatics.ActionContainerExecute);
                _submitAllActionsButtonText.RemoveFromClassList(NFStatics.ActionContainerExecute);
            }
        }
        
        bool ShowActionOneOffContainer()
        {
            // With no handler, a fresh AssetPathManager at the root path supplies the filter.
            AssetPathManager pathManager = _llmTicketHandler ?? new AssetPathManager(PathProvider.GetRootPath());

            // One-off mode means the ticket ID is in the repository's filtered ticket list.
            if (!_repo.GetTicketIdsFiltered(pathManager).Contains(_ticket.ID))
            {
                return false;
            }

            return true;
        }
        
        void CheckForUndos(bool force = false)
        {
            // Does nothing outside one-off mode or once actions are wiped.
            if (!_isActionResultOneOff)
            {
                return;
            }

            if (_ticket.ActionsWiped)
            {
                return;
            }

            int currentGroup = Undo.GetCurrentGroup();
            // Without force, an unchanged undo group skips the update; every caller in this class
            // passes true.
            if (!force && currentGroup == _lastRecordedUndoGroup)
            {
                return;
            }

            _lastRecordedUndoGroup = currentGroup;

            // Captions are captured here if the constructor saw null text, then restored below.
            if (_submitAllActionsButtonTitle == null)
            {
                _submitAllActionsButtonTitle = _submitAllActionsButton.text;
            }

            if (_submitAllActionsButtonVerb == null)
            {
                _submitAllActionsButtonVerb = _submitAllActionsButtonText.text;
            }
            
            int actionCount = ActionCounter.OnlyCountActionsInLog(_ticket?.Actions, _repo);
            // Zero counted actions clears the label; otherwise it reads, for example, "Undo 3
            // actions".
            _actionCountMessageLabel.text =
                actionCount == 0 ? NFStatics.EmptyString : $"Undo {actionCount} actions";

            _submitAllActionsButton.text = _submitAllActionsButtonTitle;
            _submitAllActionsButtonText.text = _submitAllActionsButtonVerb;

            // The tooltip uses the singular word only for exactly one action; zero shows the
            // all-undone text instead.
            string actionPlural = actionCount == 1 ? NFStatics.Action : NFStatics.Actions;
            string tooltip =
                actionCount > 0 ? $"Undo {actionCount} {actionPlural}" : NFStatics.AllActionsUndone;

            _submitAllActionsButton.tooltip = tooltip;
            _submitAllActionsButtonText.tooltip = tooltip;
        }
    }
}
