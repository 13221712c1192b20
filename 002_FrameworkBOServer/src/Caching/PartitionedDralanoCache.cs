/*
 * Wraps another IDralanoCache and rewrites every key it receives by putting a prefix in front of
 * it, so that callers sharing one inner cache get separate key spaces. The prefix comes from the
 * current user context's CacheKey. Each member first rejects a blank key, then builds the prefix
 * again from the context at call time, then forwards the call to the inner method of the same
 * name. The class holds no state beyond the two injected references.
 */
using AppService.Caching.InMemory;
using AppService.Core.Services.Users;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FrameworkBO.Server.Caching
{
  /// <summary>
  /// Kapsüllediği IDralanoCache instance'ı üzerinden yapılan cache Set Get işlemlerinde cache key'leri istemci bazlı olacak şekilde
  /// cache key'leri başına partition#[CACHE_KEY]: önekini pre-pend ederek havuzlama (ayrıştırma) işlemini yapar.
  /// </summary>
  public class PartitionedDralanoCache : IDralanoCache
  {
    /// <summary>
    /// Havuzlanmış cache'lerin  kapsüllendiği AppService.Caching.InMemory.IDralanoCache. 
    /// </summary>
    private readonly IDralanoCache _innerCache;
    /// <summary>
    /// Read on every call through ClientCacheKeyPrefix, so the partition follows whatever CacheKey
    /// the context reports at that moment, not at construction.
    /// </summary>
    private readonly ICurrentUserContext _currentUserContext;
    public PartitionedDralanoCache(IDralanoCache innerCache, ICurrentUserContext currentUserContext)
    {
      _innerCache = innerCache;
      _currentUserContext = currentUserContext;
    }

    /// <summary>
    /// Cache key prefix . Key olarak : 
    /// partition#[CACHE_KEY]:
    /// şekinde bir değer üretiyor. 
    /// </summary>
    private string ClientCacheKeyPrefix
    {
      get
      {
        // Example: CacheKey "abc" with id "menu" gives "partition#abc:menu". A null, empty or
        // whitespace CacheKey gives "partition#null:menu", so all such callers share a single
        // partition.
        string cacheKey = _currentUserContext.CacheKey;

        if (!string.IsNullOrWhiteSpace(cacheKey))
        {
          return $"partition#{cacheKey}:";
        }
        else
        {
          return $"partition#null:";
        }
      }
    }

    public void Remove(string id)
    {
      // Blank ids are rejected before the prefix is added; otherwise the bare prefix would be used
      // as a key.
      if (string.IsNullOrWhiteSpace(id))
        throw new ArgumentNullException(nameof(id));

      _innerCache.Remove(ClientCacheKeyPrefix + id);
    }

    #region SET METHODS

    public void Add(string id, object item)
    {
      if (string.IsNullOrWhiteSpace(id))
        throw new ArgumentNullException(nameof(id));

      _innerCache.Add(ClientCacheKeyPrefix + id, item);
    }

    public void Add(string id, object item, MemoryCacheEntryOptions policy)
    {
      if (string.IsNullOrWhiteSpace(id))
        throw new ArgumentNullException(nameof(id));

      _innerCache.Add(ClientCacheKeyPrefix + id, item, policy);
    }

    #endregion

    #region GET METHODS

    public T Get<T>(string id)
    {
      if (string.IsNullOrWhiteSpace(id))
        throw new ArgumentNullException(nameof(id));

      return _innerCache.Get<T>(ClientCacheKeyPrefix + id);
    }

    public void Clear()
    {
      // Passes only the partition prefix, for example "partition#abc:", so the inner cache is
      // given the current caller's whole key space.
      _innerCache.Clear(ClientCacheKeyPrefix);
    }

    public void Clear(string prefix)
    {
      if (string.IsNullOrWhiteSpace(prefix))
        throw new ArgumentNullException(nameof(prefix));

      // The caller's prefix is nested inside the partition: prefix "menu" becomes
      // "partition#abc:menu".
      _innerCache.Clear(ClientCacheKeyPrefix + prefix);
    }

    public Task<T> GetOrAddAsync<T>(string id, Func<ICacheEntry, Task<T>> addItemFactory)
    {
      if (string.IsNullOrWhiteSpace(id))
        throw new ArgumentNullException(nameof(id));

      // The factory is forwarded unchanged; only the key is rewritten.
      return _innerCache.GetOrAddAsync<T>(ClientCacheKeyPrefix + id, addItemFactory);
    }

    public Task<T> GetOrAddAsync<T>(string id, Func<ICacheEntry, Task<T>> addItemFactory, MemoryCacheEntryOptions policy)
    {
      if (string.IsNullOrWhiteSpace(id))
        throw new ArgumentNullException(nameof(id));

      return _innerCache.GetOrAddAsync<T>(ClientCacheKeyPrefix + id, addItemFactory, policy);
    }
    #endregion
  }
}
