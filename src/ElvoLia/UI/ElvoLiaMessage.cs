/*
 * Displays one ticket's reply in the chat log. It holds a work-status line with a running timer,
 * an initial response and a closure response, plus like, dislike and copy buttons. Each response
 * can be shown at once or streamed word by word. OnUpdate adds each frame's delta to the working
 * time and passes it to UpdateStreamedText, which appends a batch of words to each label once per
 * tick of the fade duration. The Set/Append methods seed or reset the per-label streaming state
 * that the tick loop consumes. RefreshTextVisibility recomputes which containers show from the
 * ticket's mode, prompt evaluation and status, and from whether any content has arrived.
 */
using AnimatorExport;
using App.AssetPaths;
using Localization;
using ElvoLia.Tickets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TicketProcessing;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

namespace ElvoLia.UI
{
    public class ElvoLiaMessage : NimbleVisualElement
    {
        protected override string UXML_FILE_PATH => StringTable.MessageUxmlPath();

        private const string WORK_STATUS = "WorkStatus";

        private const string FILL = "Fill";

        /// <summary>
        /// The status label and fill bar are looked up once in the constructor and cached, while
        /// the properties below run their query again on every access.
        /// </summary>
        Label _workStatusStatement;
        VisualElement PendingContainer => this.Q<VisualElement>(StringTable.PendingContainerName());
        VisualElement BlankCover => this.Q<VisualElement>(StringTable.BlankCoverName());
        Button LikeButton => this.Q<Button>(StringTable.LikeButtonName());
        Button DislikeButton => this.Q<Button>(StringTable.DislikeButtonName());
        Button CopyButton => this.Q<Button>(StringTable.CopyButtonName());
        Label InitialResponseLabel => this.Q<Label>(StringTable.InitialResponseLabelName());
        Label ClosureResponseLabel => this.Q<Label>(StringTable.ClosureResponseLabelName());
        VisualElement ReviewContainer => this.Q<VisualElement>(StringTable.ReviewContainerName());
        internal VisualElement HeaderContainer => this.Q<VisualElement>(StringTable.HeaderContainerName());
        internal VisualElement ChatActions => this.Q<VisualElement>(StringTable.ChatActionsName());
        internal VisualElement ChatFooter => this.Q<VisualElement>(StringTable.ChatFooterName());
        private VisualElement _fillBar;
        /// <summary>
        /// Seconds accumulated over all OnUpdate calls since construction. It is shown truncated to
        /// whole seconds while in progress and becomes the initial response time when the ticket
        /// finishes.
        /// </summary>
        float _totalWorkingTime;
        /// <summary>
        /// Streaming state for the initial response. The builder holds the text shown so far, and
        /// the word array plus next index mark what remains. The display count is the number of
        /// words appended per tick. The pending-whitespace flag asks for a separator before the
        /// first streamed word when the base text doesn't end in whitespace.
        /// </summary>
        private readonly StringBuilder _initialResponseMessageStringBuilder = new();
        int _initialResponseMessageWordDisplayCount = 1;
        string[] _initialResponseMessageWordsToDisplay;
        int _initialResponseMessageNextWordIndex;
        bool _initialResponseMessagePendingWhitespace;
        /// <summary>
        /// Same streaming state for the closure response, which always starts from an empty builder
        /// and so has no pending-whitespace flag.
        /// </summary>
        private readonly StringBuilder _closureResponseMessageStringBuilder = new();
        int _closureResponseMessageWordDisplayCount = 1;
        /// <summary>
        /// Length of one streaming tick in seconds; at 0.1 the three-second cap in GetWordsPerTick
        /// allows about 30 ticks per message.
        /// </summary>
        private float _messageFadeDuration = 0.1f;
        string[] _closureResponseMessageWordsToDisplay;
        int _closureResponseMessageNextWordIndex;
        /// <summary>
        /// Time carried toward the next tick; the remainder after each tick is kept, so tick timing
        /// follows real time rather than frame count.
        /// </summary>
        private float _accumulatedFadeTime;
        Ticket _ticket;
        /// <summary>
        /// True while a non-blank closure response is set; it blocks later
        /// SetClosureResponseMessage calls unless replaceExisting is passed.
        /// </summary>
        bool _closureResponsePendingDisplay;
        /// <summary>
        /// Raised once any non-blank initial or closure text arrives and cleared only by ResetView;
        /// while false on an in-progress ticket the pending placeholder stays visible.
        /// </summary>
        bool _initialResponseMessageHasContent;
        PulseAnimation _trustScoreTween;

        /// <summary>
        /// Starts with both response labels and the review container hidden and empty.
        /// SetWorkStatus is then called with isWorking true, so the caller's statement replaces the
        /// default text without triggering the tween.
        /// </summary>
        internal ElvoLiaMessage(ElvoLiaEditor elvoLiaEditor, Ticket ticket, string initialStatement) : base(elvoLiaEditor)
        {
            _ticket = ticket;

            _workStatusStatement = this.Q<Label>(StringTable.WorkStatusLabelName());
            _fillBar = this.Q<VisualElement>(StringTable.FillBarName());
            BlankCover.Show(false);

            // This refresh runs before the explicit hides below, so the review container ends
            // hidden here even for a draft-collection ticket until the next refresh.
            RefreshTextVisibility();

            InitialResponseLabel.style.display = DisplayStyle.None;
            ClosureResponseLabel.style.display = DisplayStyle.None;
            ReviewContainer.style.display = DisplayStyle.None;

            InitialResponseLabel.text = string.Empty;
            ClosureResponseLabel.text = string.Empty;

            _workStatusStatement.text = StringTable.InitialWorkStatus();

            // Chat-mode tickets also hide one more named element and the chat action row.
            if (ticket.processingMode == TicketProcessingMode.CHAT)
            {
                this.Q<VisualElement>(StringTable.ChatModeHiddenElementName()).Show(false);
                ChatActions.Show(false);
            }

            SetWorkStatus(initialStatement, true);

            LikeButton.clicked += HandleLike;
            DislikeButton.clicked += HandleDislike;
            CopyButton.clicked += HandleCopyMessage;

            // Created once with fixed timing values. SetWorkStatus re-triggers it when work stops,
            // as do SetTicketFinished and SetClosureResponseMessage.
            _trustScoreTween = VisualElementExtensions.SayWithGlide(_workStatusStatement, 1.2f, 0.6f, 0.6f, 1f);

            RefreshLikeDislikeVisuals();

            // Detaching from the panel calls Dispose.
            RegisterCallback<DetachFromPanelEvent>(OnDetachFromPanel);
        }

        private void HandleCopyMessage()
        {
            // Copies the ticket's latest answer content, not the label text, so the full answer is
            // copied even while the label is still streaming; with no ticket or no answer the
            // clipboard gets an empty string.
            EditorGUIUtility.systemCopyBuffer = _ticket?.LatestAnswerContent ?? string.Empty;
        }

        /// <summary>
        /// Toggles the rating: pressing the already-selected button returns to NEUTRAL, pressing
        /// the other switches. For example, state LIKE plus a LIKE click gives NEUTRAL, and state
        /// LIKE plus a DISLIKE click gives DISLIKE.
        /// </summary>
        private void HandleLikeDislike(TicketLikeDislike likeDislike)
        {
            TicketProcessing.Logger.LogStatus(StringTable.LikeDislikeEventPrefix() + likeDislike.ToString(), 1);

            var previousLikeDislike = _ticket.likeDislikeState;
            var nextLikeDislike = previousLikeDislike == likeDislike && previousLikeDislike != TicketLikeDislike.NEUTRAL
                ? TicketLikeDislike.NEUTRAL
                : likeDislike;

            // Reached only when NEUTRAL is passed while already NEUTRAL; LIKE and DISLIKE clicks
            // always change the state.
            if (nextLikeDislike == previousLikeDislike)
            {
                RefreshLikeDislikeVisuals();
                return;
            }

            _ticket.likeDislikeState = nextLikeDislike;
            var ticketId = _ticket.ID;
            // The backend is told only when the ticket has a non-blank ID and fewer than 6 syncs
            // were made. The counter is bumped before the ticket goes to AddTicket, so changes
            // after the sixth stay local.
            var shouldSyncRating = !string.IsNullOrWhiteSpace(ticketId) && _ticket.likeDislikeBackendUpdateCount < 6;
            if (shouldSyncRating)
            {
                _ticket.likeDislikeBackendUpdateCount++;
            }

            ((IProjectSession)ProjectDatabase.ClearState()).AddTicket(_ticket);

            // Listeners are notified only after the ticket with its new state has been handed to
            // the session.
            TicketEvents.RaiseTicketLikeDislikeStateChanged(_ticket);
            RefreshLikeDislikeVisuals();
            if (shouldSyncRating)
            {
                // The network call comes last and is not awaited, so the local update and visuals
                // don't wait on it.
                FireAndForgetFeedbackSync(ticketId, nextLikeDislike);
            }
        }

        /// <summary>
        /// Runs the send on the thread pool and discards the task; an exception from the send is
        /// caught and logged with the ticket ID and message instead of propagating.
        /// </summary>
        private static void FireAndForgetFeedbackSync(string ticketId, TicketLikeDislike nextLikeDislike)
        {
            _ = Task.Run(async () =>
            {
                try
                {
                    TicketProcessing.Logger.LogFlagged($"{StringTable.GetString3156()}{ticketId}{StringTable.GetString3157()}", false);
                    await ApiClient.SendLikeDislikeAsync(ticketId, nextLikeDislike);
                }
                catch (Exception ex)
                {
                    TicketProcessing.Logger.LogDetail($"{StringTable.GetString3158()}{ticketId}{StringTable.ErrorMessageSeparator()}{ex.Message}");
                }
            });
        }

        /// <summary>
        /// Marks at most one button as selected, matching the stored state; a value outside the
        /// three cases leaves the classes untouched.
        /// </summary>
        private void RefreshLikeDislikeVisuals()
        {
            switch (_ticket.likeDislikeState)
            {
                case TicketLikeDislike.NEUTRAL:
                    LikeButton.RemoveFromClassList(StringTable.SelectedClassName());
                    DislikeButton.RemoveFromClassList(StringTable.SelectedClassName());
                    break;
                case TicketLikeDislike.DISLIKE:
                    DislikeButton.AddToClassList(StringTable.SelectedClassName());
                    LikeButton.RemoveFromClassList(StringTable.SelectedClassName());
                    break;
                case TicketLikeDislike.LIKE:
                    LikeButton.AddToClassList(StringTable.SelectedClassName());
                    DislikeButton.RemoveFromClassList(StringTable.SelectedClassName());
                    break;
            }
        }

        /// <summary>
        /// While work continues only the text changes; passing isWorking false also triggers the
        /// status tween.
        /// </summary>
        public void SetWorkStatus(string workStatus, bool isWorking)
        {
            _workStatusStatement.text = workStatus ?? string.Empty;
            if (isWorking)
            {
                return;
            }

            _trustScoreTween?.TriggerTween();
        }

        /// <summary>
        /// Replaces the whole initial response. Instant mode writes the text and clears the
        /// streaming state, which stops any running stream; otherwise the label is blanked and the
        /// text streams from an empty base. The content flag is only raised here, never lowered, so
        /// a blank message keeps an earlier true.
        /// </summary>
        public void SetInitialResponseMessage(string responseMessage, bool instant)
        {
            responseMessage ??= string.Empty;
            _initialResponseMessageHasContent = !string.IsNullOrWhiteSpace(responseMessage) || _initialResponseMessageHasContent;

            InitialResponseLabel.text = string.Empty;
            PendingContainer.Show(false);
            InitialResponseLabel.style.display = DisplayStyle.Flex;

            if (instant)
            {
                InitialResponseLabel.text = responseMessage;
                _initialResponseMessageWordsToDisplay = null;
                _initialResponseMessageNextWordIndex = 0;
                _initialResponseMessagePendingWhitespace = false;
            }
            else
            {
                StreamInitialResponseMessage(string.Empty, responseMessage);
            }

            RefreshTextVisibility();
        }

        /// <summary>
        /// Adds text after what the label currently shows, joined by the response separator when
        /// the label isn't blank. Blank input returns early, leaving visibility and streaming
        /// untouched.
        /// </summary>
        public void AppendInitialResponseMessage(string responseMessage, bool instant)
        {
            if (string.IsNullOrWhiteSpace(responseMessage))
            {
                return;
            }

            _initialResponseMessageHasContent = true;

            PendingContainer.Show(false);
            InitialResponseLabel.style.display = DisplayStyle.Flex;

            // The label's current text becomes the streaming base, so words from an earlier stream
            // that had not yet appeared are dropped.
            var existing = InitialResponseLabel.text;
            if (!string.IsNullOrWhiteSpace(existing))
            {
                existing += StringTable.ResponseSeparator();
            }

            if (instant)
            {
                InitialResponseLabel.text = existing + responseMessage;
                _initialResponseMessageWordsToDisplay = null;
                _initialResponseMessageNextWordIndex = 0;
                _initialResponseMessagePendingWhitespace = false;
            }
            else
            {
                StreamInitialResponseMessage(existing, responseMessage);
            }

            RefreshTextVisibility();

        }

        /// <summary>
        /// Null entries and blank contents are dropped and the rest trimmed. Non-multipart lists
        /// are joined and shown at once, and multipart lists show all but the last part instantly
        /// and stream the last. For example, multipart A, B, C shows A and B joined, then streams C
        /// after a separator.
        /// </summary>
        internal void SetResponseFromList(List<TextResponse> initialResponseMessages, bool isMultipartMessage)
        {
            var responses = initialResponseMessages?
                .Where(x => x is not null && !string.IsNullOrWhiteSpace(x.Content))
                .Select(x => x.Content.Trim())
                .ToList()
                ?? new List<string>();

            // With nothing left, the label is hidden and streaming stops, but the content flag and
            // placeholder are not recomputed.
            if (responses.Count == 0)
            {
                InitialResponseLabel.text = string.Empty;
                InitialResponseLabel.style.display = DisplayStyle.None;
                _initialResponseMessageWordsToDisplay = null;
                _initialResponseMessageNextWordIndex = 0;
                _initialResponseMessagePendingWhitespace = false;
                return;
            }

            // Non-multipart answers should show each line at once.
            if (!isMultipartMessage || responses.Count == 1)
            {
                if (isMultipartMessage && responses.Count == 1)
                {
                    // Multipart with only one payload still streams from empty base.
                    SetInitialResponseMessage(string.Empty, true);
                    AppendInitialResponseMessage(responses[0], instant: false);
                    return;
                }

                SetInitialResponseMessage(string.Join(StringTable.ResponseSeparator(), responses), true);
                return;
            }

            var precededResponses = string.Join(StringTable.ResponseSeparator(), responses.Take(responses.Count - 1));
            SetInitialResponseMessage(precededResponses, true);
            AppendInitialResponseMessage(responses[responses.Count - 1], instant: false);
        }

        /// <summary>
        /// Seeds the stream: the builder starts with baseText and the words come from splitting on
        /// spaces only, so tabs and newlines stay inside words. For example, base "Hi" and message
        /// "a  b" gives words [a, b] with a separator pending, producing Hi, separator, a,
        /// separator, b over the ticks.
        /// </summary>
        private void StreamInitialResponseMessage(string baseText, string responseMessage)
        {
            _initialResponseMessageStringBuilder.Clear();
            if (!string.IsNullOrEmpty(baseText))
            {
                _initialResponseMessageStringBuilder.Append(baseText);
            }

            // Pending only when base text exists and its last character is not whitespace.
            _initialResponseMessagePendingWhitespace = _initialResponseMessageStringBuilder.Length > 0 &&
                                                       !char.IsWhiteSpace(
                                                           _initialResponseMessageStringBuilder[_initialResponseMessageStringBuilder.Length - 1]);
            _initialResponseMessageWordsToDisplay = responseMessage.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            _initialResponseMessageNextWordIndex = 0;
            // Each tick appends this many words.
            _initialResponseMessageWordDisplayCount = GetWordsPerTick(_initialResponseMessageWordsToDisplay.Length, _messageFadeDuration);
        }

        /// <summary>
        /// A canceled ticket stops both streams where they are, leaving the partial text on screen,
        /// and gets the canceled status. Otherwise the first-response time is taken from the
        /// working timer if it isn't set yet, and later calls reuse the stored value.
        /// </summary>
        public void SetTicketFinished()
        {
            if (_ticket?.TicketDisplayData != null && _ticket.TicketDisplayData.WasCanceled)
            {
                _initialResponseMessageWordsToDisplay = null;
                _closureResponseMessageWordsToDisplay = null;
                _workStatusStatement.text = StringTable.CanceledStatus();
                _trustScoreTween?.TriggerTween();
                return;
            }

            // Zero is treated as unset; the time is truncated, so 12.7 seconds of work stores 12.
            if (_ticket.TicketDisplayData.InitialResponseTime == 0)
            {
                _ticket.TicketDisplayData.InitialResponseTime = (int)_totalWorkingTime;
            }

            _workStatusStatement.text = string.Format(StringTable.FinishedStatusFormat(), _ticket.TicketDisplayData.InitialResponseTime);
            _trustScoreTween?.TriggerTween();
        }

        /// <summary>
        /// Clears and hides both labels, drops all streaming state and clears both content flags,
        /// so a new closure response is accepted again. The work status, timer and rating are left
        /// as they are.
        /// </summary>
        internal void ResetView()
        {
            InitialResponseLabel.text = string.Empty;
            ClosureResponseLabel.text = string.Empty;
            InitialResponseLabel.style.display = DisplayStyle.None;
            ClosureResponseLabel.style.display = DisplayStyle.None;
            _initialResponseMessageStringBuilder.Clear();
            _initialResponseMessageWordsToDisplay = null;
            _initialResponseMessageNextWordIndex = 0;
            _initialResponseMessagePendingWhitespace = false;
            _closureResponseMessageStringBuilder.Clear();
            _closureResponseMessageWordsToDisplay = null;
            _closureResponseMessageNextWordIndex = 0;
            _initialResponseMessageHasContent = false;
            _closureResponsePendingDisplay = false;
            BlankCover.Show(false);
        }

        /// <summary>
        /// While a closure response is pending, further calls are ignored unless replaceExisting is
        /// true. A blank message clears and hides the label, and a non-blank one also marks the
        /// message as having content.
        /// </summary>
        public void SetClosureResponseMessage(string responseMessage, bool instant, bool replaceExisting = false)
        {
            responseMessage ??= string.Empty;
            if (_closureResponsePendingDisplay && !replaceExisting)
            {
                return;
            }

            _closureResponsePendingDisplay = !string.IsNullOrWhiteSpace(responseMessage);
            _initialResponseMessageHasContent = _closureResponsePendingDisplay || _initialResponseMessageHasContent;

            if (!_closureResponsePendingDisplay)
            {
                ClosureResponseLabel.text = string.Empty;
                ClosureResponseLabel.style.display = DisplayStyle.None;
                _closureResponseMessageWordsToDisplay = null;
                _closureResponseMessageNextWordIndex = 0;
                RefreshTextVisibility();
                return;
            }

            ClosureResponseLabel.style.display = DisplayStyle.Flex;
            if (instant)
            {
                ClosureResponseLabel.text = responseMessage;
                _closureResponseMessageWordsToDisplay = null;
                _closureResponseMessageNextWordIndex = 0;
            }
            else
            {
                _closureResponseMessageStringBuilder.Clear();
                // Splits on spaces like the initial response; the builder starts empty, so no
                // separator goes before the first word.
                _closureResponseMessageWordsToDisplay = responseMessage.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                _closureResponseMessageNextWordIndex = 0;
                _closureResponseMessageWordDisplayCount = GetWordsPerTick(_closureResponseMessageWordsToDisplay.Length, _messageFadeDuration);
                _elvoLiaEditor.TryResetChatLogScroller();
            }

            _trustScoreTween?.TriggerTween();
            RefreshTextVisibility();
        }

        private void AdvanceMessages(float deltaTime)
        {
            UpdateStreamedText(deltaTime);
        }

        /// <summary>
        /// Text advances in fixed ticks of _messageFadeDuration, at most one tick per call, with
        /// leftover time carried over. For example, with 0.1 s ticks a 0.25 s frame adds one batch
        /// and leaves 0.15 s, so the next call adds another.
        /// </summary>
        private void UpdateStreamedText(float deltaTime)
        {
            // The timer text is rewritten every frame only while the ticket is IN_PROGRESS.
            if (_ticket.Status == TicketStatus.IN_PROGRESS)
            {
                _workStatusStatement.text = string.Format(StringTable.WorkingStatusFormat(), (int)_totalWorkingTime);
            }
            _accumulatedFadeTime += deltaTime;
            if (_accumulatedFadeTime < _messageFadeDuration)
            {
                return;
            }
            _accumulatedFadeTime -= _messageFadeDuration;
            // Both streams advance in the same tick, each by its own words-per-tick count. A
            // separator goes before every word but the first, and before the first as well when
            // the base text needs one.
            if (_initialResponseMessageWordsToDisplay is not null && _initialResponseMessageNextWordIndex < _initialResponseMessageWordsToDisplay.Length)
            {
                for (int i = 0; i < _initialResponseMessageWordDisplayCount && _initialResponseMessageNextWordIndex < _initialResponseMessageWordsToDisplay.Length; i++)
                {
                    if (_initialResponseMessagePendingWhitespace || _initialResponseMessageNextWordIndex > 0)
                    {
                        _initialResponseMessageStringBuilder.Append(StringTable.WordSeparator());
                    }

                    _initialResponseMessagePendingWhitespace = false;
                    _initialResponseMessageStringBuilder.Append(_initialResponseMessageWordsToDisplay[_initialResponseMessageNextWordIndex]);
                    _initialResponseMessageNextWordIndex++;
                }

                InitialResponseLabel.text = _initialResponseMessageStringBuilder.ToString();
                _elvoLiaEditor.TryResetChatLogScroller();
            }

            if (_closureResponseMessageWordsToDisplay is not null && _closureResponseMessageNextWordIndex < _closureResponseMessageWordsToDisplay.Length)
            {
                for (int i = 0; i < _closureResponseMessageWordDisplayCount && _closureResponseMessageNextWordIndex < _closureResponseMessageWordsToDisplay.Length; i++)
                {
                    if (_closureResponseMessageNextWordIndex > 0)
                    {
                        _closureResponseMessageStringBuilder.Append(StringTable.WordSeparator());
                    }

                    _closureResponseMessageStringBuilder.Append(_closureResponseMessageWordsToDisplay[_closureResponseMessageNextWordIndex]);
                    _closureResponseMessageNextWordIndex++;
                }

                ClosureResponseLabel.text = _closureResponseMessageStringBuilder.ToString();
                _elvoLiaEditor.TryResetChatLogScroller();
            }
        }

        /// <summary>
        /// Spreads a message over at most three seconds of ticks. With 0.1 s ticks there are about
        /// 30, so 45 words give ceil(45/30) = 2 per tick and 10 words give 1. A tick of three
        /// seconds or more shows everything at once, and zero words returns 1.
        /// </summary>
        private static int GetWordsPerTick(int totalWords, float tickDuration)
        {
            if (totalWords <= 0)
            {
                return 1;
            }

            var ticksForThreeSecondsMax = 3.0f / tickDuration;
            if (ticksForThreeSecondsMax <= 1.0f)
            {
                return totalWords;
            }

            return Mathf.Max(1, Mathf.CeilToInt(totalWords / ticksForThreeSecondsMax));
        }

        /// <summary>
        /// Acts only for draft-collection tickets. It shows the pending container and fill bar and
        /// sets the bar's transition duration to the predicted time. The class swap is deferred by
        /// 1 ms so it lands in a later scheduler pass than the duration change and animates over
        /// it.
        /// </summary>
        public void SetFillGoal(float predictedDuration, string statusMessage)
        {
            if (!IsDraftCollectionTicket())
            {
                return;
            }

            PendingContainer.style.display = DisplayStyle.Flex;
            _fillBar.style.display = DisplayStyle.Flex;
            _fillBar.style.transitionDuration = new List<TimeValue>() { new TimeValue(predictedDuration, TimeUnit.Second) };
            _fillBar.schedule.Execute(new Action(WidthTo100)).StartingIn(1);
        }

        /// <summary>
        /// The timer advances every frame whatever the ticket status; the status line shows it only
        /// while IN_PROGRESS.
        /// </summary>
        protected override void OnUpdate(float deltaTime)
        {
            _totalWorkingTime += deltaTime;
            AdvanceMessages(deltaTime);
        }

        internal void EmptyHook()
        {
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Sets the cover's display directly; ResetView hides it again.
        /// </summary>
        internal void ShowPending()
        {
            BlankCover.style.display = DisplayStyle.Flex;
        }

        /// <summary>
        /// Takes the new ticket object only when the IDs match; a different ID is ignored, but
        /// visibility is still recomputed from the current ticket.
        /// </summary>
        internal void UpdateTicket(Ticket ticket)
        {
            if (ticket.ID == _ticket.ID)
            {
                _ticket = ticket;
            }

            RefreshTextVisibility();
        }

        /// <summary>
        /// A CREATE ticket whose prompt evaluation finished and was not chit-chat; this gates the
        /// review container, chat actions, footer and fill bar.
        /// </summary>
        private bool IsDraftCollectionTicket()
        {
            if (_ticket.processingMode != TicketProcessingMode.CREATE)
            {
                return false;
            }

            return _ticket.TicketDisplayData.PromptEvaluationComplete && !_ticket.TicketDisplayData.PromptEvaluationIsChitChat;
        }

        private void RefreshTextVisibility()
        {
            var isDraftCollectionTicket = IsDraftCollectionTicket();
            // The placeholder shows only while the ticket is in progress and no text has arrived.
            var showInitialPlaceholder = !_initialResponseMessageHasContent && _ticket is not null && _ticket.Status == TicketStatus.IN_PROGRESS;
            PendingContainer.style.display = showInitialPlaceholder ? DisplayStyle.Flex : DisplayStyle.None;
            // Every refresh hides the fill bar; only SetFillGoal shows it, so any later refresh
            // hides it again.
            _fillBar.style.display = DisplayStyle.None;
            ReviewContainer.style.display = isDraftCollectionTicket ? DisplayStyle.Flex : DisplayStyle.None;
            ChatActions.style.display = isDraftCollectionTicket ? DisplayStyle.Flex : DisplayStyle.None;
            ChatFooter.style.display = isDraftCollectionTicket ? DisplayStyle.Flex : DisplayStyle.None;
        }

        private void HandleLike()
        {
            HandleLikeDislike(TicketLikeDislike.LIKE);
        }

        private void HandleDislike()
        {
            HandleLikeDislike(TicketLikeDislike.DISLIKE);
        }

        private void OnDetachFromPanel(DetachFromPanelEvent evt)
        {
            Dispose();
        }

        private void WidthTo100()
        {
            _fillBar.RemoveFromClassList(StringTable.ProgressBarInactiveClassName());
            _fillBar.AddToClassList(StringTable.ProgressBarActiveClassName());
        }
    }
}
