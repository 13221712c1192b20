/*
 * Contract for an in-memory object cache keyed by string ids, with optional CacheItemPolicy
 * expiry, typed reads, and clearing either everything or a single id prefix.
 */
using System.Runtime.Caching;

namespace FrameworkBO.Caching.InMemory
{
    public interface IDralanoCache
    {
        void Remove(string id);
        void Add(string id, object item);
        void Add(string id, object item, CacheItemPolicy cacheItemPolicy);
        T Get<T>(string id);

        void Clear();
        void Clear(string prefix);
    }
}
