/*
 * Counts requests for an editor progress bar: each UpdateProgress(true) adds one, each false
 * removes one, and the bar stays up while the count is positive. Calls on the recorded main thread
 * show or hide the bar at once, and the EditorApplication.update hook applies the count on each
 * editor tick, which covers calls made from other threads.
 */
using System.Threading;
using UnityEditor;
using UnityEngine;
using Localization;

namespace AnimatorExport
{
    internal static class ProgressBarGuard
    {
        private static int activeCount;
        private static bool isShown;
        private static int mainThreadId;

        /// <summary>
        /// Whichever thread first touches the class is taken as the main thread.
        /// </summary>
        static ProgressBarGuard()
        {
            mainThreadId = Thread.CurrentThread.ManagedThreadId;
            EditorApplication.update += OnEditorUpdate;
        }

        internal static void UpdateProgress(bool active)
        {
            if (active)
            {
                Interlocked.Increment(ref activeCount);
                if (Thread.CurrentThread.ManagedThreadId == mainThreadId)
                    ShowProgressBar();
            }
            else if (Interlocked.Decrement(ref activeCount) <= 0)
            {
                // Resets a count that an unmatched false pushed below zero, so the next true shows
                // the bar again.
                Interlocked.Exchange(ref activeCount, 0);
                if (Thread.CurrentThread.ManagedThreadId == mainThreadId)
                    HideProgressBar();
            }
        }

        internal static void UpdateProgress(Terrain terrain, bool active)
        {
            UpdateProgress(active);
        }

        private static void OnEditorUpdate()
        {
            if (activeCount > 0)
            {
                ShowProgressBar();
                return;
            }

            HideProgressBar();
        }

        private static void ShowProgressBar()
        {
            // isShown stops the per-tick hook from calling DisplayProgressBar or ClearProgressBar
            // again when nothing has changed.
            if (isShown)
                return;

            isShown = true;
            EditorUtility.DisplayProgressBar(StringTable.XP(), StringTable.Xp(), 0.6667f);
        }

        private static void HideProgressBar()
        {
            if (!isShown)
                return;

            isShown = false;
            EditorUtility.ClearProgressBar();
        }

        internal static bool HasActiveProgress()
        {
            return activeCount > 0;
        }
    }
}
