/*
 * Provides a one-shot signal: callers await GetTask or poll IsDone, and the first of Complete,
 * Fail or Cancel settles it, while later calls return false.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEditor;

namespace Common
{
    internal class CompletionSignal
    {
        internal Task Completion;

        /// <summary>
        /// Awaiters resume asynchronously instead of inline on the thread that settles the signal.
        /// </summary>
        private readonly TaskCompletionSource<object> _tcs = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal Task GetTask() => _tcs.Task;

        internal bool IsDone() => _tcs.Task.IsCompleted;
        
        internal bool Complete() => _tcs.TrySetResult(null);

        internal bool Fail(Exception ex) => _tcs.TrySetException(ex);

        internal bool Cancel() => _tcs.TrySetCanceled();
    }
}
