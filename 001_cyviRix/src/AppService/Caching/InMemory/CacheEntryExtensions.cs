using System;
using Microsoft.Extensions.Caching.Memory;

namespace AppService.Caching.InMemory
{
    public static class CacheEntryExtensions
    {
        /// <summary>
        /// Marks the entry as already expired, so the value a GetOrAddAsync factory returns is handed back but not kept.
        /// </summary>
        public static T ExpireImmediately<T>(this ICacheEntry entry, T value)
        {
            entry.AbsoluteExpirationRelativeToNow = null;
            entry.SlidingExpiration = null;
            entry.AbsoluteExpiration = DateTimeOffset.UtcNow.AddTicks(-1);
            return value;
        }
    }
}
