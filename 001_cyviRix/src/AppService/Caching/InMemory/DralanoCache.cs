using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;

namespace AppService.Caching.InMemory
{
    /// <summary>
    /// Process-wide in-memory cache over Microsoft.Extensions.Caching.Memory. Every instance shares one store.
    /// </summary>
    public class DralanoCache : IDralanoCache
    {
        private static readonly MemoryCache Cache = new MemoryCache(new MemoryCacheOptions());
        private static readonly ConcurrentDictionary<string, byte> Keys = new ConcurrentDictionary<string, byte>();
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> Locks = new ConcurrentDictionary<string, SemaphoreSlim>();

        /// <summary>
        /// Items added without options expire after 14 days without access.
        /// </summary>
        public static MemoryCacheEntryOptions GetDefaultCachePolicy() => new MemoryCacheEntryOptions { SlidingExpiration = TimeSpan.FromDays(14) };

        /// <summary>
        /// Never expires and is never evicted for memory pressure.
        /// </summary>
        public static MemoryCacheEntryOptions GetForeverCachePolicy() => new MemoryCacheEntryOptions { Priority = CacheItemPriority.NeverRemove };

        /// <summary>
        /// As GetForeverCachePolicy; a removed or replaced value that is IDisposable is disposed.
        /// </summary>
        public static MemoryCacheEntryOptions GetForeverDisposableCachePolicy()
        {
            var options = GetForeverCachePolicy();
            options.RegisterPostEvictionCallback((key, value, reason, state) =>
            {
                if (reason != EvictionReason.None)
                {
                    (value as IDisposable)?.Dispose();
                }
            });
            return options;
        }

        public void Remove(string id)
        {
            Cache.Remove(id);
        }

        public void Add(string id, object item)
        {
            Add(id, item, GetDefaultCachePolicy());
        }

        public void Add(string id, object item, MemoryCacheEntryOptions policy)
        {
            using (var entry = Cache.CreateEntry(id))
            {
                entry.SetOptions(policy ?? GetDefaultCachePolicy());
                entry.RegisterPostEvictionCallback(OnEvicted);
                entry.Value = item;
            }
            Keys[id] = 0;
        }

        /// <summary>
        /// A missing id, or a stored value of another type, returns default(T).
        /// </summary>
        public T Get<T>(string id)
        {
            return Cache.TryGetValue(id, out var value) && value is T typed ? typed : default(T);
        }

        public void Clear()
        {
            foreach (var key in Keys.Keys.ToList())
            {
                Cache.Remove(key);
            }
        }

        public void Clear(string prefix)
        {
            foreach (var key in Keys.Keys.Where(k => k.StartsWith(prefix)).ToList())
            {
                Cache.Remove(key);
            }
        }

        public Task<T> GetOrAddAsync<T>(string id, Func<ICacheEntry, Task<T>> addItemFactory)
        {
            return GetOrAddAsync(id, addItemFactory, GetDefaultCachePolicy());
        }

        /// <summary>
        /// Returns the cached value, or runs the factory once (callers for the same id wait for it) and caches what it returns.
        /// A factory that throws caches nothing; one that calls entry.ExpireImmediately returns its value without caching it.
        /// </summary>
        public async Task<T> GetOrAddAsync<T>(string id, Func<ICacheEntry, Task<T>> addItemFactory, MemoryCacheEntryOptions policy)
        {
            if (Cache.TryGetValue(id, out var cached) && cached is T hit)
            {
                return hit;
            }

            var gate = Locks.GetOrAdd(id, _ => new SemaphoreSlim(1, 1));
            await gate.WaitAsync().ConfigureAwait(false);
            try
            {
                if (Cache.TryGetValue(id, out cached) && cached is T hitAfterWait)
                {
                    return hitAfterWait;
                }

                var entry = Cache.CreateEntry(id);
                entry.SetOptions(policy ?? GetDefaultCachePolicy());
                entry.RegisterPostEvictionCallback(OnEvicted);
                T value;
                try
                {
                    value = await addItemFactory(entry).ConfigureAwait(false);
                }
                catch
                {
                    entry.ExpireImmediately(0);
                    entry.Dispose();
                    throw;
                }

                entry.Value = value;
                entry.Dispose();
                if (Cache.TryGetValue(id, out _))
                {
                    Keys[id] = 0;
                }
                return value;
            }
            finally
            {
                gate.Release();
            }
        }

        private static void OnEvicted(object key, object value, EvictionReason reason, object state)
        {
            if (reason != EvictionReason.Replaced && !Cache.TryGetValue(key, out _))
            {
                Keys.TryRemove((string)key, out _);
            }
        }
    }
}
