/*
 * Builds a string-keyed dictionary on the first lookup by calling a supplied delegate, then
 * answers later lookups from it. GetValue checks the field without locking and LoadDictionary
 * checks it again under a one-slot semaphore, so callers racing on the first lookup invoke the
 * delegate once.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace FrameworkBO.Server.InteliChart.Infrastructure;

public class LazyLoadedDictionary<T>
{
    private Dictionary<string, T> _dictionary;
    private readonly LoadValuesDelegate<T> _loadValuesDelegate;
    private readonly SemaphoreSlim _semaphore = new(1, 1);

    public delegate Dictionary<string, T1> LoadValuesDelegate<T1>();
    public LazyLoadedDictionary(LoadValuesDelegate<T> loadValuesDelegate)
    {
        _loadValuesDelegate = loadValuesDelegate ?? throw new ArgumentNullException(nameof(loadValuesDelegate));
    }

    public T GetValue(string key)
    {
        if (string.IsNullOrWhiteSpace(key))
        {
            return default;
        }
  
        if (_dictionary == null)
        {
            LoadDictionary();
        }
        
        // Null, blank and absent keys return default(T); if the delegate returned null, lookups
        // return default and each later call tries the load again.
        return _dictionary != null && _dictionary.TryGetValue(key, out var responseValue) ? responseValue : default;
    }

    private void LoadDictionary()
    {
        _semaphore.Wait();
        try
        {
            _dictionary ??= _loadValuesDelegate();
        }
        finally
        {
            _semaphore.Release();
        }
    }
}
