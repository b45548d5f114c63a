/*
 * Runs an async action until it succeeds or the attempt count runs out, waiting a fixed interval
 * between attempts. The non-generic form wraps the action to return null and reuses the generic
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Jalmenex.Configuration
{
    public static class Retry
    {
        [SuppressMessage("Microsoft.Reliability", "CA2007:DoNotDirectlyAwaitATask", Justification = "<Pending>")]
        public static async Task Do(Func<Task> action, TimeSpan retryInterval, int retryCount = 3)
        {
            await Do<object>(async () =>
            {
                await action();
                return null;
            }, retryInterval, retryCount);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2007:DoNotDirectlyAwaitATask", Justification = "<Pending>")]
        public static async Task<T> Do<T>(Func<Task<T>> action, TimeSpan retryInterval, int retryCount = 3)
        {
            List<Exception> exceptions = new List<Exception>();
            for (int retry = 0; retry < retryCount; retry++)
            {
                try
                {
                    // No delay precedes the first attempt: with retryCount 3 and a 1 s interval,
                    // attempts start at about 0, 1 and 2 s plus run time.
                    if (retry > 0)
                    {
                        await Task.Delay(retryInterval);
                    }

                    return await action();
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            // Holds every caught exception in order; with retryCount 0 or less no attempt runs and
            // the list is empty.
            throw new AggregateException(exceptions);
        }
    }
}
