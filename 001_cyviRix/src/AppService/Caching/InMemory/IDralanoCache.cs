/*
 * Contract for a string-keyed cache: adding with optional entry options, typed reads, removal,
 * clearing everything or keys by prefix, and asynchronous get-or-add.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;

namespace AppService.Caching.InMemory
{
    public interface IDralanoCache
    {
        void Remove(string id);

        void Add(string id, object item);

        void Add(string id, object item, MemoryCacheEntryOptions policy);

        T Get<T>(string id);

        void Clear();

        void Clear(string prefix);

        Task<T> GetOrAddAsync<T>(string id, Func<ICacheEntry, Task<T>> addItemFactory);

        /// <summary>
        /// The factory receives the entry being created, so it can change that entry's options
        /// before its returned value is stored.
        /// </summary>
        Task<T> GetOrAddAsync<T>(string id, Func<ICacheEntry, Task<T>> addItemFactory, MemoryCacheEntryOptions policy);
    }
}
