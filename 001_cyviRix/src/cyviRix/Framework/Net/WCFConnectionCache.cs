using System;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace cyviRix.Framework.Net
{
    /// <summary>
    /// Hands out WCF client channels to application servers and keeps the ones given back, per contract and address,
    /// so the next call reuses an open channel. Invoke runs one call on a given channel, or on a channel of its own.
    /// </summary>
    public static class WCFConnectionCache
    {
        private static readonly ConcurrentDictionary<string, ConcurrentBag<object>> _idle = new ConcurrentDictionary<string, ConcurrentBag<object>>();

        private static string Key<T>(string uri, bool longRunning)
        {
            return typeof(T).FullName + "|" + uri + "|" + longRunning;
        }

        /// <summary>An open channel of contract T to the server at uri: a cached one if one is idle, else a new one.</summary>
        public static WCFClientChannel<T> GetClient<T>(string uri, IDataStoreProfiler profiler = null, TimeSpan? openTimeout = null, bool longRunning = false) where T : class
        {
            ConcurrentBag<object> bag;
            object cached;
            if (openTimeout == null && _idle.TryGetValue(Key<T>(uri, longRunning), out bag))
            {
                while (bag.TryTake(out cached))
                {
                    var client = (WCFClientChannel<T>)cached;
                    if (client.IsUsable)
                    {
                        client.Profiler = profiler;
                        return client;
                    }
                    client.Abort();
                }
            }
            return new WCFClientChannel<T>(uri, profiler, openTimeout, null, longRunning);
        }

        /// <summary>Gives a channel back: a usable one is kept for reuse, a faulted one is aborted.</summary>
        public static void DisposeClient<T>(WCFClientChannel<T> client) where T : class
        {
            if (client == null)
            {
                return;
            }
            if (!client.IsUsable)
            {
                client.Abort();
                return;
            }
            client.Profiler = null;
            _idle.GetOrAdd(Key<T>(client.Uri, client.LongRunning), k => new ConcurrentBag<object>()).Add(client);
        }

        /// <summary>Closes a channel for good (after a communication error) instead of keeping it.</summary>
        public static void DisposeAndCloseClient<T>(WCFClientChannel<T> client) where T : class
        {
            client?.Dispose();
        }

        /// <summary>Runs call on the given channel.</summary>
        public static R Invoke<T, R>(Func<T, R> call, WCFClientChannel<T> client, IDataStoreProfiler profiler = null) where T : class
        {
            var watch = Stopwatch.StartNew();
            try
            {
                return call(client.Call);
            }
            finally
            {
                (profiler ?? client.Profiler)?.CallCompleted(typeof(T).Name, watch.Elapsed);
            }
        }

        /// <summary>Runs call on the given channel.</summary>
        public static void Invoke<T>(Action<T> call, WCFClientChannel<T> client, IDataStoreProfiler profiler = null) where T : class
        {
            Invoke<T, object>(s => { call(s); return null; }, client, profiler);
        }

        /// <summary>
        /// Runs call on a channel to the server at uri: the channel is given back afterwards, or closed for good when
        /// the call failed.
        /// </summary>
        public static R Invoke<T, R>(Func<T, R> call, string uri, IDataStoreProfiler profiler = null, TimeSpan? openTimeout = null, TimeSpan? sendTimeout = null, bool longRunning = false) where T : class
        {
            WCFClientChannel<T> client = sendTimeout.HasValue
                ? new WCFClientChannel<T>(uri, profiler, openTimeout, sendTimeout, longRunning)
                : GetClient<T>(uri, profiler, openTimeout, longRunning);
            try
            {
                R result = Invoke(call, client, profiler);
                DisposeClient(client);
                return result;
            }
            catch (Exception)
            {
                DisposeAndCloseClient(client);
                throw;
            }
        }

        /// <summary>Runs call on a channel to the server at uri, as the returning overload does.</summary>
        public static void Invoke<T>(Action<T> call, string uri, IDataStoreProfiler profiler = null, TimeSpan? openTimeout = null, TimeSpan? sendTimeout = null, bool longRunning = false) where T : class
        {
            Invoke<T, object>(s => { call(s); return null; }, uri, profiler, openTimeout, sendTimeout, longRunning);
        }
    }
}
