/*
 * Shows a plain user message: the label found in the cloned UXML, if present, gets the given text,
 * and the per-frame update does nothing.
 */
using Localization;
using UnityEngine.UIElements;

namespace ElvoLia.UI
{
    public class NimbleUserMessage : NimbleVisualElement
    {
        private const string RelativeUserMessagePath = "UserMessage";
        
        protected override string UXML_FILE_PATH => StringTable.UserMessageUxml();

        public NimbleUserMessage(ElvoLiaEditor elvoLiaEditor, string message) : base(elvoLiaEditor)
        {
            Label labelElement = this.Q<Label>(StringTable.UserMessageLabelName());
            if (labelElement != null)
            {
                labelElement.text = message;
            }
        }

        protected override void OnUpdate(float delta)
        {
        }
    }
}
