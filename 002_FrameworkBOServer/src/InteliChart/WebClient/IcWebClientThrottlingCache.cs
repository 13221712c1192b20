using System.Threading;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.WebClient
{
    /// <summary>
    /// Holds a single process-wide throttling object, guarded by a one-slot semaphore that every
    /// instance shares.
    /// </summary>
    public class IcWebClientThrottlingCache : IIcWebClientThrottlingCache
    {
        /// <summary>
        /// Static, so every instance of this class works on the same cached object.
        /// </summary>
        private static IcWebClientThrottling CachedWebClientThrottling = new IcWebClientThrottling();

        private static readonly SemaphoreSlim WebClientThrottlingGuard = new SemaphoreSlim(1);

        /// <summary>
        /// It is managed by this class. Wait and Release everytime you call GetWebClientThrottlingForUpdate.
        /// </summary>
        public void WaitForLock()
        {
            WebClientThrottlingGuard.Wait();
        }

        /// <summary>
        /// It is managed by this class. Wait and Release everytime you call GetWebClientThrottlingForUpdate.
        /// </summary>
        public void Release()
        {
            WebClientThrottlingGuard.Release();
        }

        /// <summary>
        /// Fetches the current IcWebClientThrottling object from the in-memory cache without releasing the lock
        /// or by creating a new copy. Acquire and Release the lock manually before and after calling this function.
        /// </summary>
        public IcWebClientThrottling GetWebClientThrottlingForUpdate()
        {
            // Returns the live cached object, not a copy; callers must hold WaitForLock until they
            // are done changing it.
            return GetFromCache();
        }


        /// <summary>
        /// Acquires the lock on the cache and returns it to the calling code for manipulation without affecting
        /// the cached object. That manipulated object can then be modified with that object and saved to the cache
        /// without obtaining and releasing the lock.
        /// </summary>
        public IcWebClientThrottling GetWebClientThrottlingReadOnly()
        {
            WebClientThrottlingGuard.Wait();
            try
            {
                // Returns a copy taken under the lock, so changes to it never reach the cache.
                return new IcWebClientThrottling(GetFromCache());
            }
            finally
            {
                WebClientThrottlingGuard.Release();
            }
        }

        private IcWebClientThrottling GetFromCache()
        {
            // Lazily recreates the cached object if the field has been set to null. Callers must
            // hold the lock.
            return CachedWebClientThrottling ?? (CachedWebClientThrottling = new IcWebClientThrottling(null));
        }
    }
}
