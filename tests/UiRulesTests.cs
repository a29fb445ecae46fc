using ElvoLia.UI;
using UnityEngine.UIElements;
using Xunit;

namespace ElvoLia.Tests
{
    public class UiRulesTests
    {
        private static (VisualElement root, VisualElement popup) ConfirmationArea()
        {
            var root = new VisualElement();
            new Panel(root);
            var popup = new VisualElement();
            popup.Add(new Label { name = "Confirmation-Label" });
            popup.Add(new Button { name = "Yes-Button" });
            popup.Add(new Button { name = "No-Button" });
            root.Add(popup);
            return (root, popup);
        }

        private static void Click(VisualElement element)
        {
            element.SendEvent(ClickEvent.GetPooled());
        }

        /// <summary>
        /// The run-all confirmation (ten actions or more): yes runs its callback and leaves the
        /// popup to it; no hides the popup first and runs its callback on the next editor step.
        /// </summary>
        [Fact]
        public void ConfirmationNoHidesThenCallsBackOnTheNextStepAndYesOnlyCallsBack()
        {
            var (_, popup) = ConfirmationArea();
            var confirmation = new ElvoLiaConfirmationPopup(popup);
            int yes = 0, no = 0;

            confirmation.Show("run 12?", () => yes++, () => no++);
            Assert.Equal(DisplayStyle.Flex, popup.style.display.value);
            Assert.Equal("run 12?", popup.Q<Label>("Confirmation-Label").text);

            Click(popup.Q<Button>("Yes-Button"));
            Assert.Equal(1, yes);
            Assert.Equal(DisplayStyle.Flex, popup.style.display.value);

            Click(popup.Q<Button>("No-Button"));
            Assert.Equal(DisplayStyle.None, popup.style.display.value);
            Assert.Equal(string.Empty, popup.Q<Label>("Confirmation-Label").text);
            Assert.Equal(0, no);
            VisualElement.RunScheduled();
            Assert.Equal(1, no);

            // Hidden, the popup holds no callbacks any more: a late yes does nothing.
            Click(popup.Q<Button>("Yes-Button"));
            Assert.Equal(1, yes);
        }
    }
}
