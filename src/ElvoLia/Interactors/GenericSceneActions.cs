using UnityEditor;

namespace ElvoLia.Interactors
{
    /// <summary>
    /// Scene-wide steps after actions ran or were undone.
    /// </summary>
    internal static class GenericSceneActions
    {
        /// <summary>
        /// Redraws the scene views so the changed objects show.
        /// </summary>
        internal static void TryRefreshScene()
        {
            SceneView.RepaintAll();
        }
    }
}
