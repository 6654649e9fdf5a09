/*
 * Task extensions that bound a wait with a timeout and attach fault-only continuations that
 * flatten the exception and hand it to a handler or the library logger.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Internal
{
    /// <summary>
    /// Extension helpers for timeouts and fault handling of tasks
    /// </summary>
    internal static class BleTaskHelper
    {
        public static async Task WithTimeout(this Task task, TimeSpan timeout)
        {
            using (var timeoutCancellationTokenSource = new CancellationTokenSource())
            {
                // Races the task against a delay; on timeout the original task is not cancelled
                // and keeps running.
                var completedTask = await Task.WhenAny(task, Task.Delay(timeout, timeoutCancellationTokenSource.Token));
            
                if (completedTask == task)
                {
                    // Cancelling stops the pending delay, and awaiting the finished task rethrows
                    // its exception, if any.
                    timeoutCancellationTokenSource.Cancel();
                    await task;
                }
                else
                {
                    throw new TimeoutException("The operation has timed out.");
                }
            }
        }

        public static void ContinueWithExceptionLogging(this Task task, string contextMessage)
        {
            ContinueWithExceptionHandler(task, (e) =>
            {
                try{
                    LANBEREX.BLE.Mobile.Internal.BleLogger.Error(contextMessage, e, new Dictionary<string, string>(){
                        {"taskStatus", task?.Status.ToString()??"null"}
                    });
                }
                catch{
                    // Falls back to the console if logging itself throws, so the handler does not
                    // fault.
                    System.Console.WriteLine($"{contextMessage}\n{e?.ToString()}");
                }
            });
        }

        public static void ContinueWithExceptionHandler(this Task task, Action<Exception> exceptionHandler)
        {
            task.ContinueWith((taskres) =>
            {
                if(taskres.Exception != null && exceptionHandler!=null)
                {
                    // Flatten merges nested AggregateExceptions into one level before the handler
                    // sees them.
                    exceptionHandler(taskres.Exception.Flatten());
                }

                return;
            }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
