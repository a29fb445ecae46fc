/*
 * Shows one user input request in the chat log. Outside chat mode it types the request text out
 * word by word. It lays out selectable 3D previews for the request's reference options and adds
 * one preview for a model generated on demand. The view keeps no copy of the request: every call
 * looks it up again in the shared response wrapper by the stored request ID. ShowRequest builds
 * the previews, and RefreshOptionStates then brings selection, enabled state and the confirm
 * button in line with the current choice and the response's lock flag. Each change to the request
 * is saved by adding the response as a ticket to the project session.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using AnimatorExport;
using Localization;
using ElvoLia.Assets;
using ElvoLia.Tickets;
using TicketProcessing;
using UnityEngine.UIElements;

namespace ElvoLia.UI
{
    public class ElvoLiaUserRequestView : NimbleVisualElement, IDisposable
    {
        private ElvoLiaEditor ElvoLiaEditor;

        private ElvoLiaGenerated3DModelPreview Generated3DModelPreview;
        private CompleteNimbleResponseWrapper NimbleResponseWrapper;

        /// <summary>
        /// Collects frame time for the typewriter; each time it reaches _animationTime one word is
        /// typed, and any extra time carries over to the next tick.
        /// </summary>
        private float _typeTimer;

        protected override string UXML_FILE_PATH => StringTable.UserRequestViewUxml();


        public string RequestID => _requestID;

        /// <summary>
        /// Reference option previews keyed by QueryID; the keys are compared with the request's
        /// current choice to find the selected preview.
        /// </summary>
        private Dictionary<string, ElvoLia3DModelPreview> _3dModelPreviewDictionary = new();

        /// <summary>
        /// These properties query the cloned UXML tree on every access, so they work once the base
        /// constructor has cloned it.
        /// </summary>
        private VisualElement ResponseContainer => this.Q<VisualElement>(StringTable.ResponseContainerName());
        private Button ConfirmSelectionButton => this.Q<Button>(StringTable.ConfirmSelectionButtonName());

        private VisualElement Generated3DModelContainer => this.Q<VisualElement>(StringTable.Generated3DModelContainerName());

        private Label LoadedUserMessage => this.Q<Label>(StringTable.LoadedUserMessageName());
        private VisualElement PromptContainer => this.Q<VisualElement>(StringTable.PromptContainerName());
        /// <summary>
        /// Seconds between typed words: at 0.1 a 25-word prompt takes about 2.5 seconds before the
        /// prompt container appears.
        /// </summary>
        private float _animationTime = 0.1f;
        private readonly StringBuilder _typedText = new StringBuilder();

        private string _prompt;
        private string[] _words;
        /// <summary>
        /// Only increases, so each word of _words is appended once.
        /// </summary>
        private int _currentWordIndex;

        /// <summary>
        /// _typingComplete is set for non-chat prompts; _typingCompleteCancel makes the prompt
        /// container reveal happen only once.
        /// </summary>
        private bool _typingComplete;
        private bool _typingCompleteCancel;
        /// <summary>
        /// Set by ForceHide; it keeps the confirm button hidden and stops RefreshOptionStates from
        /// changing the button's enabled state.
        /// </summary>
        private bool _isDone;
        private bool _creditsMessageShown;
        private string _requestID;

        internal bool IsInputLocked() => NimbleResponseWrapper.Response().UserInputRequestsLocked;
        
        internal ElvoLiaUserRequestView(ElvoLiaEditor editor, string requestID, CompleteNimbleResponseWrapper nimbleResponseWrapper, bool isChat) : base(editor)
        {
            _requestID = requestID;
            NimbleResponseWrapper = nimbleResponseWrapper;
            ElvoLiaEditor = editor;

            // Placeholder text, replaced by ShowRequest in chat mode or by the first typed word
            // otherwise.
            LoadedUserMessage.text = $"If you don't see this message, ElvoLia did not load correctly on your machine. Please try again. If the issue persists, contact us at support@helpdesk.example or discord.";
            // Starts disabled; RefreshOptionStates enables it once a choice exists.
            ConfirmSelectionButton.SetEnabled(false);
            ConfirmSelectionButton.text = isChat ? "Done" : "Confirm Selection";
        }

        /// <summary>
        /// A missing wrapper or response counts as no support; otherwise generation is allowed only
        /// while user input requests are unlocked.
        /// </summary>
        private bool ProfileSupportsGeneration()
        {
            if (NimbleResponseWrapper == null || NimbleResponseWrapper.Response() == null) return false;

            return NimbleResponseWrapper.Response().UserInputRequestsLocked == false;
        }

        /// <summary>
        /// Reads the subscription from the project session. Any non-blank value that contains the
        /// premium keyword, compared case-insensitively, counts as premium. A missing session or
        /// subscription becomes an empty string and so gives false. _creditsMessageShown is set on
        /// the first non-premium check and cleared when premium is seen.
        /// </summary>
        private bool UserCanGenerateOrDownload()
        {
            var subscriptionData = ((IProjectSession)ProjectDatabase.ClearState())?.GetSubscription();
            string subscription = subscriptionData?.Subscription ?? string.Empty;

            string normalized = subscription.Trim();

            bool isPremium =
                !string.IsNullOrWhiteSpace(normalized)
                && normalized.IndexOf(StringTable.PremiumTierKeyword(), StringComparison.OrdinalIgnoreCase) >= 0;

            if (!isPremium)
            {
                if (!_creditsMessageShown)
                {
                    _creditsMessageShown = true;
                }
            }
            else
            {
                _creditsMessageShown = false;
            }
            return isPremium;
        }

        /// <summary>
        /// Access starts from the lock state. The subscription is checked only while a generated
        /// preview exists without a model id, so a model that is already generated stays usable
        /// without premium. The result also sets the generated preview's enabled state.
        /// </summary>
        private bool HandleProfileAndAccess()
        {
            bool access = ProfileSupportsGeneration();

            if (Generated3DModelPreview != null && string.IsNullOrEmpty(Generated3DModelPreview.CurrentModelId) && access)
            {
                access = UserCanGenerateOrDownload();
            }

            Generated3DModelPreview?.SetEnabledState(access);
            return access;
        }
        internal bool RefreshPreviewState()
        {
            return HandleProfileAndAccess();
        }

        /// <summary>
        /// Creates the generated preview at most once per view, using the generated option's id and
        /// thumbnail. Access is applied and the busy state is set from an earlier failed generation
        /// before the preview is added to its container.
        /// </summary>
        private void TryCreateDownLoadableModelPreview()
        {
            var request = NimbleResponseWrapper.Request(_requestID);
            if (Generated3DModelPreview != null || request == null) return;
            Generated3DModelPreview = new ElvoLiaGenerated3DModelPreview(request.generatedOption.Id, ElvoLiaEditor, this, request.generatedOption.SignedThumbnailUrl);
            
            HandleProfileAndAccess();
            Generated3DModelPreview.SetBusy(request.generationFailed);
            Generated3DModelContainer.Add(Generated3DModelPreview);
        }

        /// <summary>
        /// Proceeds only when the request exists, access is granted, a generated preview exists,
        /// input is unlocked, generation was not requested before, and the generated option has no
        /// id yet. On success the preview shows the new model; on failure or exception the request
        /// is marked failed, saved, and the preview is shown busy.
        /// </summary>
        protected internal async void TryGenerateNewModel()
        {
            var request = NimbleResponseWrapper.Request(_requestID);
            if (request == null) return;

            if (!HandleProfileAndAccess() || Generated3DModelPreview == null) return;
            if (NimbleResponseWrapper.Response().UserInputRequestsLocked) return;
            if (request.generationRequested) return;
            if (string.IsNullOrEmpty(request.generatedOption.Id))
            {
                // The flag is set and saved before the await, so a second call during generation
                // returns early; it stays set after a failure too.
                request.generationRequested = true;
                request.generationFailed = false;
                ((IProjectSession)ProjectDatabase.ClearState()).AddTicket(NimbleResponseWrapper.Response());
                Generated3DModelPreview.SetBusy(false);
                Generated3DModelPreview.SetLoading(true);
                bool success = false;
                try
                {
                    // An exception is only logged; success then stays false and the failure branch
                    // runs.
                    success = await Generate_3D_Legacy_Model();
                }
                catch (Exception e)
                {
                    Logger.LogDetail($"Generation failed: {e.Message}");
                }

                if (success)
                {
                    // The request is read from the wrapper again after the await; if it is gone,
                    // only the loading state is cleared.
                    request = NimbleResponseWrapper.Request(_requestID);
                    if (request == null)
                    {
                        Generated3DModelPreview.SetLoading(false);
                        return;
                    }

                    request.generationFailed = false;
                    ((IProjectSession)ProjectDatabase.ClearState()).AddTicket(NimbleResponseWrapper.Response());
                    Generated3DModelPreview.SetModel(request.generatedOption.Id,
                        request.generatedOption.SignedThumbnailUrl);
                }
                else
                {
                    request.generationFailed = true;
                    ((IProjectSession)ProjectDatabase.ClearState()).AddTicket(NimbleResponseWrapper.Response());
                    Generated3DModelPreview.SetBusy(true);
                    Generated3DModelPreview.SetLoading(false);
                }
            }
        }

        /// <summary>
        /// Sends the target description to the mesh service and returns false when the description
        /// is empty or either signed URL comes back blank. On success it creates the generated
        /// option if it is missing and gives it a query ID built from a new GUID when it has none.
        /// It then copies the name, description, character flag, asset and file types and both URLs
        /// into the option and saves the response as a ticket.
        /// </summary>
        private async Task<bool> Generate_3D_Legacy_Model()
        {
            var request = NimbleResponseWrapper.Request(_requestID);
            if (string.IsNullOrEmpty(request.targetDescription))
            {
                Logger.LogDetail("Message is null");
                return false;
            }

            var meshRequest = new MeshRequest(request.targetDescription, request.targetIsCharacter);
            var response = await ElvoLiaEditor.GenerativeService.GenerateMesh(NimbleResponseWrapper.Response(), meshRequest, request.targetName);

            Logger.LogFlagged("Completed Mesh Request: " + response.SignedAssetUrl + " " + response.SignedThumbnailUrl + " " + "queryID", false);

            if (string.IsNullOrWhiteSpace(response.SignedAssetUrl) || string.IsNullOrWhiteSpace(response.SignedThumbnailUrl))
            {
                Logger.LogDetail("The natural language description is likely too vague.");
                return false;
            }

            if (request.generatedOption == null)
            {
                request.generatedOption = new NimbleAsset(request.targetName, request.targetDescription, StringTable.ModelAssetType(), request.targetIsCharacter, false);
            }

            if (string.IsNullOrWhiteSpace(request.generatedOption.QueryID))
            {
                request.generatedOption.QueryID = string.Format(StringTable.GetString3133(), Guid.NewGuid());
            }

            request.generatedOption.Name = request.targetName;
            request.generatedOption.QueryDescription = request.targetDescription;
            request.generatedOption.IsCharacter = request.targetIsCharacter;
            request.generatedOption.AssetType = StringTable.ModelAssetType();
            request.generatedOption.FileType = StringTable.ModelFileType();
            request.generatedOption.SignedAssetUrl = response.SignedAssetUrl;
            request.generatedOption.SignedThumbnailUrl = response.SignedThumbnailUrl;
            // The plain thumbnail URL is set to the signed thumbnail URL as well.
            request.generatedOption.ThumbnailUrl = response.SignedThumbnailUrl;

            ((IProjectSession)ProjectDatabase.ClearState()).AddTicket(NimbleResponseWrapper.Response());

            return true;
        }


        /// <summary>
        /// Gives "name: description" when both are non-blank after trimming, otherwise whichever
        /// one is set, otherwise the raw request text or empty. For example, name "Chair" and
        /// description " wooden " give "Chair: wooden".
        /// </summary>
        static string BuildMessageFromPrompt(NimbleUserInputRequest prompt)
        {
            if (prompt == null) return string.Empty;

            string name = prompt.targetName?.Trim();
            string description = prompt.targetDescription?.Trim();

            if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(description)) return $"{name}: {description}";
            if (!string.IsNullOrWhiteSpace(description)) return description;
            if (!string.IsNullOrWhiteSpace(name)) return name;
            return prompt.requestText ?? string.Empty;
        }
        
        #region 3D Previews
        
        internal void SetSubmitAction(System.Action action)
        {
            // Each call adds another click handler; none are removed here.
            ConfirmSelectionButton.clicked += action;
        }

        internal bool HasCurrentChoice()
        {
            var request = NimbleResponseWrapper.Request(_requestID);
            if (request == null || string.IsNullOrEmpty(request.currentChoice)) return false;
            return true;
        }

        /// <summary>
        /// Expects the request to exist. It returns false with no changes when no choice is stored.
        /// Otherwise it syncs the option states and shows the confirm button only while input is
        /// unlocked.
        /// </summary>
        internal bool ShowIfChoiceMade()
        {
            if (string.IsNullOrEmpty(NimbleResponseWrapper.Request(_requestID).currentChoice)) return false;
            RefreshOptionStates();
            ConfirmSelectionButton.style.display = NimbleResponseWrapper.Response().UserInputRequestsLocked == false ? DisplayStyle.Flex : DisplayStyle.None;
            return true;
        }

        /// <summary>
        /// Clears every selection, then selects the reference preview whose key matches the current
        /// choice, or else the generated preview whose model id matches it.
        /// </summary>
        internal void RefreshOptionStates()
        {
            var request = NimbleResponseWrapper.Request(_requestID);
            HandleProfileAndAccess();

            // Both a non-success status and the lock flag are needed here; a locked but successful
            // response keeps its choice, while a failed locked one leaves nothing selected.
            bool isLocked = NimbleResponseWrapper.Response().Status != APIResponseStatus.Success && NimbleResponseWrapper.Response().UserInputRequestsLocked;
            string currentChoice = isLocked ? string.Empty : request.currentChoice;

            foreach (var preview in _3dModelPreviewDictionary.Values) preview.SetSelected(false);
            if (Generated3DModelPreview != null) Generated3DModelPreview.SetSelected(false);

            if (!string.IsNullOrEmpty(currentChoice))
            {
                if (_3dModelPreviewDictionary.ContainsKey(currentChoice)) _3dModelPreviewDictionary[currentChoice].SetSelected(true);
                else if (Generated3DModelPreview != null && Generated3DModelPreview.CurrentModelId == currentChoice) Generated3DModelPreview.SetSelected(true);
            }

            // With no choice the button stays disabled.
            if (!_isDone) ConfirmSelectionButton.SetEnabled(!string.IsNullOrEmpty(currentChoice));

            // Once input is locked, unchosen previews are disabled, and the chosen one stays
            // enabled but loses its selected class and its click handling, so the choice can no
            // longer change.
            if (NimbleResponseWrapper.Response().UserInputRequestsLocked)
            {
                foreach (var kv in _3dModelPreviewDictionary)
                {
                    if (isLocked || kv.Key != currentChoice)
                    {
                        kv.Value.SetEnabled(false);
                    }
                    else
                    {
                        kv.Value.GetToggleTarget().RemoveFromClassList(StringTable.SelectedOptionClass());
                        kv.Value.UnregisterToggle();
                    }
                }

                if (Generated3DModelPreview != null)
                {
                    if (isLocked || Generated3DModelPreview.CurrentModelId != currentChoice)
                    {
                        Generated3DModelPreview.SetEnabled(false);
                    }
                    else
                    {
                        Generated3DModelPreview.ClickArea.RemoveFromClassList(StringTable.SelectedOptionClass());
                        Generated3DModelPreview.UnbindClick();
                    }
                }
            }

            _refreshConfirmButtonVisibility();
        }
        
        /// <summary>
        /// Hidden after ForceHide or while input is locked, shown otherwise.
        /// </summary>
        private void _refreshConfirmButtonVisibility()
        {
            if (_isDone || NimbleResponseWrapper.Response().UserInputRequestsLocked)
            {
                ConfirmSelectionButton.style.display = DisplayStyle.None;
                return;
            }

            ConfirmSelectionButton.style.display = DisplayStyle.Flex;
        }

        internal void ForceHide()
        {
            _isDone = true;
            _refreshConfirmButtonVisibility();
        }

        /// <summary>
        /// In chat mode the text is shown at once and _words stays unset, so nothing is typed.
        /// Otherwise the prompt container is hidden and the text is split on spaces for the
        /// typewriter, dropping empty entries, so "a  b" gives two words. After either mode the
        /// previews are built and their states synced.
        /// </summary>
        internal void ShowRequest(NimbleUserInputRequest prompt, bool isChat)
        {
            if (isChat) LoadedUserMessage.text = prompt.requestText;
            else
            {
                PromptContainer.style.display = DisplayStyle.None;
                _prompt = prompt.requestText;
                if (_prompt != null && _prompt.Length > 0)
                    _words = _prompt.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                _typingComplete = true;
            }

            TryCreateDownLoadableModelPreview();
            CreateGenerated3DContainers();
            RefreshOptionStates();
        }

        #endregion

        #region 3D Create Containers

        /// <summary>
        /// Places one reference preview per option URL in rows of two, each row a horizontal
        /// container inside ResponseContainer. A new row is started right after each second
        /// preview, so four options give three rows, the last one empty. A QueryID already in the
        /// dictionary is logged and that preview is not added.
        /// </summary>
        private void CreateGenerated3DContainers()
        {
            var request = NimbleResponseWrapper.Request(_requestID);
            int maxPerRow = 0;

            VisualElement tempContainer = new VisualElement();
            tempContainer.style.flexDirection = FlexDirection.Row;
            ResponseContainer.Add(tempContainer);
            for (int i = 0; i < request.optionReferenceURLs.Count; i++)
            {
                maxPerRow++;

                ElvoLia3DModelPreview model =
                    new ElvoLia3DModelPreview(request.optionReferenceURLs[i].QueryID, ElvoLiaEditor, this, request.optionReferenceURLs[i].SignedThumbnailUrl);

                if (_3dModelPreviewDictionary.ContainsKey(request.optionReferenceURLs[i].QueryID))
                {
                    Logger.LogDetail($"Key: {request.optionReferenceURLs[i].QueryID} already exists in previews");
                }
                else
                {
                    _3dModelPreviewDictionary.Add(request.optionReferenceURLs[i].QueryID, model);
                    tempContainer.Add(model);
                    if (maxPerRow == 2)
                    {
                        maxPerRow = 0;
                        tempContainer = new VisualElement();
                        tempContainer.style.flexDirection = FlexDirection.Row;
                        ResponseContainer.Add(tempContainer);
                    }
                }
            }
        }

        #endregion

        #region typewriter

        protected override void OnUpdate(float deltaTime)
        {
            TrySendUserMessageToAudio(deltaTime);
        }

        /// <summary>
        /// Once the timer passes _animationTime it appends the next word, adds a separator before
        /// every word except the first, updates the label and resets the chat log scroll. With no
        /// words left, it shows the prompt container once if typing was marked complete.
        /// </summary>
        private void TrySendUserMessageToAudio(float deltaTime)
        {
            _typeTimer += deltaTime;

            if (_typeTimer >= _animationTime)
            {
                _typeTimer -= _animationTime;
                if (_words != null && _currentWordIndex < _words.Length)
                {
                    if (_currentWordIndex > 0)
                    {
                        _typedText.Append(StringTable.WordSeparator());
                    }

                    _typedText.Append(_words[_currentWordIndex]);
                    LoadedUserMessage.text = _typedText.ToString();
                    _currentWordIndex++;
                    ElvoLiaEditor.TryResetChatLogScroller();
                }
                else if (_typingComplete && !_typingCompleteCancel)
                {
                    _typingCompleteCancel = true;
                    PromptContainer.style.display = DisplayStyle.Flex;
                }
            }
        }

        #endregion

        public void Dispose()
        {
        }

        internal void SetCurrentChoice(string choice)
        {
            // The choice is stored through the wrapper under this view's request ID.
            NimbleResponseWrapper.UpdateRequestID(_requestID, choice);
        }
    }
}
