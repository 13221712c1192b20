/*
 * Serves typed product parameter values. Each key's raw columns are read from the database once
 * and kept in a process-wide dictionary, together with the UTC time they were stored. GetValue
 * asks GetProductParameterValues for the raw record, which returns a fresh cached entry or, under
 * a semaphore, reads through ReadParameterFromDatabase and stores the result. The ValueGetters
 * entry for T then picks the matching column or the default. When a key is absent from the
 * database, the caller's default is turned into a record and cached like a real value, while
 * ClearCache prunes entries by age and resets the hit and fetch counters.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FrameworkBO.Server.Interfaces.Caching;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using AppService.Caching;

namespace FrameworkBO.Server.Caching
{
  /// <summary>
  /// Tüm değerler tip dönüştürülmeden önce cache'lenir.
  /// Bu sayede bir kez okunup tekrar tekrar dönüştürülebilirler.
  /// Cache'lenen tüm bilgiler UTC zamana göre  olarak tutulur.
  /// <see cref="ClearCache"/> metoduna -1 verilirse tüm cache boşaltılır.
  /// </summary>
  public class ProductParameterCache : IProductParameterCache
  {
    private readonly IAppServerDbContext _dbContextProvider;
    /// <summary>
    /// Static, so every instance shares the same entries. Each value pairs the raw record with the
    /// UTC time it was stored, which both freshness checks and ClearCache compare against.
    /// </summary>
    private static readonly ConcurrentDictionary<string, (ProductParameterValues, DateTime)> _valuesCache =
      new ConcurrentDictionary<string, (ProductParameterValues, DateTime)>();
    /// <summary>
    /// Maps the requested T to the column it reads. The string, int, bool, decimal, double and Guid
    /// entries use ??, so a non-null column always wins. The DateTime? and NeoDate entries return
    /// the default object unchanged when their column is null.
    /// </summary>
    private static readonly Dictionary<Type, Func<ProductParameterValues, object, object>> ValueGetters =
      new Dictionary<Type, Func<ProductParameterValues, object, object>>
      {
        {
          typeof(string),
          (config, defaultValue) => config.StringValue ?? defaultValue
        },
        {
          typeof(int),
          (config, defaultValue) => config.IntValue ?? (int)defaultValue
        },
        {
          typeof(bool),
          (config, defaultValue) => config.BoolValue ?? (bool)defaultValue
        },
        {
          typeof(decimal),
          (config, defaultValue) => config.DecimalValue ?? (decimal)defaultValue
        },
        {
          typeof(double),
          (config, defaultValue) => config.DoubleValue ?? (double)defaultValue
        },
        {
          typeof(Guid),
          (config, defaultValue) => config.GuidValue ?? (Guid)defaultValue
        },
        {
          typeof(DateTime?),
          (config, defaultValue) => config.DateTimeValue != null ? config.DateTimeValue.Value : defaultValue
        },
        {
          typeof(Neo.Core.NeoDate),
          (config, defaultValue) => config.DateValue != null ? config.DateValue.Value : defaultValue
        }
      };

    /// <summary>
    /// Builds a record with only the column for T filled; it is used to cache a caller's default
    /// for keys missing from the database. There is no DateTime? entry, so a nullable DateTime
    /// default is cached as an empty record, and the getter then returns the caller's default.
    /// </summary>
    private static readonly Dictionary<Type, Func<object, ProductParameterValues>> ValueAssignmentFunctionMap =
      new Dictionary<Type, Func<object, ProductParameterValues>>
      {
        { typeof(string), value => new ProductParameterValues { StringValue = (string)value } },
        { typeof(int), value => new ProductParameterValues { IntValue = (int)value } },
        { typeof(bool), value => new ProductParameterValues { BoolValue = (bool)value } },
        { typeof(double), value => new ProductParameterValues { DoubleValue = (double)value } },
        { typeof(decimal), value => new ProductParameterValues { DecimalValue = (decimal)value } },
        { typeof(Guid), value => new ProductParameterValues { GuidValue = (Guid)value } },
        { typeof(DateTime), value => new ProductParameterValues { DateTimeValue = (DateTime)value } },
        { typeof(Neo.Core.NeoDate), value => new ProductParameterValues { DateValue = (Neo.Core.NeoDate)value } }
      };
    /// <summary>
    /// Freshness window in seconds. An entry aged exactly 300 s is still served; one aged 301 s is
    /// reloaded.
    /// </summary>
    public int CachedItemsExpiresAfterSeconds { get; set; } = 300;

    /// <summary>
    /// Allows one database reload or one ClearCache run at a time for this instance.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
    /// <summary>
    /// ClearCache swaps in a new instance, which restarts both the hit and fetch counts.
    /// </summary>
    private CacheValueAccessMetrics _metrics = new CacheValueAccessMetrics();

    public ProductParameterCache(IAppServerDbContext dbContextProvider)
    {
      _dbContextProvider = dbContextProvider;
    }

    public CacheValueAccessMetrics Metrics => _metrics;

    public KeyValuePair<string, (ProductParameterValues, DateTime)>[] GetAllEntries()
    {
      // Returns a snapshot array, so later changes to the dictionary do not alter it.
      return _valuesCache.ToArray();
    }

    /// <summary>
    /// Parametre değerini cache üzerinden okur, cache'te yoksa veya süresi dolduysa veritabanından okur.
    /// Değer, method parametresindeki tipe <see cref="ValueGetters"/> ile çevrilir.
    /// </summary>
    /// <typeparam name="T">İstenilen parametre değeri tipi</typeparam>
    /// <param name="key">Parametre anahtarı</param>
    /// <param name="defaultValue">Parametre okunamadığında dönülecek default değer</param>
    /// <param name="forceReload">Veritabanından yeniden okumaya zorlamak için kullanılır.</param>
    /// <returns>Parametre Cache sütunundan gelen tipe çevrilerek döner.Eğer uygun bir tip dönüştürücüsü yoksa exception döner.</returns>
    public T GetValue<T>(string key, T defaultValue, bool forceReload = false)
    {
      // The record is fetched before the type check, so a key requested with an unsupported T is
      // still loaded and cached before the exception is thrown.
      ProductParameterValues productParameterValues = GetProductParameterValues(key, forceReload, defaultValue);

      if (ValueGetters.TryGetValue(typeof(T), out var valueGetter))
        return (T)valueGetter(productParameterValues, defaultValue);
      throw new InvalidOperationException($"ProductParameterProvider Unsupported type: {typeof(T)}");
    }

    public void ClearCache(int maxLifeTimeInMinutes)
    {
      // Zero does nothing and leaves the metrics untouched. -1 empties everything. Any other value
      // removes entries older than that many minutes.
      if (maxLifeTimeInMinutes == 0)
        return;

      _semaphore.Wait();
      try
      {
        _metrics = new CacheValueAccessMetrics();
        if (maxLifeTimeInMinutes == -1)
        {
          _valuesCache.Clear();
          return;
        }
        // Example: with 10 the cutoff is ten minutes before now, and entries stored earlier than
        // that are removed. A negative value other than -1 puts the cutoff in the future, so every
        // entry is removed.
        DateTime expired = DateTime.UtcNow.Subtract(TimeSpan.FromMinutes(maxLifeTimeInMinutes));
        // Filtering a ToArray snapshot lets entries be removed without iterating the live
        // dictionary.
        var valuesToRemove = _valuesCache.ToArray().Where(kvp => kvp.Value.Item2 < expired);
        foreach (var itemsTuple in valuesToRemove)
        {
          _valuesCache.TryRemove(itemsTuple.Key, out var valueTuple);
        }
      }
      finally
      {
        _semaphore.Release();
      }
    }

    private ProductParameterValues GetProductParameterValues<T>(string key, bool forceReload, T defaultValue)
    {
      // Fast path: a fresh entry is returned without waiting on the semaphore. forceReload skips
      // this path.
      if ((forceReload == false) && _valuesCache.TryGetValue(key, out var cachedValues) &&
          (DateTime.UtcNow - cachedValues.Item2) <= TimeSpan.FromSeconds(CachedItemsExpiresAfterSeconds))
      {
        _metrics.ValueCachedCount++;
        return cachedValues.Item1; //Cache varsa ve tazelik süresi geçmediyse onu dön
      }
      _semaphore.Wait();
      try
      {
        // Checked again after acquiring the semaphore because another caller may have reloaded the
        // key while this one waited. This avoids a second database read for the same stale key.
        if (_valuesCache.TryGetValue(key, out var cachedValues2) && forceReload == false &&
            (DateTime.UtcNow - cachedValues2.Item2) <= TimeSpan.FromSeconds(CachedItemsExpiresAfterSeconds))
        {
          _metrics.ValueCachedCount++;
          return cachedValues2.Item1; /*Ara geçişte başka bir cache read yapıldımı diye kontrolü yapılıyor.*/
        }

        // A missing row does not throw. The caller's default is stored instead, and later readers
        // of the key see it until it expires.
        ProductParameterValues newProductParameterValues = ReadParameterFromDatabase(key, defaultValue);
        // Both the add and the update branch store the same freshly read record with a new
        // timestamp, replacing any stale entry.
        var values = _valuesCache.AddOrUpdate(key, (newProductParameterValues, DateTime.UtcNow),
          (k, v) => (newProductParameterValues, DateTime.UtcNow));

        _metrics.ValueFetchedCount++;
        return values.Item1;
      }
      finally
      {
        _semaphore.Release();
      }
    }

    private ProductParameterValues ReadParameterFromDatabase<T>(string key, T defaultValue)
    {
      // A new context is opened for each read and disposed right after; it is labelled with the
      // class and method names.
      using (var context = _dbContextProvider.GetDefaultObjectContext($"{nameof(ProductParameterCache)}.{nameof(ReadParameterFromDatabase)}"))
      {
        // Takes the first row whose ParameterName equals key, which is passed as the {0} argument.
        ListProductParameter parameter = new ListProductParameterFactory(context).FindFirst("ParameterName = {0}", key);
        return parameter != null ? CreateProductParameterValues(parameter) : CreateNewProductParameterValuesWithDefault(defaultValue);
      }
    }

    private ProductParameterValues CreateProductParameterValues(ListProductParameter prodParam)
    {
      // All columns are copied whatever T is, so one cached record can serve requests for
      // different types. IntegerValue maps to IntValue and RealValue maps to DoubleValue.
      return new ProductParameterValues
      {
        BoolValue = prodParam.BoolValue,
        IntValue = prodParam.IntegerValue,
        StringValue = prodParam.StringValue,
        DecimalValue = prodParam.DecimalValue,
        GuidValue = prodParam.GuidValue,
        DoubleValue = prodParam.RealValue,
        DateTimeValue = prodParam.DateTimeValue,
        DateValue = prodParam.DateValue,
      };
    }

    private ProductParameterValues CreateNewProductParameterValuesWithDefault<T>(T defaultValue)
    {
      // The lookup uses the static type T, not the runtime type of the value.
      if (ValueAssignmentFunctionMap.TryGetValue(typeof(T), out var assignFunction))
        return assignFunction(defaultValue);

      // Types without an assignment entry cache an all-null record, so every getter falls back to
      // the default passed on each call.
      return new ProductParameterValues();
    }
  }

  public static class ProductParameterCacheExtensions
  {
    public static bool GetBoolValue(this IProductParameterCache cache,
      string                                                    key,
      bool                                                      defaultValue = false)
    {
      return cache.GetValue(key, defaultValue);
    }

    public static bool GetBoolValue(this IProductParameterCache                     cache,
      string                                                                        key,
      Dictionary<string, ProductParameterValues>                                    defaultValues,
      bool                                                                          defaultValue = false)
    {
      // The dictionary entry overrides defaultValue only when it exists, is non-null and has the
      // Bool column set. Even then it acts only as the default passed on to GetValue.
      if (defaultValues.TryGetValue(key, out var values) && values != null)
      {
        if (values.BoolValue != null) defaultValue = values.BoolValue.Value;
      }

      return cache.GetValue(key, defaultValue);
    }

    public static int GetIntValue(this IProductParameterCache cache,
      string                                                  key,
      int                                                     defaultValue = 0)

    {
      return cache.GetValue(key, defaultValue);
    }

    public static int GetIntValue(this IProductParameterCache                       cache,
      string                                                                        key,
      Dictionary<string, ProductParameterValues>                                    defaultValues,
      int                                                                           defaultValue = 0)
    {
      if (defaultValues.TryGetValue(key, out var values) && values != null)
      {
        if (values.IntValue != null) defaultValue = values.IntValue.Value;
      }

      return cache.GetValue(key, defaultValue);
    }

    public static string GetStringValue(this IProductParameterCache cache,
      string                                                        key,
      string                                                        defaultValue = null)
    {
      return cache.GetValue(key, defaultValue);
    }

    public static string GetStringValue(this IProductParameterCache                 cache,
      string                                                                        key,
      Dictionary<string, ProductParameterValues>                                    defaultValues,
      string                                                                        defaultValue = null)
    {
      if (defaultValues.TryGetValue(key, out var values) && values != null)
      {
        // Unlike the other overloads, this replaces defaultValue whenever a non-null entry exists,
        // even if its StringValue is null.
        defaultValue = values.StringValue;
      }

      return cache.GetValue(key, defaultValue);
    }

    public static decimal GetDecimalValue(this IProductParameterCache cache,
      string                                                          key,
      decimal                                                         defaultValue = 0)
    {
      return cache.GetValue(key, defaultValue);
    }

    public static decimal GetDecimalValue(this IProductParameterCache                cache,
      string                                                                        key,
      Dictionary<string, ProductParameterValues>                                    defaultValues,
      decimal                                                                       defaultValue = 0)
    {
      if (defaultValues.TryGetValue(key, out var values) && values != null)
      {
        if (values.DecimalValue != null) defaultValue = values.DecimalValue.Value;
      }

      return cache.GetValue(key, defaultValue);
    }

    public static Guid GetGuidValue(this IProductParameterCache cache,
      string                                                   key,
      Guid                                                     defaultValue)
    {
      return cache.GetValue(key, defaultValue);
    }

    public static Guid GetGuidValue(this IProductParameterCache                     cache,
      string                                                                        key,
      Dictionary<string, ProductParameterValues>                                    defaultValues,
      Guid                                                                          defaultValue)
    {
      // A key present with a null record, or with a record that has no Guid, sets the default to
      // Guid.Empty instead of keeping the caller's value.
      if (defaultValues.TryGetValue(key, out var values))
      {
        defaultValue = values?.GuidValue ?? Guid.Empty;
      }

      return cache.GetValue(key, defaultValue);
    }

    public static double GetDoubleValue(this IProductParameterCache cache,
      string                                                        key,
      double                                                        defaultValue = 0)
    {
      return cache.GetValue(key, defaultValue);
    }

    public static double GetDoubleValue(this IProductParameterCache                  cache,
      string                                                                        key,
      Dictionary<string, ProductParameterValues>                                    defaultValues,
      double                                                                        defaultValue = 0)
    {
      if (defaultValues.TryGetValue(key, out var values) && values != null)
      {
        if (values.DoubleValue != null) defaultValue = values.DoubleValue.Value;
      }

      return cache.GetValue(key, defaultValue);
    }

    public static DateTime? GetDateTimeValue(this IProductParameterCache cache,
      string                                                             key,
      DateTime?                                                          defaultValue = default)
    {
      // T here is DateTime?, which matches the nullable ValueGetters entry.
      return cache.GetValue(key, defaultValue);
    }

    public static DateTime? GetDateTimeValue(this IProductParameterCache                cache,
      string                                                                            key,
      Dictionary<string, ProductParameterValues>                                        defaultValues,
      DateTime?                                                                         defaultValue = default)
    {
      if (defaultValues.TryGetValue(key, out var values) && values != null)
      {
        if (values.DateTimeValue != null) defaultValue = values.DateTimeValue.Value;
      }

      return cache.GetValue(key, defaultValue);
    }

    public static Neo.Core.NeoDate? GetDateValue(this IProductParameterCache cache,
      string                                                                 key,
      Neo.Core.NeoDate?                                                      defaultValue = default)
    {
      return cache.GetValue(key, defaultValue);
    }

    public static Neo.Core.NeoDate? GetDateValue(this IProductParameterCache                cache,
      string                                                                                key,
      Dictionary<string, ProductParameterValues>                                            defaultValues,
      Neo.Core.NeoDate?                                                                     defaultValue = default)
    {
      if (defaultValues.TryGetValue(key, out var values) && values != null)
      {
        if (values.DateValue != null) defaultValue = values.DateValue.Value;
      }

      return cache.GetValue(key, defaultValue);
    }
  }
}
