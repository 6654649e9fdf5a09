/*
 * Waiters queue in arrival order under a lock on _waiters, and each Set releases the oldest one.
 * The _set flag is only raised while nobody waits, so at most one release is remembered: two Sets
 * with no waiter let just one later WaitAsync through.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Util.Async
{
    /// <summary>
    /// An auto-reset event that is awaited: each Set releases one waiter, or, with none waiting,
    /// leaves the event set for the next wait.
    /// </summary>
    public class AsyncAutoResetEvent
    {
        private readonly Queue<TaskCompletionSource<bool>> _waiters = new Queue<TaskCompletionSource<bool>>();
        private bool _set;

        public AsyncAutoResetEvent(bool set)
        {
            _set = set;
        }

        public Task WaitAsync()
        {
            lock (_waiters)
            {
                if (_set)
                {
                    _set = false;
                    return Task.CompletedTask;
                }
                // RunContinuationsAsynchronously keeps the waiter's continuation from running
                // inline on the thread that calls Set.
                var waiter = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                _waiters.Enqueue(waiter);
                return waiter.Task;
            }
        }

        public void Set()
        {
            TaskCompletionSource<bool> waiter = null;
            lock (_waiters)
            {
                if (_waiters.Count > 0)
                {
                    waiter = _waiters.Dequeue();
                }
                else
                {
                    _set = true;
                }
            }
            // Completed after the lock is released.
            waiter?.TrySetResult(true);
        }
    }
}
