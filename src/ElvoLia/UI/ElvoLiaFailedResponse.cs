/*
 * Shows an error panel whose content depends on the message it receives. The constructor hides all
 * four action buttons and wires their click handlers. ShowFailure compares the message with three
 * DiagnosticLog texts. For a match it reveals one button, adds one class to the container and sets
 * both labels. Any other message gets a fourth variant. Handlers open a web page or URL, or show a
 * login popup through the editor's popup wrapper.
 */
using System;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;
using App.AssetPaths;
using Localization;
using TicketProcessing;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.UI
{
    public class ElvoLiaFailedResponse : NimbleVisualElement, IDisposable
    {
        protected override string UXML_FILE_PATH => StringTable.aBv();
        
        private Button _OkayButton => this.Q<Button>(StringTable.aBW());
        private Button _loginButton => this.Q<Button>(StringTable.aBw());
        
        private Button _buildPaymentButton => this.Q<Button>(StringTable.aBX());
        
        private Button _discordButton => this.Q<Button>(StringTable.aBx());
        private VisualElement _Container => this.Q(StringTable.aBY());
        private Label _label => this.Q<Label>(StringTable.aBy());
        private Label _statusLabel => this.Q<Label>(StringTable.aBZ());

        public ElvoLiaFailedResponse(ElvoLiaEditor elvoLiaEditor) : base(elvoLiaEditor)
        {
            Logger.LogStatus(StringTable.aBz(), 1);

            // All buttons start hidden, so ShowFailure reveals only the one for its branch.
            _OkayButton.style.display = DisplayStyle.None;
            _loginButton.style.display = DisplayStyle.None;
            _buildPaymentButton.style.display = DisplayStyle.None;
            _discordButton.style.display = DisplayStyle.None;

            // As wired, Okay runs _discordClicked, login runs _labelClicked, payment-build runs
            // _loginClicked and the Discord button runs _buildPaymentClicked.
            _OkayButton.clicked += _discordClicked;
            _loginButton.clicked += _labelClicked;
            _buildPaymentButton.clicked += _loginClicked;
            _discordButton.clicked += _buildPaymentClicked;

        }
        
        private void _loginClicked()
        {
            // Without an editor or popup wrapper there is nowhere to display the login popup, so
            // only a note is logged.
            if (_elvoLiaEditor == null || _elvoLiaEditor._popupWrapper == null) {
                Logger.LogNote(StringTable.abA());
                return;
            }
            
            // Use the popup wrapper to display the popup
            var loginPopUp = new ElvoLiaLoginPopupContent(_elvoLiaEditor);
            _elvoLiaEditor._popupWrapper.Display(loginPopUp, StringTable.na(), StringTable.nB());
            
        }
        
        private void _labelClicked()
        {
            PageNavigator.OpenUrl(GlobalState.Text03);
        }
        
        private void _discordClicked()
        {
            Logger.LogStatus(StringTable.aba(), 1);
            Application.OpenURL(GlobalState.Text06);
        }

        private void _buildPaymentClicked()
        {
            PageNavigator.OpenUrl(GlobalState.Text03);
        }

        /// <summary>
        /// Holds nothing to release.
        /// </summary>
        public void Dispose()
        {

        }

        internal void ShowFailure(string errorMessage)
        {
            // Each call only shows a button and adds a class. Nothing here hides buttons or
            // removes classes set by an earlier call on the same instance.
            Logger.LogStatus(StringTable.aBz() + errorMessage, 1);
            // Select which is the correct flow
            if(errorMessage == DiagnosticLog.LogText6)
            {
                Logger.LogStatus(StringTable.abB(), 1);
                _OkayButton.style.display = DisplayStyle.Flex;
                _Container.AddToClassList(StringTable.abb());
                _label.text = StringTable.abC();
                _statusLabel.text = DiagnosticLog.LogText6;
            }
            else if (errorMessage == DiagnosticLog.LogText5)
            {
                _buildPaymentButton.style.display = DisplayStyle.Flex;
                _Container.AddToClassList(StringTable.abc());
                _label.text = StringTable.abD();
                _statusLabel.text = DiagnosticLog.LogText5;
            }
            else if (errorMessage == DiagnosticLog.LogText7)
            {
                _loginButton.style.display = DisplayStyle.Flex;
                _Container.AddToClassList(StringTable.abd());
                _label.text = StringTable.abE();
                _statusLabel.text = DiagnosticLog.LogText7;
            }
            else
            {
                // Fallback for every other message, including null or empty. The status label
                // shows the fixed LogText4, not the message passed in.
                _discordButton.style.display = DisplayStyle.Flex;
                _Container.AddToClassList(StringTable.abe());
                _label.text = StringTable.abF();
                _statusLabel.text = DiagnosticLog.LogText4;
            }

        }
    }
}
