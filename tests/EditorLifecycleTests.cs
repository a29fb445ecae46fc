using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AnimatorExport;
using App.Config;
using TicketProcessing;
using UnityEditor;
using UnityEditor.Compilation;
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

        /// <summary>
        /// A compile error in a script inside the plug-in's watched folder deletes that script; one
        /// in a sibling folder whose name only begins with the watched folder's name keeps it.
        /// </summary>
        [Fact]
        public void ACompileErrorDeletesAScriptOfTheWatchedFolderButNotOfASiblingFolder()
        {
            string watched = ((List<string>)typeof(CompilerErrorScanner).GetField("WatchedFolders", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))[0];
            // The scanner resolves the watched folder from the current folder, which is the
            // project's in Unity.
            string root = Path.GetFullPath(PathProvider.GetRootPath());
            string inside = Path.Combine(root, watched, "Broken.cs");
            string sibling = Path.Combine(root, watched + "Old", "Broken.cs");
            try
            {
                foreach (string script in new[] { inside, sibling })
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(script));
                    File.WriteAllText(script, "class Broken {");
                }

                var finished = (Action<string, CompilerMessage[]>)typeof(CompilationPipeline)
                    .GetField(nameof(CompilationPipeline.assemblyCompilationFinished), BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                finished("Library/ScriptAssemblies/Assembly-CSharp.dll", new[]
                {
                    new CompilerMessage { type = CompilerMessageType.Error, file = sibling, message = "error CS1513: } expected" },
                    new CompilerMessage { type = CompilerMessageType.Error, file = inside, message = "error CS1513: } expected" }
                });

                Assert.True(File.Exists(sibling));
                Assert.False(File.Exists(inside));
            }
            finally
            {
                foreach (string script in new[] { inside, sibling })
                    Directory.Delete(Path.GetDirectoryName(script), true);
            }
        }

        private static void RunOnWorker(ThreadStart work)
        {
            var worker = new Thread(work);
            worker.Start();
            worker.Join();
        }
    }
}
