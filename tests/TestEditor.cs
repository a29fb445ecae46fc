using System;
using System.IO;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using UnityEditor;

namespace ElvoLia.Tests
{
    /// <summary>
    /// Starts the stand-in editor on a new temporary project whose plug-in folder is a package. The
    /// editor is one per process: the test classes that use it share the "Unity editor" collection,
    /// so they run one after another, each on its own project.
    /// </summary>
    internal static class TestEditor
    {
        internal static string Start(string name)
        {
            string project = Path.Combine(Path.GetTempPath(), "elvolia-" + name + "-" + Guid.NewGuid().ToString("N"));
            string plugin = Path.Combine(project, "Plugin");
            Directory.CreateDirectory(plugin);
            EditorApplication.StartEditor(project, plugin, "com.example.plugin");
            return project;
        }

        /// <summary>A ticket of the session with empty references and its own registry.</summary>
        internal static Ticket NewTicket(string session = "session")
        {
            return new Ticket(session, "prompt", new ObjectContextGroup(), new ObjectContextGroup(), new FileContextGroup(), string.Empty, null, null, new NimbleRegistry());
        }
    }
}
