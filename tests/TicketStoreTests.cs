using System;
using System.IO;
using System.Linq;
using AnimatorExport;
using App.AssetPaths;
using App.Config;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace ElvoLia.Tests
{
    /// <summary>
    /// A ticket's answers, the object registry's bindings and the file undo that restores them,
    /// run on the editor stand-in with a fresh project folder.
    /// </summary>
    [Collection("Unity editor")]
    public class TicketStoreTests
    {
        private static readonly string Project;

        static TicketStoreTests()
        {
            Project = TestEditor.Start("store");
        }

        private static Ticket NewTicket(string name)
        {
            var ticket = TestEditor.NewTicket(string.Empty);
            ticket.Name = name;
            return ticket;
        }

        [Fact]
        public void AnswersReplaceTheirKindAndTicketCopiesKeepTheirOwn()
        {
            Ticket ticket = NewTicket("answers");

            Assert.True(ticket.AddResponse("plan", TextResponseType.PRELIMINARY, "plan mode"));
            Assert.False(ticket.AddResponse("plan", TextResponseType.PRELIMINARY, "plan mode"));
            Assert.True(ticket.AddResponse("better plan", TextResponseType.PRELIMINARY, "plan mode"));
            Assert.True(ticket.AddResponse("done", TextResponseType.FINAL));

            Assert.Equal(new[] { "better plan", "done" }, ticket.NonEmptyAnswers.Select(a => a.Content));
            Assert.Equal("done", ticket.LatestAnswerContent);

            Ticket copy = new Ticket(ticket);
            copy.AddResponse("more", TextResponseType.CHAT);
            Assert.Equal(2, ticket.NonEmptyAnswers.Count);
            Assert.Equal(3, copy.NonEmptyAnswers.Count);
        }

        [Fact]
        public void FileUndoDeletesCreatedPrefabsAndRestoresTheEarliestBinding()
        {
            var registry = new NimbleRegistry();
            var crate = new GameObject("Crate");
            var other = new GameObject("Other");
            string id = registry.GameObjectRegistry.RegisterExistingObject(crate);
            var undo = new FileUndoManager();

            undo.RegisterTarget(id, registry.GameObjectRegistry);
            registry.GameObjectRegistry.RemoveBindingsById(id);
            registry.GameObjectRegistry.RegisterExistingObject(other, id);
            undo.RegisterTarget(id, registry.GameObjectRegistry);

            const string prefabPath = "Assets/Crate.prefab";
            PrefabUtility.SaveAsPrefabAsset(crate, prefabPath);
            undo.AddCreatedAssetPath(id, prefabPath);

            undo.Revert(registry, new AssetPathManager(PathProvider.GetRootPath()));

            Assert.Null(AssetDatabase.LoadAssetAtPath<GameObject>(prefabPath));
            Assert.False(File.Exists(Path.Combine(Project, prefabPath)));
            Assert.Same(crate, registry.GameObjectRegistry.FindObjectById(id));
        }

        /// <summary>
        /// A stored ticket whose code context and asset basket lack their lists reads back with
        /// empty ones: the context is empty and done, and the basket holds no assets or textures.
        /// </summary>
        [Fact]
        public void AStoredTicketWithoutItsContextAndBasketListsReadsBackEmpty()
        {
            const string stored = "{\"ID\": \"stored\", \"ticketContext\": {\"codebaseContextData\": {}}, \"AssetBasket\": {}}";
            Ticket ticket = JsonConvert.DeserializeObject<Ticket>(stored, JsonEncryption.GetJsonSettings());

            Assert.True(ticket.ticketContext.codebaseContextData.IsEmpty());
            Assert.True(ticket.ticketContext.codebaseContextData.AllDone);
            Assert.Empty(ticket.AssetBasket.Assets);
            Assert.Empty(ticket.AssetBasket.TextureAssets);
        }
    }
}
