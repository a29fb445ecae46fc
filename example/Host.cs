// The host's part of the start: Unity would load the plug-in and open its window; this does that on the stand-in editor.
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ElvoLia.Tickets;
using ElvoLia.UI;
using Localization;
using UnityEditor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

namespace Example
{
    public class Host
    {
        public static readonly TimeSpan StepLimit = TimeSpan.FromSeconds(30);

        private readonly MainThreadContext _context = new MainThreadContext();

        /// <summary>The plug-in's window once the menu item has opened it, else null.</summary>
        public EditorWindow Window { get; private set; }

        /// <summary>The folder holding ElvoLia.sln, found upwards from the running program.</summary>
        public static string RepositoryFolder()
        {
            string folder = AppContext.BaseDirectory;
            while (folder != null && !File.Exists(Path.Combine(folder, "ElvoLia.sln")))
                folder = Path.GetDirectoryName(folder.TrimEnd('/', '\\'));
            return folder;
        }

        /// <summary>
        /// Starts the editor on the project folder with the plug-in's folder (src/) as its package,
        /// builds the scene, runs the editor's start and opens the window by its menu item.
        /// </summary>
        public void Start(string projectFolder)
        {
            // Unity runs the continuations of the plug-in's tasks on its main thread, in its loop.
            SynchronizationContext.SetSynchronizationContext(_context);
            EditorApplication.StartEditor(projectFolder, Path.Combine(RepositoryFolder(), "src"));
            BuildScene();
            StepUntilIdle();
            if (!EditorApplication.ExecuteMenuItem("Window/ElvoLia"))
            {
                Console.WriteLine("No menu item Window/ElvoLia.");
                return;
            }
            Window = Resources.FindObjectsOfTypeAll<ElvoLiaEditor>().FirstOrDefault();
            StepUntilIdle();
        }

        private static void BuildScene()
        {
            var camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0f, 1f, -10f);

            var light = new GameObject("Directional Light");
            light.AddComponent<Light>().type = LightType.Directional;
            light.transform.position = new Vector3(0f, 3f, 0f);
            light.transform.rotation = Quaternion.Euler(50f, -30f, 0f);

            GameObject ground = GameObject.CreatePrimitive(PrimitiveType.Plane);
            ground.name = "Ground";

            GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.transform.position = new Vector3(0f, 0.5f, 0f);
        }

        /// <summary>Types the text into the window's text field and clicks its submit button.</summary>
        public void Submit(string text)
        {
            if (Window == null)
            {
                Console.WriteLine("No window to type into.");
                return;
            }
            TextField field = Window.rootVisualElement.Q<TextField>(StringTable.ne());
            if (field == null)
            {
                Console.WriteLine("No text field named " + StringTable.ne() + ".");
                return;
            }
            field.value = text;
            Click(StringTable.nF());
        }

        /// <summary>Sends a click to the window's element of that name.</summary>
        public void Click(string name)
        {
            VisualElement element = Window?.rootVisualElement.Q(name);
            if (element == null)
            {
                Console.WriteLine("No element named " + name + ".");
                return;
            }
            using (ClickEvent click = ClickEvent.GetPooled())
            {
                click.target = element;
                element.SendEvent(click);
            }
        }

        public void RunMenu(string path)
        {
            if (!EditorApplication.ExecuteMenuItem(path))
                Console.WriteLine("No menu item " + path + ".");
        }

        /// <summary>The window's elements, one a line, indented by depth: type, name, text or value.</summary>
        public void PrintUi()
        {
            if (Window == null)
            {
                Console.WriteLine("No window.");
                return;
            }
            PrintElement(Window.rootVisualElement, 0);
        }

        private static void PrintElement(VisualElement element, int depth)
        {
            object text = element is TextElement t ? t.text : element.GetType().GetProperty("value")?.GetValue(element);
            Console.WriteLine(new string(' ', 2 * depth) + element.GetType().Name + " " + element.name + (text != null ? " \"" + text + "\"" : ""));
            foreach (VisualElement child in element.hierarchy.Children())
                PrintElement(child, depth + 1);
        }

        /// <summary>The open scene's objects, indented by depth, with their positions and components.</summary>
        public void PrintScene()
        {
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
                PrintObject(root.transform, 0);
        }

        private static void PrintObject(Transform transform, int depth)
        {
            string components = string.Join(", ", transform.gameObject.GetComponents<Component>().Select(c => c.GetType().Name));
            Console.WriteLine(new string(' ', 2 * depth) + transform.name + " " + transform.position + " [" + components + "]");
            for (int i = 0; i < transform.childCount; i++)
                PrintObject(transform.GetChild(i), depth + 1);
        }

        /// <summary>Steps the editor until no ticket is in progress and no posted work waits; false at the time limit.</summary>
        public bool StepUntilIdle()
        {
            var clock = Stopwatch.StartNew();
            do
            {
                EditorApplication.Step();
                _context.RunPending();
                if (clock.Elapsed > StepLimit)
                {
                    Console.WriteLine("Still busy after " + StepLimit.TotalSeconds + " s: a ticket in progress or posted work waiting.");
                    return false;
                }
                Thread.Sleep(10);
            }
            while (TicketInProgress() || _context.HasPending);
            return true;
        }

        /// <summary>Whether a ticket of the window's database has the status IN_PROGRESS.</summary>
        public bool TicketInProgress()
        {
            List<Ticket> tickets = (Window as ElvoLiaEditor)?.Database?.GetTickets();
            return tickets != null && tickets.Any(t => t != null && t.Status == TicketStatus.IN_PROGRESS);
        }

        /// <summary>The editor's main thread: work posted to it runs when the host steps the editor.</summary>
        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> _posted = new ConcurrentQueue<(SendOrPostCallback, object)>();

            internal bool HasPending => !_posted.IsEmpty;

            public override void Post(SendOrPostCallback d, object state)
            {
                _posted.Enqueue((d, state));
            }

            internal void RunPending()
            {
                int count = _posted.Count;
                for (int i = 0; i < count && _posted.TryDequeue(out (SendOrPostCallback callback, object state) work); i++)
                {
                    // As in the editor, a failing piece of work is logged and the loop goes on.
                    try
                    {
                        work.callback(work.state);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }
            }
        }
    }
}
