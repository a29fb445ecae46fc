using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AnimatorExport;
using App.Config;
using ElvoLia.Tickets;
using ElvoLia.UI;
using Execution;
using TicketProcessing;
using UnityEngine.UIElements;
using Xunit;

namespace ElvoLia.Tests
{
    [Collection("Unity editor")]
    public class UiRulesTests
    {
        private static readonly string Project;

        static UiRulesTests()
        {
            Project = TestEditor.Start("ui");
        }

        /// <summary>A session whose filtered and undoable tickets are the given ones; other calls do nothing.</summary>
        private class SessionWithTickets : DispatchProxy
        {
            internal readonly List<string> Ids = new List<string>();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name.StartsWith("GetTicketIds"))
                    return Ids;
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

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

        /// <summary>
        /// Run all on a ticket of ten counted actions asks first: no only hides the question, yes
        /// hides it and runs the ticket's actions.
        /// </summary>
        [Fact]
        public void RunAllOfTenActionsRunsOnYesAndNotOnNo()
        {
            // The layout is looked up under the package's hidden prefix, which the stand-in takes
            // as a project folder; the shipped one is put there.
            string layout = Path.Combine(Project, PathProvider.GetRootPath(), GlobalState.Text37, PathUtils.P3dPreviewUIPath);
            Directory.CreateDirectory(Path.GetDirectoryName(layout));
            File.Copy(Path.Combine(Example.Host.RepositoryFolder(), "src", GlobalState.Text37, PathUtils.P3dPreviewUIPath), layout);

            var (root, popup) = ConfirmationArea();
            Ticket ticket = TestEditor.NewTicket();
            ticket.Actions = Enumerable.Range(0, 10)
                .Select(i => new NimbleAction(null, "box_" + i, new ObjectModificationExe("box_" + i, null, OperationType.CREATE)) { HasExecuted = true })
                .ToList();
            IProjectSession session = DispatchProxy.Create<IProjectSession, SessionWithTickets>();
            ((SessionWithTickets)(object)session).Ids.Add(ticket.ID);
            var result = new ElvoLiaActionResult(null, new ElvoLiaConfirmationPopup(popup), session, null, ticket);
            root.Add(result);

            Click(result.Q<Button>("Submit-All-Actions-Button"));
            Assert.Equal(DisplayStyle.Flex, popup.style.display.value);
            Click(popup.Q<Button>("No-Button"));
            VisualElement.RunScheduled();
            Assert.Equal(DisplayStyle.None, popup.style.display.value);
            Assert.False(ticket.HasExecuted);

            Click(result.Q<Button>("Submit-All-Actions-Button"));
            Click(popup.Q<Button>("Yes-Button"));
            Assert.Equal(DisplayStyle.None, popup.style.display.value);
            Assert.True(ticket.HasExecuted);
        }
    }
}
