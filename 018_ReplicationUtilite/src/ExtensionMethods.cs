/*
 * Bridges TPL tasks and AsyncEnumerator iterators both ways: a task's completion is fed to the
 * enumerator's callback so the iterator resumes, then the finished task is dequeued to read its
 * result. An iterator can also run as a Task through Begin/EndExecute. Delay helpers add timed
 * waits on a scheduler.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Wintellect.Threading.AsyncProgModel;

namespace ReplicationUtilite
{
    /// <summary>
    /// Связка задач (Task) с итераторами AsyncEnumerator: `yield return task.WithAwaiter(ae)` waits
    /// for the task, then `ae.GetTaskResult()` gives its result or throws its exception.
    /// </summary>
    public static class ExtensionMethods
    {
        public static int WithAwaiter(this Task task, AsyncEnumerator ae)
        {
            // End() is called before the iterator yields. The continuation hands the finished task
            // to it as its IAsyncResult, and returning 1 tells the enumerator to wait for one such
            // result.
            var callback = ae.End();
            task.ContinueWith(t => callback(t), TaskContinuationOptions.ExecuteSynchronously);
            return 1;
        }

        public static void GetTaskResult(this AsyncEnumerator ae)
        {
            // GetAwaiter().GetResult() rethrows the task's own exception rather than an
            // AggregateException.
            NextTask(ae).GetAwaiter().GetResult();
        }

        public static T GetTaskResult<T>(this AsyncEnumerator ae)
        {
            return ((Task<T>) NextTask(ae)).GetAwaiter().GetResult();
        }

        public static Task FromAsyncEnumerator(this AsyncEnumerator ae, Func<AsyncEnumerator, IEnumerator<int>> iterator)
        {
            var enumerator = new AsyncEnumerator();
            // The iterator receives the new enumerator, and Begin/EndExecute are wrapped so the
            // task completes when the iterator finishes.
            return Task.Factory.FromAsync(enumerator.BeginExecute, enumerator.EndExecute, iterator(enumerator), null);
        }

        public static Task<T> FromAsyncEnumerator<T>(this AsyncEnumerator ae, Func<AsyncEnumerator<T>, IEnumerator<int>> iterator)
        {
            var enumerator = new AsyncEnumerator<T>();
            return Task<T>.Factory.FromAsync(enumerator.BeginExecute, enumerator.EndExecute, iterator(enumerator), null);
        }

        public static Task Delay(this TaskScheduler scheduler, int ms, CancellationToken token)
        {
            return Task.Delay(ms, token);
        }

        /// <summary>Runs the action once the delay is over or cancelled.</summary>
        public static Task Delay(this TaskScheduler scheduler, int ms, CancellationToken token, Action action)
        {
            // CancellationToken.None and no continuation options let the action run on the given
            // scheduler even when the delay is cancelled.
            return Task.Delay(ms, token).ContinueWith(t => action(), CancellationToken.None, TaskContinuationOptions.None, scheduler);
        }

        private static Task NextTask(AsyncEnumerator ae)
        {
            // A cancelled enumerator resumes without the result it waited for.
            var task = ae.DequeueAsyncResult() as Task;
            if (task == null)
                throw new OperationCanceledException();
            return task;
        }
    }
}
