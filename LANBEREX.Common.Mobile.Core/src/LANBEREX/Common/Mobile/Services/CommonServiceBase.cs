using System.Threading;
using System.Threading.Tasks;

namespace LANBEREX.Common.Mobile.Services
{
    /// <summary>
    /// This base class just simplifies adding a semaphor for respected blocking on complex methods/functions.
    /// </summary>
    /// <remarks>NOTE: Use this for synchronization of any method that can be asynchonorusly called or called
    /// by many threads.  These cases need to be resyncrhonized on code that is expected to be essentially
    /// a block of code that is designed to access a resource (like a database or disk) that needs
    /// exclusive (single) access.</remarks>
    public abstract class CommonServiceBase
    {
        /// <summary>
        /// Capacity 1 with a maximum of 1, so at most one caller holds the lock, and a second
        /// Release without a matching wait throws SemaphoreFullException.
        /// </summary>
        protected readonly SemaphoreSlim serviceSemaphore;

        public CommonServiceBase()
        {
            serviceSemaphore = new System.Threading.SemaphoreSlim(1, 1);
        }

        /// <summary>
        /// Callers must await this and then call ReleaseLock exactly once, normally in a finally
        /// block. The semaphore is not reentrant, so a holder that awaits Lock again deadlocks.
        /// </summary>
        protected virtual System.Runtime.CompilerServices.ConfiguredTaskAwaitable Lock()
        {
            // ConfigureAwait(false) resumes the waiter on a pool thread, not on the caller's
            // synchronization context.
            return serviceSemaphore.WaitAsync().ConfigureAwait(false);
        }

        protected virtual void ReleaseLock()
        {
            serviceSemaphore.Release();
        }
    }
}
