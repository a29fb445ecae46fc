/*
 * Lets a caller stop waiting on a task once a token is cancelled. It races the task against a
 * never-ending delay tied to that token, and the underlying task keeps running.
 */
using System.Threading;
using System.Threading.Tasks;

namespace App.Factories
{
    internal static class TaskCancellationExtensions
    {

        #region Externals
        internal static async Task WithCancellation(this Task task, CancellationToken cancellationToken)
        {
            // An infinite delay (-1) completes only when the token is cancelled.
            var delayed = Task.Delay(-1, cancellationToken);
            var firstToComplete = await Task.WhenAny(task, delayed);
            
            if (firstToComplete != task)
            {
                cancellationToken.ThrowIfCancellationRequested();
            }

            // If the task won the race, awaiting it surfaces its exception or its result.
            await task;
        }

        internal static async Task<TResult> WithCancellation<TResult>(this Task<TResult> task, CancellationToken cancellationToken)
        {
            var delayed = Task.Delay(-1, cancellationToken);
            var firstToComplete = await Task.WhenAny(task, delayed);
            
            if (firstToComplete != task)
            {
                cancellationToken.ThrowIfCancellationRequested();
            }

            return await task;
        }

        #endregion
    }
}
