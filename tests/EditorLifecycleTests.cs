using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AnimatorExport;
using App.Config;
using TicketProcessing;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace ElvoLia.Tests
{
    /// <summary>
    /// The jobs that run without the window, as the editor drives them: its quit, an asset import,
    /// its update loop.
    /// </summary>
    [Collection("Unity editor")]
    public class EditorLifecycleTests
    {
        static EditorLifecycleTests()
        {
            TestEditor.Start("lifecycle");
        }

        [Fact]
        public void QuittingTheEditorCancelsTheRunningBackgroundWork()
        {
            Task<object> work = EditorTaskRunner.RunAsync<object>("ticket", token =>
            {
                token.WaitHandle.WaitOne(5000);
                token.ThrowIfCancellationRequested();
                return "finished";
            });

            EditorApplication.Quit();

            // The work stops at its token without finishing; its awaiters get the cancellation.
            AggregateException thrown = Assert.Throws<AggregateException>(() => work.Wait(5000));
            Assert.IsAssignableFrom<OperationCanceledException>(thrown.InnerException);
        }

        [Fact]
        public void AnImportClearsTheAssetSearchCacheForTheNextSearchToRescan()
        {
            FieldInfo cache = typeof(AssetSearchCache).GetField("cachedNodes", BindingFlags.Static | BindingFlags.NonPublic);
            AssetSearchCache.GetIndex();
            Assert.NotNull(cache.GetValue(null));

            File.WriteAllText(Path.Combine(Application.dataPath, "Notes.txt"), "notes");
            AssetDatabase.ImportAsset("Assets/Notes.txt");

            Assert.Null(cache.GetValue(null));
        }

        [Fact]
        public void TheProgressBarShowsInTheEditorLoopWhileBackgroundTerrainWorkCounts()
        {
            // The guard's main thread is the one that first touches it, as the editor's would be.
            Assert.False(ProgressBarGuard.HasActiveProgress());

            RunOnWorker(() => ProgressBarGuard.UpdateProgress(true));
            EditorApplication.Step();
            Assert.NotNull(EditorUtility.Progress);

            RunOnWorker(() => ProgressBarGuard.UpdateProgress(false));
            EditorApplication.Step();
            Assert.Null(EditorUtility.Progress);
        }

        private static void RunOnWorker(ThreadStart work)
        {
            var worker = new Thread(work);
            worker.Start();
            worker.Join();
        }
    }
}
