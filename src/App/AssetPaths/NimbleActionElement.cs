/*
 * Builds editor rows that show an action and its ticket and run the action on click.
 * TicketActionElement clones its layout in the constructor, and Bind stores the action, ticket,
 * path context and session, then wires its buttons. The execute button's text and tooltip are then
 * recounted from in-scope tickets. While the element sits on a panel, the same recount runs on
 * every undo-group change. NimbleActionElementMax is a compact row whose highlight follows a
 * running flag and the action's HasExecuted.
 */
using System;
using App.Config;
using AnimatorExport;
using Execution;
using ElvoLia.Editor;
using ElvoLia.Interactors;
using ElvoLia.Tickets;
using ElvoLia.UI;
using UnityEditor;
using UnityEditor.UIElements;
using UnityEngine;
using UnityEngine.UIElements;
using Button = UnityEngine.UIElements.Button;
using Image = UnityEngine.UIElements.Image;

namespace App.AssetPaths
{
    /// <summary>
    /// Every child property re-queries the cloned tree by id on each access, so none of them
    /// resolves until the constructor has cloned the layout.
    /// </summary>
    internal class TicketActionElement : VisualElement
    {
        private Ticket ticket;
        private AssetPathManager resolvingContext;
        private IProjectSession iWorld;
        internal NimbleAction Action;
        /// <summary>
        /// Holds the button text as the layout first had it, so each refresh appends the count to
        /// the base text: "Execute" becomes "Execute (3)", and a later count of 1 gives "Execute
        /// (1)", not "Execute (3) (1)".
        /// </summary>
        private string buttonOriginalLabel = null;
        /// <summary>
        /// Attach and detach can repeat, and this flag keeps the static event down to one
        /// subscription.
        /// </summary>
        private bool isUndoCallbackRegistered = false;
        private VisualElement LoadingSpinner => this.Q<VisualElement>(EditorGUIDs.loadingActionId);
        private Label ObjectLabel => this.Q<Label>(EditorGUIDs.actionNameLabelId);
        private VisualElement IconDepiction => this.Q<VisualElement>(EditorGUIDs.actionIconId);
        private Button TargetIndicatorBtn => this.Q<Button>(EditorGUIDs.actionTargetIndicator);
        private Button ActionExecBtn => this.Q<Button>(EditorGUIDs.executeActionButton);
        private Button ExecuteBtn => this.Q<Button>(EditorGUIDs.executeBtnId);
        private VisualElement ActionContainer => this.Q<VisualElement>("actionContainer");
        
        internal TicketActionElement()
        {
            // Must run before anything else touches the query properties, which all search the
            // cloned tree.
            Resources.Load<VisualTreeAsset>(EditorGUIDs.actionUIGuid).CloneTree(this);
            
            RegisterCallback<AttachToPanelEvent>(this.OnAttachToPanel);
            RegisterCallback<DetachFromPanelEvent>(this.OnDetachFromPanel);
        }

        /// <summary>
        /// Sets up the action's UI
        /// </summary>
        internal void Bind(ElvoLiaConfirmationPopup popup, NimbleAction cAction, Ticket ticket,
            AssetPathManager ctx, IProjectSession world, Action OnActionExecFinished)
        {
            this.Action = cAction;
            this.ticket = ticket;
            this.resolvingContext = ctx;
            this.iWorld = world;

            this.TargetIndicatorBtn.text = PageNavigator.BuildActionLabel(cAction, ticket);
            this.ObjectLabel.text = cAction.label.actionVerb;
            PageNavigator.SetIcon(this.IconDepiction, cAction.label.outputIcon);
            
            this.ActionContainer.style.opacity = this.Action.HasExecuted ? 0.5f : 1.0f;
            
            // True only when Exe exists and IsEntryEmpty returns true for a tracker over this
            // ticket and ctx. The target indicator can only become visible inside this branch, and
            // only with a non-empty target id.
            bool nimbleExecMethodHasBinding = cAction.Exe != null && cAction.Exe.IsEntryEmpty(new TicketTracker(ticket, ctx));
            
            if(nimbleExecMethodHasBinding)
            {
                // Handlers are added with +=, so each call to Bind adds one more subscription.
                this.ActionExecBtn.clicked += OnActionExecBtnClicked(OnActionExecFinished); 
                
                if (! String.IsNullOrEmpty(this.Action.targetGameObjectId))
                {
                    this.TargetIndicatorBtn.AddToClassList("actionIndicatorVisible");
                    this.TargetIndicatorBtn.clicked += OnShowActionTargetObjInSceneHierachy();
                }
            }
            else
            {
                this.ActionExecBtn.style.display = DisplayStyle.None;
            }
            
            this.LoadingSpinner.style.display = PageNavigator.ToDisplayStyle(this.Action.IsLoading);

            this.RegisterExecuteBtn(OnActionExecFinished);
            this.RefreshActionButton();
        }

        private void RegisterExecuteBtn(Action OnActionExecutionFinished)
        {
            // A null Action or Exe makes the whole expression fall to false through ??, which
            // hides the button.
            bool canExecute = this.Action?.Exe?.IsAvailable(new TicketTracker(this.ticket, resolvingContext)) ?? false;

            if (canExecute)
            {
                this.ExecuteBtn.style.display = DisplayStyle.Flex;
                this.ExecuteBtn.clicked += OnExecClicked(OnActionExecutionFinished);
                this.RefreshActionButton();
            }
            else
            {
                this.ExecuteBtn.style.display = DisplayStyle.None;
            }
        }
        
        private void RefreshActionButton()
        {
            // Attaching to a panel triggers a refresh, which can come before Bind has set Action,
            // so both checks return early in that case.
            if (this.ExecuteBtn == null)
                return;
            
            if (this.Action == null)
                return;
            
            if (String.IsNullOrEmpty(buttonOriginalLabel))
            {
                buttonOriginalLabel = this.ExecuteBtn.text;
            }
            
            // Counts tickets in scope for this one action against the session. For example, 0
            // gives no suffix and the no-tickets tooltip, 1 gives " (1)" and "Affects 1 ticket",
            // and 3 gives "Affects 3 tickets".
            int tickets = ActionCounter.FilterOutAllTicketsOutOfScope(new[] { this.Action }, iWorld);

            string ticketsLabel = tickets > 0 ? " (" + tickets + ")" : string.Empty;
            this.ExecuteBtn.text = buttonOriginalLabel + ticketsLabel;

            string targetType = tickets == 1 ? "ticket" : "tickets";
            this.ExecuteBtn.tooltip = tickets > 0 ? ("Affects " + tickets + " " + targetType) : ElvoLiaConfirmationPopup.noTicketsTooltip;
        }
        
        private void RegisterUndoGroupListener()
        {
            if (isUndoCallbackRegistered)
                return;
            
            isUndoCallbackRegistered = true;
            // The event is static, so its delegate holds this element; unsubscribing on detach
            // releases it and stops refreshes of a detached row.
            GameObjectLocator.RecordedUndoGroupsChanged += OnUndoRedoPerformed;
            RefreshActionButton();
        }
        
        private void UnregisterUndoGroupListener()
        {
            if (!isUndoCallbackRegistered)
                return;
            
            isUndoCallbackRegistered = false;
            GameObjectLocator.RecordedUndoGroupsChanged -= OnUndoRedoPerformed;
        }
        
        private void OnUndoRedoPerformed()
        {
            RefreshActionButton();
        }
        
        public void SetLoading(bool isRunning)
        {
            this.LoadingSpinner.style.display = PageNavigator.ToDisplayStyle(isRunning);
        }

        /// <summary>
        /// Unlike SetLoading, this reads the state from Action, so Bind must have run first.
        /// </summary>
        public void RefreshLoading()
        {
            this.LoadingSpinner.style.display = PageNavigator.ToDisplayStyle(this.Action.IsLoading);
        }

        /// <summary>
        /// The target is looked up by id in the ticket's registry at click time, and the click does
        /// nothing if the lookup finds no object.
        /// </summary>
        private Action OnShowActionTargetObjInSceneHierachy()
        {
            return () =>
            {
                GameObject target = this.ticket.registry.FindGameObject(this.Action.targetGameObjectId);

                if (target == null) return;
                
                PageNavigator.SetEditorProperty(target);
            };
        }
        
        
        private Action OnExecClicked(Action OnActionExecFinished)
        {
            return () =>
            {
                NimbleAction execAction = this.Action;
                if (execAction.Exe == null)
                    return;
                
                // The count check below uses a fresh manager built from the root path, not the
                // context stored by Bind.
                AssetPathManager pathManager = new AssetPathManager(PathProvider.GetRootPath());
                
                // The checkpoint comes before anything that rebuilds or reloads the action.
                UndoCheckpoint.SafeCheckpoint();
                
                int status = execAction.Exe.GetEntryCount(new TicketTracker(this.ticket, pathManager));
                // Only these two status values lead to a rebuild. The spinner is shown here and is
                // hidden only through SetLoading or RefreshLoading.
                if(status == 2001 || status == 2002)     // should the action be rebuilt?
                {
                    execAction.RebuildActionData(this.ticket, this.iWorld);
                    this.LoadingSpinner.style.display = PageNavigator.ToDisplayStyle(true);
                }
                
                execAction.TryReloadActionFromCache();
                
                ElvoLia.Interactors.GenericSceneActions.TryRefreshScene();
                
                // The ticket is added to the session before the callback runs, so the callback
                // already sees it.
                this.iWorld.AddTicket(this.ticket);
                
                OnActionExecFinished();
            };
        }

        private Action OnActionExecBtnClicked(Action OnActionExecFinished)
        {
            return () => { };
        }

        /// <summary>
        /// Ties the undo listener to panel lifetime; the detach handler below undoes it.
        /// </summary>
        private void OnAttachToPanel(AttachToPanelEvent evt)
        {
            RegisterUndoGroupListener();
        }

        private void OnDetachFromPanel(DetachFromPanelEvent evt)
        {
            UnregisterUndoGroupListener();
        }
    }
}

namespace ElvoLia.UI
{
    /// <summary>
    /// The highlight shows while the row is marked running or once the bound action has executed.
    /// HasExecuted lives on the action object, so TicketActionElement also dims that action the
    /// next time it is bound.
    /// </summary>
    public class NimbleActionElementMax : NimbleVisualElement, IDisposable
    {
        protected override string UXML_FILE_PATH => EditorGUIDs.actionUI_Max_guid;

        private Label ObjectLabel => this.Q<Label>(EditorGUIDs.actionNameLabelId);
        private VisualElement IconDepiction => this.Q<VisualElement>(EditorGUIDs.actionIconId);
        private Button TargetIndicatorBtn => this.Q<Button>(EditorGUIDs.actionTargetIndicator);
        private VisualElement SelectedActionHighlight => this.Q<VisualElement>("selectedEntry");
        
        internal NimbleAction GetBoundAction => actionHolder;
            
        private NimbleAction actionHolder;
        private bool isRunning = false;
        
        internal NimbleActionElementMax(ElvoLiaEditor editor, NimbleAction action) : base(editor)
        {
            this.actionHolder = action;
            
            this.ObjectLabel.text = action.label.actionVerb;
            PageNavigator.SetIcon(this.IconDepiction, action.label.outputIcon);
            this.TargetIndicatorBtn.text = action.label.targetName;
            
            ToggleHighlight();
        }

        private void ToggleHighlight()
        {
            SelectedActionHighlight.Show(isRunning || actionHolder.HasExecuted);
        }
        
        public void MarkActionAsRunning()
        {
            isRunning = true;
            
            ToggleHighlight();
        }

        public void MarkActionAsCompleted()
        {
            // Written to the shared action, not to this element, so the executed state outlives
            // this row.
            actionHolder.HasExecuted = true;
            isRunning = false;
            
            ToggleHighlight();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Clears both the local running flag and the action's HasExecuted, which hides the
        /// highlight.
        /// </summary>
        internal void ResetState()
        {
            isRunning = false;
            actionHolder.HasExecuted = false;
            ToggleHighlight();
        }
    }   
}
