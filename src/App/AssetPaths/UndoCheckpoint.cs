using UnityEditor;

namespace App.AssetPaths
{
    /// <summary>
    /// Scene state around a run started from an action row.
    /// </summary>
    internal static class UndoCheckpoint
    {
        /// <summary>
        /// Starts a new undo group, so the run's changes never merge into the user's last edit.
        /// </summary>
        internal static void SafeCheckpoint()
        {
            Undo.IncrementCurrentGroup();
        }
    }
}
