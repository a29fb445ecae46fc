// A stand-in for the Unity host: puts the UI stand-in into the asset database and the editor loop.
using System.Runtime.CompilerServices;

namespace UnityEngine.UIElements
{
    internal static class UiHooks
    {
        [ModuleInitializer]
        internal static void Register()
        {
            UnityEditor.AssetDatabase.RegisterLoader(UiAssetLoader.Load);
            UnityEditor.EditorApplication.scheduledWork += VisualElement.RunScheduled;
        }
    }
}
