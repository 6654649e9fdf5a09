using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LANBEREX.Common.Mobile.Core
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Continues the with exception logging.
        /// </summary>
        /// <param name="task">Task.</param>
        public static void ContinueWithExceptionLogging(this Task task, string contextMessage)
        {
            // The task is fire-and-forget. Faults are logged with the task status, and nothing is
            // rethrown to the caller.
            task.ContinueWithExceptionHandler((e) =>
            {
                try
                {
                    Logger.Error(contextMessage, e, new Dictionary<string, string> {{ "taskStatus", task?.Status.ToString() ?? "null" } }, nameof(ContinueWithExceptionLogging));
                }
                catch
                {
                    // just write out to the console, this is the exception handler for the failover mechanism
                    // for the logger so we can't use our normal logging mechanisms from within the Logger catch..
                    // so just use basic using System.Console
                    Console.WriteLine(contextMessage + "\n" + e?.ToString());
                }
            });
        }

        /// <summary>
        /// Continues the with exception handler.
        /// </summary>
        /// <param name="task">Task.</param>
        /// <param name="exceptionHandler">Exception handler.</param>
        public static void ContinueWithExceptionHandler(this Task task, Action<Exception> exceptionHandler)
        {
            task.ContinueWith((taskres) =>
            {
                if (taskres.Exception != null)
                {
                    // The AggregateException is flattened, so nested aggregates arrive as one
                    // level of inner exceptions. Cancelled tasks do not run this, because of
                    // OnlyOnFaulted.
                    exceptionHandler?.Invoke(taskres.Exception.Flatten());
                }
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Waits synchronously a for result.
        /// </summary>
        /// <returns>The synchronously for result.</returns>
        /// <param name="task">Task.</param>
        /// <param name="timeout">Timeout.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static T WaitSynchronouslyForResult<T>(this Task<T> task, TimeSpan? timeout = null)
        {
            // Wait itself throws an AggregateException if the task faults within the wait, so the
            // IsFaulted branch below is reached only when Wait returns without throwing.
            if (timeout == null)
            {
                // the normal case > no timeout passed
                task.Wait();
            }
            else
            {
                // here we have a timeout passed to the call
                if (!task.Wait(timeout.Value))
                    throw new TimeoutException("The operation has timed out.");
            }

            // A timeout leaves the task unfaulted and still running, and the call throws. The
            // timeout therefore bounds the total wait.
            if (task.IsFaulted)
            {
                if (null != task.Exception)
                    throw task.Exception;

                throw new Exception($"Task faulted.  Status={task.Status.ToString()}");
            }
            else
            {
                return task.Result;
            }
        }

        /// <summary>
        /// Adds a timeout for the given task.
        /// </summary>
        /// <returns>The timeout.</returns>
        /// <param name="task">Task.</param>
        /// <param name="timeout">Timeout.</param>
        public static async Task WithTimeout(this Task task, TimeSpan timeout)
        {
            using (var timeoutCancellationTokenSource = new CancellationTokenSource())
            {
                // Whichever finishes first wins. On timeout the original task keeps running and is
                // not cancelled, and a later fault from it is left unobserved here.
                var completedTask = await Task.WhenAny(task, Task.Delay(timeout, timeoutCancellationTokenSource.Token));
                if (completedTask == task)
                {
                    // Cancelling stops the pending delay, so its timer does not linger for the
                    // full timeout after the task completes.
                    timeoutCancellationTokenSource.Cancel();
                    // WhenAny never throws for the inner task, so awaiting it here rethrows its
                    // exception or cancellation.
                    await task;  // Very important in order to propagate exceptions
                }
                else
                {
                    throw new TimeoutException("The operation has timed out.");
                }
            }
        }

        public static async Task<TResult> WithTimeout<TResult>(this Task<TResult> task, TimeSpan timeout)
        {
            using (var timeoutCancellationTokenSource = new CancellationTokenSource())
            {
                var completedTask = await Task.WhenAny(task, Task.Delay(timeout, timeoutCancellationTokenSource.Token));
                if (completedTask == task)
                {
                    timeoutCancellationTokenSource.Cancel();
                    return await task;  // Very important in order to propagate exceptions
                }
                throw new TimeoutException("The operation has timed out.");
            }
        }
    }
}
