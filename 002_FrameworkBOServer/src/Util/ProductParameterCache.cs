/*
 * Caches product parameter rows by parameter name and returns typed values from them. GetValue
 * gets the record for the key from a static concurrent dictionary. On a miss it loads the row from
 * the database under a semaphore, rechecking the dictionary after acquiring it. When no row
 * exists, it caches a record built from the caller's default. It then picks the field for T
 * through ValueGetters, falling back to the default when that field is null. Each entry stores its
 * UTC caching time, which ClearCache uses to evict entries older than a given age.
 */
using AppService.Caching;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using FrameworkBO.Server.Interfaces.Util;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FrameworkBO.Server.Interfaces.Caching;

namespace FrameworkBO.Server.Util
{ 
    public class ProductParameterCache : IProductParameterCache
    {
        private readonly IAppServerDbContext _dbContextProvider;
        /// <summary>
        /// Serializes database loads and ClearCache within this instance. The dictionary is static
        /// and shared by all instances, while this semaphore and the metrics belong to each
        /// instance.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Counts cache hits and database fetches; ClearCache replaces it with a fresh object.
        /// </summary>
        private CacheValueAccessMetrics _metrics = new CacheValueAccessMetrics();
        private static readonly ConcurrentDictionary<string, (ProductParameterValues Result, DateTime CachedAt)> _valuesCache 
            = new ConcurrentDictionary<string, (ProductParameterValues Result, DateTime CachedAt)>();


        /// <summary>
        /// Picks the typed field for T, or the default when that field is null. For example, a
        /// record with IntValue null read as int with default 5 gives 5. Dates are keyed by their
        /// nullable types, so reading DateTime or NeoDate as non-nullable finds no getter.
        /// </summary>
        static readonly Dictionary<Type, Func<ProductParameterValues, object, object>> ValueGetters = new()
        {
            [typeof(string)] = (config, defaultValue) => config.StringValue ?? defaultValue,
            [typeof(int)] = (config, defaultValue) => config.IntValue ?? (int)defaultValue,
            [typeof(bool)] = (config, defaultValue) => config.BoolValue ?? (bool)defaultValue,
            [typeof(decimal)] = (config, defaultValue) => config.DecimalValue ?? (decimal)defaultValue,
            [typeof(double)] = (config, defaultValue) => config.DoubleValue ?? (double)defaultValue,
            [typeof(Guid)] = (config, defaultValue) => config.GuidValue ?? (Guid)defaultValue,
            [typeof(DateTime?)] = (config, defaultValue) => config.DateTimeValue ?? defaultValue,
            [typeof(NeoDate?)] = (config, defaultValue) => config.DateValue ?? defaultValue
        };


        /// <summary>
        /// Builds a record holding only the default when the key has no database row. A later read
        /// of that key with a different default still returns this first default for the types
        /// listed here.
        /// </summary>
        static readonly Dictionary<Type, Func<object, ProductParameterValues>> ValueAssignmentFunctionMap = new ()
        {
            [typeof(string)] = (value) => new ProductParameterValues { StringValue = (string)value },
            [typeof(int)] = (value) => new ProductParameterValues { IntValue = (int)value },
            [typeof(bool)] = (value) => new ProductParameterValues { BoolValue = (bool)value },
            [typeof(double)] = (value) => new ProductParameterValues { DoubleValue = (double)value },
            [typeof(decimal)] = (value) => new ProductParameterValues { DecimalValue = (decimal)value },
            [typeof(Guid)] = (value) => new ProductParameterValues { GuidValue = (Guid)value },
            [typeof(DateTime)] = (value) => new ProductParameterValues { DateTimeValue = (DateTime)value },
            [typeof(NeoDate)] = (value) => new ProductParameterValues { DateValue = (NeoDate)value },
        };

        public ProductParameterCache(IAppServerDbContext dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }
        
        /// <summary>
        /// Provides all entries to allow for external mapping to collections outside the cache.
        /// SAFE, all action is performed on a copy array of cached values.
        /// </summary>
        public KeyValuePair<string, (ProductParameterValues Result, DateTime CachedAt)>[] GetAllEntries()
        {
            return _valuesCache.ToArray();
        }


        public CacheValueAccessMetrics Metrics => _metrics;


        /// <summary>
        /// The record is loaded and cached before the getter lookup, so an unsupported T still
        /// triggers a database read and a cache entry before throwing.
        /// </summary>
        public T GetValue<T>(string key, T defaultValue,
            bool forceReload = false)
        {
            var productParameterValues = GetProductParameterValues<T>(key, forceReload, defaultValue);

            if (ValueGetters.TryGetValue(typeof(T), out var getter))
                return (T)getter(productParameterValues, defaultValue);


            throw new InvalidOperationException($"ProductParameterProvider Unsupported type: {typeof(T)}");
        }


        public void ClearCache(int maxLifeTimeInMinutes)
        {
            // A lifetime of 0 leaves both the cache and the metrics untouched.
            const int accessOnLifeTimeMinutes = 0;
            // A lifetime of -1 empties the whole cache regardless of age.
            const int neverExpireCacheMinutes = -1;

            if (maxLifeTimeInMinutes == accessOnLifeTimeMinutes)
                return;

            _semaphore.Wait();
            try
            {
                _metrics = new CacheValueAccessMetrics();

                if (maxLifeTimeInMinutes == neverExpireCacheMinutes)
                {
                    _valuesCache.Clear();
                    return;
                }

                // Entries cached before this cutoff are removed. With a lifetime of 30, an entry
                // cached 45 minutes ago is evicted and one cached 10 minutes ago stays.
                var expired = DateTime.UtcNow.Subtract(TimeSpan.FromMinutes(maxLifeTimeInMinutes));
                // Filtering runs over an array snapshot, so TryRemove does not modify the sequence
                // being enumerated.
                var todelete = _valuesCache.ToArray().Where(kvp => kvp.Value.CachedAt < expired);
                foreach (var td in todelete)
                    _valuesCache.TryRemove(td.Key, out _);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private ProductParameterValues GetProductParameterValues<T>(string key, bool forceReload,
            T defaultValue)
        {
            // Lock-free fast path for cached keys; forceReload always skips it.
            if (!forceReload && _valuesCache.TryGetValue(key, out var pp))
            {
                _metrics.ValueCachedCount++;

                return pp.Result;
            }

            _semaphore.Wait();
            try
            {
                // Another thread may have loaded the key while this one waited on the semaphore.
                // Rechecking avoids a second database read.
                if (!forceReload && _valuesCache.TryGetValue(key, out pp))
                {
                    _metrics.ValueCachedCount++;
                    return pp.Result;
                }


                // With forceReload, this replaces any existing entry and resets its CachedAt.
                var newProductParameterValues = ReadParameterFromDatabase(key, defaultValue);

                // Both the add and the replace path stamp the current UTC time, so a reload
                // restarts the entry's age for ClearCache.
                var output = _valuesCache.AddOrUpdate(key,
                    (newProductParameterValues, DateTime.UtcNow),
                    (k, v) => (newProductParameterValues, DateTime.UtcNow));
                _metrics.ValueFetchedCount++;

                return output.Result;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private ProductParameterValues ReadParameterFromDatabase<T>(string key, T defaultValue)
        {
            using var context = _dbContextProvider.GetDefaultObjectContext(nameof(ProductParameterCache) + "." + nameof(ReadParameterFromDatabase));
            // Takes the first row whose ParameterName equals the key; the key is passed as the {0}
            // parameter rather than placed into the filter text.
            var foundParameter = new ListProductParameterFactory(context).FindFirst($"{nameof(ListProductParameter.ParameterName)} = {{0}}", key);
            // A found row copies every typed column regardless of T, so one cached record serves
            // reads of any type for that key.
            return (foundParameter != null ? CreateProductParameterValues(foundParameter) : CreateNewProductParameterValuesWithDefault(defaultValue));
        }

        private ProductParameterValues CreateProductParameterValues(ListProductParameter prodParam)
        {
            // IntegerValue maps to IntValue and RealValue to DoubleValue; every other column keeps
            // its name.
            return new ProductParameterValues
            {
                BoolValue = prodParam.BoolValue,
                IntValue = prodParam.IntegerValue,
                StringValue = prodParam.StringValue,
                DecimalValue = prodParam.DecimalValue,
                GuidValue = prodParam.GuidValue,
                DoubleValue = prodParam.RealValue,
                DateTimeValue = prodParam.DateTimeValue,
                DateValue = prodParam.DateValue
            };
        }

        private ProductParameterValues CreateNewProductParameterValuesWithDefault<T>(T defaultValue)
        {
            // typeof(T) must match a map key exactly, so DateTime? and NeoDate? reads miss the
            // non-nullable entries and fall through to an empty record.
            if (ValueAssignmentFunctionMap.TryGetValue(typeof(T), out var assignFunc))
                return assignFunc(defaultValue);

            // Fall-through to the default values on the type.
            return new ProductParameterValues();
        }
    }
}
