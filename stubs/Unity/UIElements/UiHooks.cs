// A stand-in for the Unity host: puts the UI stand-in into the asset database and the editor loop.
using System.Runtime.CompilerServices;

namespace UnityEngine.UIElements
{
    internal static class UiHooks
    {
        // Runs when the stand-in assembly loads, before any asset is read or any step is taken.
#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void Register()
        {
            UnityEditor.AssetDatabase.RegisterLoader(UiAssetLoader.Load);
            UnityEditor.EditorApplication.scheduledWork += VisualElement.RunScheduled;
        }
#pragma warning restore CA2255
    }
}
