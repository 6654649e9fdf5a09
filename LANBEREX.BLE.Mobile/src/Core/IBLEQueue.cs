/*
 * Disposable queue contract: schedule an action with a timeout in milliseconds, or drain the
 * queue.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core
{
    public interface IBLEQueue : IDisposable
    {
        void DrainQueue();

        System.Threading.Tasks.Task Schedule(Action action, int timeoutMs);
            
    }
}
