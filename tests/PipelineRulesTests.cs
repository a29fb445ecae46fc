using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Factories;
using ElvoLia.Interactors.Commands;
using ElvoLia.Parsing;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using TicketProcessing;
using UnityEditor;
using Xunit;

namespace ElvoLia.Tests
{
    [Collection("Unity editor")]
    public class PipelineRulesTests
    {
        private static readonly string Project;

        static PipelineRulesTests()
        {
            Project = TestEditor.Start("pipeline");
        }

        [Fact]
        public void ScenePatchFlattensDepthFirstWithParentsAndActions()
        {
            var patch = JsonConvert.DeserializeObject<ScenePatchData>(@"{
                ""Changes"": [
                    { ""Action"": ""create"", ""TargetId"": "" House "", ""Name"": ""House"", ""Children"": [
                        { ""Action"": ""Update"", ""TargetId"": ""Door"" },
                        { ""Action"": ""remove"", ""TargetId"": ""Window"", ""ParentId"": ""Wall"" } ] },
                    { ""Action"": ""create"", ""TargetId"": ""  "", ""Children"": [
                        { ""Action"": ""fly"", ""TargetId"": ""Roof"" } ] }
                ] }");

            List<ObjectModificationExe> exes = ScenePatchParser.ParseObjectModificationExes(TestEditor.NewTicket(), patch);

            Assert.Equal(new[] { "House", "Door", "Window", "Roof" }, exes.Select(e => e.TargetObjectId));
            Assert.Equal(new[] { OperationType.CREATE, OperationType.MODIFY, OperationType.DELETE, OperationType.MODIFY },
                exes.Select(e => e.OperationType));
            // A child gets its parent's target id unless it names its own parent; the child of a
            // change skipped for its blank target gets none.
            Assert.Equal(new[] { string.Empty, "House", "Wall", string.Empty }, exes.Select(e => e.ObjectSettings.ParentID ?? string.Empty));
            Assert.Empty(ScenePatchParser.ParseObjectModificationExes(TestEditor.NewTicket(), null));
        }

        [Fact]
        public void ExecutorPhasesRunOnceEachInBitOrder()
        {
            var exe = new ScriptModificationExe(OperationType.CREATE, new ScriptModification(new NewScriptData("A.cs", "class A {}", "Assets")));

            Assert.True(exe.CanHandleCommand(Capabilities.Text));
            Assert.False(exe.CanHandleCommand(Capabilities.Image));
            // A combined flag or none is never a phase.
            Assert.False(exe.CanHandleCommand(Capabilities.Text | Capabilities.Image));
            Assert.False(exe.CanHandleCommand(Capabilities.None));

            exe.HandleCommand(Capabilities.Text);
            Assert.False(exe.CanHandleCommand(Capabilities.Text));
            Assert.True(exe.CanHandleCommand(Capabilities.Image));
            Assert.False(exe.CanHandleCommand(Capabilities.Audio));

            exe.Reset();
            Assert.True(exe.CanHandleCommand(Capabilities.Text));
        }

        [Fact]
        public void PushedCommandTypeSelectsItsCommandOrAnError()
        {
            Assert.IsType<PingCommand>(PushedCommandFactory.CreateFromType(" ping ", "{\"command\":\"ping\"}"));
            Assert.IsType<SearchFiles>(PushedCommandFactory.CreateFromType("files.search_source", "{}"));

            var unknown = PushedCommandFactory.CreateFromType("Ping", "{}");
            Assert.IsType<InvalidPushedCommand>(unknown);
            Assert.Equal("[ERROR] Invalid command: unsupported command 'Ping'.", unknown.GetName());
            Assert.Equal("[ERROR] Invalid command: missing required command type.", PushedCommandFactory.CreateFromType("  ", "{}").GetName());
        }

        [Fact]
        public void ProcessingModeIsCreateOnlyForAConfidentCreateIntent()
        {
            string create = Localization.StringTable.CreateIntentName();
            var sure = new PromptCategorizationData { Intent = " " + create.ToLowerInvariant() + " ", Confidence = 15 };
            var unsure = new PromptCategorizationData { Intent = create, Confidence = 14 };

            Assert.Equal(TicketProcessingMode.CREATE, ResponseTextExtractor.ResolveProcessingMode(sure, TicketProcessingMode.CREATE));
            Assert.Equal(TicketProcessingMode.CHAT, ResponseTextExtractor.ResolveProcessingMode(unsure, TicketProcessingMode.CREATE));
            Assert.Equal(TicketProcessingMode.CHAT, ResponseTextExtractor.ResolveProcessingMode(sure, TicketProcessingMode.CHAT));
            Assert.Equal(TicketProcessingMode.CHAT, ResponseTextExtractor.ResolveProcessingMode(null, TicketProcessingMode.CREATE));
        }

        /// <summary>
        /// Two crawls' maps of one script merge: a shared method gains the other's calls, and a
        /// method that only the other holds is copied in (ScriptNode.Merge).
        /// </summary>
        [Fact]
        public void MergedScriptNodesKeepTheMethodsOfBoth()
        {
            var node = new ElvoLia.Indexing.ScriptNode { methods = { new ElvoLia.Indexing.MethodInfo("Update", new List<string> { "Move" }, null, null) } };
            var other = new ElvoLia.Indexing.ScriptNode { methods = { new ElvoLia.Indexing.MethodInfo("Update", new List<string> { "Jump" }, null, null),
                                                                      new ElvoLia.Indexing.MethodInfo("Start", null, null, null) } };

            node.Merge(other);

            Assert.Equal(new[] { "Update", "Start" }, node.methods.Select(m => m.name));
            Assert.Equal(new[] { "Move", "Jump" }, node.methods[0].calls);
        }
    }
}
