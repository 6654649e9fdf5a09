using System;
using System.Linq;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// A queue item that contains the work to be done in a BLE queue
    /// </summary>
    public class BLEQueueItem
    {
        /// <summary>
        /// The timeout for the BLE operation.
        /// </summary>
        public int TimeoutMs { get; }

        /// <summary>
        /// The action to execute for a BLE event.
        /// </summary>
        public Action Action { get; }

        /// <summary>
        /// A task completion source monitoring the execution and completion of an operation inside the BLE thread.
        /// </summary>
        private TaskCompletionSource<object> _taskCompletionSource = new TaskCompletionSource<object>();

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="action">The action to execute</param>
        /// <param name="timeoutMs">The time in ms to generate a timeout if the action does not complete.</param>
        public BLEQueueItem(Action action, int timeoutMs)
        {
            Action = action;
            TimeoutMs = timeoutMs;
        }

        /// <summary>
        /// Executes the operation contained in Action as well as a delay task until a timeout is reached.
        /// </summary>
        /// <returns></returns>
        public async Task Execute()
        {
            try
            {
                // The action runs on the thread pool so a blocking action cannot stall the caller;
                // the delay starts at the same moment, so TimeoutMs counts from here.
                Task workTask = Task.Run(Action);
                Task timeoutTask = Task.Delay(TimeoutMs);

                // On timeout the work task is not cancelled and keeps running; only the waiter is
                // released with a TimeoutException.
                if (await Task.WhenAny(workTask, timeoutTask) == timeoutTask)
                {
                    _taskCompletionSource.SetException(new TimeoutException());
                    return;
                }

                // A single inner exception is unwrapped so awaiting callers see the original type
                // instead of an AggregateException.
                if (workTask.Exception != null)
                {
                    AggregateException aggregateException = workTask.Exception;
                    if (aggregateException.InnerExceptions.Count == 1)
                    {
                        _taskCompletionSource.SetException(aggregateException.InnerExceptions.First());
                        return;
                    }

                    _taskCompletionSource.SetException(aggregateException);
                    return;
                }

                // Each path sets the completion source exactly once, so Execute must be called
                // only once per item.
                _taskCompletionSource.SetResult(null);
            }
            catch (Exception ex)
            {
                _taskCompletionSource.SetException(ex);
            }
        }

        /// <summary>
        /// Cancels the waiter of an item that is dropped from the queue before it runs.
        /// </summary>
        public void Cancel()
        {
            _taskCompletionSource.TrySetCanceled();
        }

        /// <summary>
        /// Waits until the work task inside the BLE queue has completed.
        /// </summary>
        /// <returns>The task encapulating the completed task.</returns>
        public Task WaitUntilExecuted()
        {
            // Callers may obtain this before Execute runs; the task completes only when Execute
            // finishes.
            return _taskCompletionSource.Task;
        }
    }
}
