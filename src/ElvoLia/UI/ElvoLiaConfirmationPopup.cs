/*
 * Wraps a confirmation panel: Show sets the message and the yes and no callbacks and makes the
 * panel visible, and Hide clears them and hides it.
 */
using System;
using Localization;
using UnityEngine;
using UnityEngine.UIElements;

namespace ElvoLia.UI
{
    public class ElvoLiaConfirmationPopup
    {
        internal static readonly string noTicketsTooltip = StringTable.NoTicketsTooltip();

        private VisualElement _visualElementRoot;
        
        private Label _label => _visualElementRoot.Q<Label>("Confirmation-Label");
        private Button _yesButton => _visualElementRoot.Q<Button>("Yes-Button");
        private Button _noButton => _visualElementRoot.Q<Button>("No-Button");
        
        Action yesAction;
        Action noAction;
        
        public ElvoLiaConfirmationPopup(VisualElement root)
        {
            _visualElementRoot = root;
            
            _yesButton.clicked += OnYes;
            _noButton.clicked += OnNo;
        }

        /// <summary>
        /// Each call replaces the previous callbacks.
        /// </summary>
        internal void Show(string message, Action yes, Action no)
        {
            _visualElementRoot.style.display = DisplayStyle.Flex;
            _label.text = message;
            
            noAction = no;
            yesAction = yes;
        }
        
        internal void Hide()
        {
            _label.text = string.Empty;
            
            noAction = null;
            yesAction = null;
            _visualElementRoot.style.display = DisplayStyle.None;
        }

        void OnNo()
        {
            // The callback is copied because Hide clears it; it then runs on a later scheduler
            // tick, after the panel is hidden.
            var noActionCopy = noAction;
            
            Hide();

            _visualElementRoot.schedule.Execute(() =>
            {
                noActionCopy?.Invoke();
            });
        }

        void OnYes()
        {
            // Yes does not hide the panel; the yes callback must call Hide itself.
            yesAction?.Invoke();
        }
    }
}
