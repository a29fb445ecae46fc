// A plain stand-in for the Unity host: the editor loop, its start, menu items and reload events.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityEditor
{
    public enum PlayModeStateChange
    {
        EnteredEditMode,
        ExitingEditMode,
        EnteredPlayMode,
        ExitingPlayMode
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InitializeOnLoadAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class MenuItem : Attribute
    {
        internal readonly string menuItem;

        public MenuItem(string itemName)
        {
            menuItem = itemName;
        }
    }

    public static class AssemblyReloadEvents
    {
        public delegate void AssemblyReloadCallback();

        public static event AssemblyReloadCallback beforeAssemblyReload;
    }

    public static class EditorApplication
    {
        public delegate void CallbackFunction();

        public static CallbackFunction update;
        public static CallbackFunction delayCall;

        public static event Action quitting;
        public static event Action<PlayModeStateChange> playModeStateChanged;

        /// <summary>Host's handle: work the UI toolkit schedules, run on each step after update.</summary>
        public static event Action scheduledWork;

        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        public static double timeSinceStartup => Clock.Elapsed.TotalSeconds;

        /// <summary>
        /// Host's handle: opens the project folder (Application.dataPath = &lt;project&gt;/Assets), registers the
        /// plug-in's own folder as its package, then runs the [InitializeOnLoad] static constructors.
        /// </summary>
        public static void StartEditor(string projectFolder, string pluginFolder = null, string packageName = null)
        {
            string project = Path.GetFullPath(projectFolder);
            Directory.CreateDirectory(Path.Combine(project, "Assets"));
            UnityEngine.Application.dataPath = Path.Combine(project, "Assets").Replace('\\', '/');
            if (pluginFolder != null)
            {
                string plugin = Path.GetFullPath(pluginFolder);
                PackageManager.PackageInfo.Register(packageName ?? Path.GetFileName(plugin.TrimEnd('/', '\\')), plugin);
            }
            AssetDatabase.Open(project);
            GameObject.isInOpenScene = root => SceneManager.GetActiveScene() == root.scene;

            foreach (Type type in LoadedTypes())
            {
                if (type.GetCustomAttribute<InitializeOnLoadAttribute>() != null)
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            }
        }

        /// <summary>Host's handle: one turn of the editor loop (delayCall once, update, scheduled UI work).</summary>
        public static void Step()
        {
            CallbackFunction once = delayCall;
            delayCall = null;
            Run(once);
            Run(update);
            if (scheduledWork != null)
            {
                foreach (Delegate d in scheduledWork.GetInvocationList())
                    Invoke(d);
            }
        }

        /// <summary>Host's handle: the editor is closing.</summary>
        public static void Quit()
        {
            quitting?.Invoke();
        }

        /// <summary>Runs the static [MenuItem] method whose path (without its hotkey suffix) is menuItemPath.</summary>
        public static bool ExecuteMenuItem(string menuItemPath)
        {
            foreach (Type type in LoadedTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    foreach (MenuItem item in method.GetCustomAttributes<MenuItem>())
                    {
                        if (MenuPath(item.menuItem) != menuItemPath || method.GetParameters().Length != 0)
                            continue;
                        method.Invoke(null, null);
                        return true;
                    }
                }
            }
            return false;
        }

        private static string MenuPath(string item)
        {
            int space = item.LastIndexOf(' ');
            if (space > 0 && space + 1 < item.Length && "%#&_".IndexOf(item[space + 1]) >= 0)
                return item.Substring(0, space);
            return item;
        }

        private static void Run(CallbackFunction callbacks)
        {
            if (callbacks == null)
                return;
            foreach (Delegate d in callbacks.GetInvocationList())
                Invoke(d);
        }

        // Unity logs an exception thrown by one callback and goes on with the others.
        private static void Invoke(Delegate d)
        {
            try
            {
                d.DynamicInvoke();
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        internal static IEnumerable<Type> LoadedTypes()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null)
            {
                foreach (AssemblyName reference in entry.GetReferencedAssemblies())
                {
                    try { Assembly.Load(reference); } catch (Exception) { }
                }
            }
            Assembly unity = typeof(EditorApplication).Assembly;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly != unity && !assembly.GetReferencedAssemblies().Any(r => r.Name == unity.GetName().Name))
                    continue;
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                    yield return t;
            }
        }
    }
}
