using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.AssetPaths;
using ElvoLia.Interactors.Commands;
using ElvoLia.NimbleModifications;
using ElvoLia.Parsing;
using ElvoLia.Tickets;
using Execution;
using Newtonsoft.Json;
using TicketProcessing;
using UnityEngine;
using Xunit;

namespace ElvoLia.Tests
{
    /// <summary>
    /// A builder answer as the ticket pipeline takes it: the envelope parsed, actions built from
    /// it, run as "run all" runs them, and each action's revert; on the editor stand-in.
    /// </summary>
    [Collection("Unity editor")]
    public class ActionJobTests
    {
        static ActionJobTests()
        {
            TestEditor.Start("actions");
        }

        /// <summary>
        /// The backend's reply: an envelope whose Payload is the JSON text of the contents.
        /// </summary>
        private static TicketProcessData Process(Ticket ticket, object contents)
        {
            string reply = JsonConvert.SerializeObject(new { Payload = JsonConvert.SerializeObject(contents) });
            var data = new TicketProcessData(ticket, CancellationToken.None, null, null);
            TicketResponseProcessor.ProcessResponseJson(reply, data);
            return data;
        }

        /// <summary>
        /// The scene-patch part of TicketResultApplier.BuildActionsAsync.
        /// </summary>
        private static List<NimbleAction> BuildSceneActions(TicketProcessData data)
        {
            List<ObjectModificationExe> exes = ScenePatchParser.ParseObjectModificationExes(data.Ticket, data.ScenePatch);
            List<IObjectLocator> ordered = TicketActionBuilder.OrderModifications(exes.Cast<IObjectLocator>().ToList());
            return TicketActionBuilder.CreateActions(ordered, data);
        }

        private static GameObject[] Named(string name)
        {
            return Object.FindObjectsByType<GameObject>(FindObjectsInactive.Include, FindObjectsSortMode.None).Where(g => g.name == name).ToArray();
        }

        [Fact]
        public async Task SceneChangesRunTogetherAndTheirRevertsRestoreTheScene()
        {
            var table = new GameObject("Work Table");
            var lamp = new GameObject("Work Lamp");
            var crate = new GameObject("Work Crate");
            Ticket ticket = TestEditor.NewTicket();
            ticket.registry.GameObjectRegistry.RegisterExistingObject(table, "table_1");
            ticket.registry.GameObjectRegistry.RegisterExistingObject(lamp, "lamp_1");
            ticket.registry.GameObjectRegistry.RegisterExistingObject(crate, "crate_1");
            try
            {
                TicketProcessData data = Process(ticket, new
                {
                    ScenePatch = new
                    {
                        Changes = new object[]
                        {
                            new { Action = "create", TargetId = "ball_1", Name = "Work Ball", Properties = new { position = new[] { 1, 2, 3 } },
                                  Components = new object[] { new { Type = "MeshFilter" }, new { Type = "MeshRenderer" } } },
                            new { Action = "modify", TargetId = "table_1", Children = new object[] { new { Action = "create", TargetId = "leg_1", Name = "Work Leg" } } },
                            new { Action = "modify", TargetId = "lamp_1", Properties = new { name = "Desk Lamp", position = new[] { 0, 5, 0 }, active = false } },
                            new { Action = "delete", TargetId = "crate_1" }
                        }
                    },
                    SolutionSummaryOutput = "A ball, a table leg, the lamp moved and the crate gone."
                });
                List<NimbleAction> actions = BuildSceneActions(data);
                ticket.SetActions(actions);
                Assert.Equal(5, actions.Count);

                // The "run all" button's call.
                Assert.True(await GameObjectLocator.ExecuteTicketActions(ticket, null));

                Assert.All(actions, a => Assert.True(a.HasExecuted));
                GameObject ball = Assert.Single(Named("Work Ball"));
                Assert.Null(ball.transform.parent);
                Assert.Equal(new Vector3(1, 2, 3), ball.transform.position);
                Assert.NotNull(ball.GetComponent<MeshFilter>());
                Assert.NotNull(ball.GetComponent<MeshRenderer>().sharedMaterial);
                GameObject leg = Assert.Single(Named("Work Leg"));
                Assert.Same(table.transform, leg.transform.parent);
                Assert.Equal("Desk Lamp", lamp.name);
                Assert.Equal(new Vector3(0, 5, 0), lamp.transform.position);
                Assert.False(lamp.activeSelf);
                Assert.Empty(Named("Work Crate"));

                // Each action's revert, newest first: its undo groups are undone.
                var tracker = new TicketTracker(ticket, data.fileUtils);
                foreach (NimbleAction action in Enumerable.Reverse(actions))
                    action.Exe.CountEntries(tracker, false);

                Assert.Empty(Named("Work Ball"));
                Assert.Empty(Named("Work Leg"));
                Assert.Equal(0, table.transform.childCount);
                Assert.Equal("Work Lamp", lamp.name);
                Assert.Equal(Vector3.zero, lamp.transform.position);
                Assert.True(lamp.activeSelf);
                Assert.Null(Assert.Single(Named("Work Crate")).transform.parent);
            }
            finally
            {
                foreach (string name in new[] { "Work Table", "Work Lamp", "Desk Lamp", "Work Crate", "Work Ball", "Work Leg" })
                    foreach (GameObject gameObject in Named(name))
                        Object.DestroyImmediate(gameObject);
            }
        }

        [Fact]
        public void ScriptWriterOutputBecomesTheTicketsScriptAction()
        {
            Ticket ticket = TestEditor.NewTicket();
            const string code = "using UnityEngine;\npublic class Spinner : MonoBehaviour { public float speed; }\n";
            TicketProcessData data = Process(ticket, new
            {
                ScriptWriterOutputs = new[] { new { ScriptName = " Spinner ", Contents = code } }
            });

            // The script part of TicketResultApplier.BuildActionsAsync.
            ticket.ScriptModifications = ScriptBuilder.BuildFromScripts(ticket.ticketContext.codebaseContextData, data.ScriptBuilderResponses);
            ticket.Actions = new List<NimbleAction>();
            List<NimbleAction> actions = TicketActionBuilder.BuildScriptActions(ticket, data.fileUtils);

            ScriptModification modification = Assert.Single(ticket.ScriptModifications);
            Assert.StartsWith("Spinner", modification.NewScriptData.ScriptName);
            Assert.False(string.IsNullOrWhiteSpace(modification.NewScriptData.Code));
            var exe = Assert.IsType<ScriptModificationExe>(Assert.Single(actions).Exe);
            Assert.Equal(OperationType.CREATE, exe.OperationType);
            ScriptAssignment assignment = exe._scriptAssignment;
            Assert.True(assignment.EnsureComponentExists);
            // The action's run finds its modification by id (ScriptAssignment.Apply); the write
            // itself stops at the hidden path separator (AssetPathManager.ToAssetPath).
            Assert.Same(modification, ticket.FindScriptModification(assignment.ScriptModificationId));
        }

        /// <summary>
        /// A block body's script headers: a component block takes the set entries that follow it,
        /// up to the next header (AssignmentParser.BuildScriptAssignments).
        /// </summary>
        [Fact]
        public void ComponentBlockTakesTheSetEntriesThatFollowIt()
        {
            var handlers = AssignmentParser.BuildScriptAssignments(TestEditor.NewTicket(),
                "[Add; Script] Rigidbody\n[Set; Rigidbody; mass; 5]\n[Remove; Script] BoxCollider");

            Assert.Equal(2, handlers.Count);
            var rigidbody = Assert.IsType<ComponentAssignment>(handlers[0]);
            Assert.Equal("Rigidbody", rigidbody.Name);
            Assert.False(rigidbody.RemoveComponent);
            Assert.Equal("5", rigidbody.PropertyValues[rigidbody.PropertyNames.IndexOf("mass")]);
            Assert.True(Assert.IsType<ComponentAssignment>(handlers[1]).RemoveComponent);
        }

        /// <summary>
        /// Actor metadata gives one texture task for each actor section that names both a
        /// texture and an appearance; its replaced scripts go to the ticket once
        /// (TicketParser.BuildTextureTasks).
        /// </summary>
        [Fact]
        public void EachActorWithATextureAndAnAppearanceGivesATextureTask()
        {
            Ticket ticket = TestEditor.NewTicket();
            var tasks = ticket.BuildTextureTasks("[Actor]\nName: Crate\nAppearance: wood\n[Components]\nMeshRenderer { texture = bark; }\n"
                + "[Scripts]\nReplace Spin: ```csharp\nclass Spin {}\n```\n[Actor]\nName: Lamp\n[Components]\nMeshRenderer { texture = glow; }\n");

            CustomTextureTask task = Assert.Single(tasks);
            Assert.Equal(("bark", "wood"), (task.Name, task.Appearance));
            Assert.Single(ticket.ScriptModifications);
        }

        /// <summary>
        /// A block header's settings: a key with an empty value does not take the next line as its
        /// value (ObjectSettings.ParseSettings).
        /// </summary>
        [Fact]
        public void AnEmptySettingLeavesTheNextLineItsOwn()
        {
            ObjectSettings settings = ObjectSettings.ParseSettings("Active:\nName: Crate");

            Assert.Equal(BooleanSetState.Undefined, settings.Active);
            Assert.Equal("Crate", settings.Name);
        }

        /// <summary>
        /// A reply that is null, or whose Payload is the JSON null, is logged and leaves the ticket
        /// as it was.
        /// </summary>
        [Fact]
        public void NullRepliesLeaveTheTicketAsItWas()
        {
            Ticket ticket = TestEditor.NewTicket();
            TicketProcessData data = Process(ticket, null);
            TicketResponseProcessor.ProcessResponseJson("null", data);

            Assert.Null(data.ScenePatch);
            Assert.Empty(ticket.NonEmptyAnswers);
        }
    }
}
