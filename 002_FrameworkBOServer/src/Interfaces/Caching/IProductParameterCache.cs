/*
 * Declares a product parameter cache whose entries each pair a key with a ProductParameterValues
 * and a DateTime.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Server.Caching;
using AppService.Caching;

namespace FrameworkBO.Server.Interfaces.Caching
{
    public interface IProductParameterCache
    {
        int CachedItemsExpiresAfterSeconds { get; set; }
        CacheValueAccessMetrics Metrics { get; }
        KeyValuePair<string, (ProductParameterValues, DateTime)>[] GetAllEntries();
        T GetValue<T>(string key, T defaultValue, bool forceReload = false);
        /// <summary>
        /// This limit is in minutes, while CachedItemsExpiresAfterSeconds is in seconds, so convert
        /// before comparing the two.
        /// </summary>
        void ClearCache(int maxLifeTimeInMinutes);
    }
}
