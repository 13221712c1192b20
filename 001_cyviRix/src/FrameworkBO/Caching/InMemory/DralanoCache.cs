/*
 * Wraps the process-wide MemoryCache.Default as an IDralanoCache with string keys. Items added
 * without a policy get a 14-day sliding expiration. Because the cache field is static, every
 * instance reads and writes the same store, and Clear empties every entry in it, not only this
 * wrapper's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;

namespace FrameworkBO.Caching.InMemory
{
    public class DralanoCache : IDralanoCache
    {
        private static readonly ObjectCache Cache = MemoryCache.Default;
        private readonly CacheItemPolicy _cacheItemPolicy;

        public DralanoCache()
        {
            _cacheItemPolicy = new CacheItemPolicy();
            // Sliding expiration restarts on each access, so an item read at least once every 14
            // days stays cached.
            _cacheItemPolicy.SlidingExpiration = new TimeSpan(14, 0, 0, 0);
        }

        public void Clear()
        {
            foreach (var cacheItem in Cache)
            {
                Cache.Remove(cacheItem.Key);
            }
        }

        public void Clear(string prefix)
        {
            // Only keys that begin with the prefix are removed. A prefix of "" matches every key.
            foreach (var cacheItem in Cache.Where(cacheItem => cacheItem.Key.StartsWith(prefix)))
            {
                Cache.Remove(cacheItem.Key);
            }
        }


        public void Remove(string id)
        {
            Cache.Remove(id);
        }

        public void Add(string id, object item, CacheItemPolicy cacheItemPolicy)
        {
            Cache.Set(id, item, cacheItemPolicy);
        }

        public void Add(string id, object item)
        {
            Cache.Set(id, item, _cacheItemPolicy);
        }

        public T Get<T>(string id)
        {
            if (Cache.Contains(id))
            {
                // A stored value of another type makes this cast throw rather than return the
                // default.
                return (T)Cache.Get(id);
            }

            // A missing key yields null for reference types and zero or false for value types.
            return default(T);
        }
    }


}
