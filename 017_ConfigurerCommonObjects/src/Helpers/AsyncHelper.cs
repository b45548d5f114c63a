/*
 * Blocks on an async delegate by starting it on the thread pool through a default-scheduler
 * factory, so its awaits do not resume on the blocked caller's synchronization context. Unwrap
 * yields the inner task, and GetResult rethrows its original exception instead of an
 * AggregateException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Configurer.CommonObjects.Helpers
{
    public static class AsyncHelper
    {
        private static readonly TaskFactory _taskFactory = new TaskFactory(CancellationToken.None,
            TaskCreationOptions.None,
            TaskContinuationOptions.None,
            TaskScheduler.Default);

        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            return _taskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }

        public static void RunSync(Func<Task> func)
        { 
            _taskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }
    }
}
