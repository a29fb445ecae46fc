// A plain stand-in for the Unity host: the application's paths, version and state, and the clock.
using System;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string s_DataPath;

        /// <summary>The project's Assets folder ('/' separated); the host sets it when the editor starts on a project.</summary>
        public static string dataPath
        {
            get => s_DataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/');
            set => s_DataPath = value?.Replace('\\', '/');
        }

        public static string unityVersion => "6000.0.0f1";

        /// <summary>The editor is in edit mode, never playing.</summary>
        public static bool isPlaying => false;

        public static bool isBatchMode => false;

        /// <summary>Opens nothing: prints the address.</summary>
        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("OpenURL: " + url);
        }
    }

    public static class Time
    {
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();

        public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;
    }
}
