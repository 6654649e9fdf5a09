/*
 * Runs scheduled actions one at a time, in the order they were added, on one long-running
 * background loop. Schedule appends an item to the list under a lock and signals an auto-reset
 * event. The loop takes the first item under the same lock, runs it outside the lock and awaits it
 * before taking the next, and waits on the event whenever the list is empty. Dispose cancels every
 * item still waiting, sets the stop flag and signals the event so a waiting loop wakes and exits.
 */
using LANBEREX.BLE.Mobile.Util.Async;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Core
{
    public class BLEQueue : IBLEQueue, IDisposable
    {
        private readonly List<BLEQueueItem> _queue = new List<BLEQueueItem>();

        /// <summary>
        /// The loop re-checks the list after every wake-up, so it does not need one signal per
        /// added item.
        /// </summary>
        private readonly AsyncAutoResetEvent _itemAddedEvent = new AsyncAutoResetEvent(false);
        private int _queueThreadId;

        private Task _task;
        private bool _disposed;
        private readonly ILogger _logger;

        public readonly int RequeueMax = 3;
        static int _reQueueCount;
        public BLEQueue(ILogger logger)
        {
            _logger = logger;
            // The loop starts during construction, so items scheduled right after the queue is
            // created are picked up without a separate start call.
            _task = Task.Factory.StartNew(ProcessQueue, TaskCreationOptions.LongRunning);
        }

        public void Dispose()
        {
            // Draining comes before the flag so waiting items end cancelled rather than pending;
            // an item the loop has already taken out still runs.
            DrainQueue();
            _disposed = true;
            // Without this signal, a loop blocked on an empty list would never see the flag and
            // would keep waiting.
            _itemAddedEvent.Set();//kick the event to shut things down.
        }

        private Task ProcessItem(BLEQueueItem item)
        {
            try
            {
                // A synchronous throw from Execute becomes a faulted task, so the loop's await
                // handles it the same way as an asynchronous failure.
                return item.Execute();
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }


        }
        private async Task ProcessQueue()
        {
            // This keeps the last processed item across iterations, so isEmpty, not this variable,
            // decides whether a new item was actually taken.
            BLEQueueItem nextItem = null;

            _queueThreadId = Environment.CurrentManagedThreadId;
            while (!_disposed)
            {
                try
                {
                    bool isEmpty = true;
                    lock (_queue)
                    {
                        if (_queue.Any())
                        {
                            try
                            {
                                nextItem = _queue.FirstOrDefault();
                            }catch(Exception e)
                            {
                                _logger.LogError(e, "Error getting first item from BLEQueue");
                                nextItem = null;
                            }
                            try
                            {
                                if (nextItem != null)
                                {
                                    _queue.Remove(nextItem);
                                    isEmpty = false;
                                }
                            }catch(Exception e)
                            {
                                _logger.LogError(e, "Error removing item from BLEQueue");
                                nextItem = null;
                            }
                        }
                    }

                    if (isEmpty || nextItem == null)
                    {
                        await _itemAddedEvent.WaitAsync().ConfigureAwait(false);
                        continue;
                    }

                    // Awaiting here makes items strictly sequential, so a slow item holds back
                    // everything queued after it.
                    await ProcessItem(nextItem).ConfigureAwait(false);
                    
                }catch(Exception e)
                {
                    // A failing item is logged and the loop moves on to the next one.
                    _logger.LogError(e, "Error processing BLEQueue");
                }
                
            }
        }

        /// <summary>
        /// Can be called from any thread because the list is only touched under the lock; timeoutMs
        /// is handed to the item unchanged.
        /// </summary>
        public Task Schedule(Action action, int timeoutMs)
        {
            var item = new BLEQueueItem(action, timeoutMs);
            lock (_queue)
            {
                _queue.Add(item);
            }

            _itemAddedEvent.Set();

            // The task finishes when the item runs; an item removed by DrainQueue never runs here,
            // and its task is cancelled.
            return item.WaitUntilExecuted();
        }

        public void DrainQueue()
        {
            lock (_queue)
            {
                // Each item is cancelled before the list is cleared, so its waiting task completes
                // instead of hanging.
                _queue.ForEach(item => item.Cancel());
                _queue.Clear();
            }
        }
    }
}
