/*
 * Limits requests per client id with a sliding window. Each client holds a queue of send
 * timestamps, and a send is allowed only while fewer than RequestsPerInterval timestamps fall
 * inside the last IntervalInSeconds. Clients must be registered with CreateOrUpdateClient before
 * IsOkToSend, GetConfig or ClearRequests, which throw for an unknown id. A 429 reported through
 * HandleTooManyRequests blocks the client until a given time, empties its window and counts the
 * event. Per-client state lives in a concurrent dictionary, and every change to a client's config
 * happens under a lock on that config object.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

using System;
using cyviRix.FrameworkBO.Interfaces.Util.HttpUtil;
using cyviRix.Framework.Interfaces;

namespace cyviRix.FrameworkBO.Util.HttpUtil
{
    /// <summary>
    /// Counters kept per client; TooManyRequests grows by one on each HandleTooManyRequests call
    /// and is not reset when the window is cleared.
    /// </summary>
    public class SlidingWindowRateLimiterStats
    {
        public int TooManyRequests { get; set; }
    }

    public class SlidingWindowRateLimiterClientConfig
    {
        public RateLimitingParametersDto RateLimitingParameters { get; }

        public int Capacity => RateLimitingParameters.RequestsPerInterval;
        public TimeSpan SlidingWindow { get; set; }
        public Queue<DateTimeOffset> Requests { get; set; } = new Queue<DateTimeOffset>();
        /// <summary>
        /// MinValue means not blocked; IsOkToSend refuses sends while the clock is before this
        /// time.
        /// </summary>
        public DateTimeOffset BlockedUntil { get; set; }
        public SlidingWindowRateLimiterStats Stats { get; set; } = new SlidingWindowRateLimiterStats();

        public SlidingWindowRateLimiterClientConfig(RateLimitingParametersDto rateLimitingParameters)
        {
            RateLimitingParameters = rateLimitingParameters;
            SlidingWindow = TimeSpan.FromSeconds(RateLimitingParameters.IntervalInSeconds);
            BlockedUntil = DateTimeOffset.MinValue;
        }

        /// <summary>
        /// Copy constructor used by GetConfig. It shares the same Requests queue and Stats object
        /// with the source, so changes made through the copy reach the live config.
        /// </summary>
        public SlidingWindowRateLimiterClientConfig(SlidingWindowRateLimiterClientConfig other)
        {
            RateLimitingParameters = other.RateLimitingParameters;
            SlidingWindow = other.SlidingWindow;
            Requests = other.Requests;
            BlockedUntil = other.BlockedUntil;
            Stats = other.Stats;
        }
    }

    /// <summary>
    /// Outcome of one send, built only through the three factories: success or failure with a
    /// response, or cancellation with none. The client sets WasRateLimited to show whether the send
    /// waited for a slot, and ResponseTime is the local time the result object was built.
    /// </summary>
    public class SendResult
    {
        public System.Net.Http.HttpResponseMessage Response { get; }
        public bool IsFailure { get; }
        public bool IsCancelled { get; }
        public DateTime ResponseTime { get; } = DateTime.Now;
        public bool WasRateLimited { get; set; }

        private SendResult(System.Net.Http.HttpResponseMessage response, bool isFailure, bool isCancelled, bool rateLimitedRequest = false)
        {
            Response = response;
            IsFailure = isFailure;
            IsCancelled = isCancelled;
            WasRateLimited = rateLimitedRequest;
        }

        public static SendResult Success(System.Net.Http.HttpResponseMessage response, bool rateLimitedRequest = false) => new SendResult(response, false, false, rateLimitedRequest);
        public static SendResult Failure(System.Net.Http.HttpResponseMessage response, bool rateLimitedRequest = false) => new SendResult(response, true, false, rateLimitedRequest);
        public static SendResult Cancelled(bool rateLimitedRequest = false) => new SendResult(null, false, true, rateLimitedRequest);
    }

    public class SlidingWindowRateLimiter : ISlidingWindowRateLimiter, IDisposable
    {
        private readonly ConcurrentDictionary<string, SlidingWindowRateLimiterClientConfig> _clientConfigs = new ConcurrentDictionary<string, SlidingWindowRateLimiterClientConfig>();
        private bool _disposed;
        private IClock _clock;

        public SlidingWindowRateLimiter(IClock clock)
        {
            _clock = clock;
        }

        public void CreateOrUpdateClient(RateLimitingParametersDto rateLimitingParameters)
        {
            // Rejects a zero or negative capacity or interval, and a blank client id, before
            // touching the dictionary.
            if (rateLimitingParameters.RequestsPerInterval <= 0)
            {
                throw new ArgumentException("Capacity must be greater than zero.", nameof(rateLimitingParameters.RequestsPerInterval));
            }

            if (rateLimitingParameters.IntervalInSeconds <= 0)
            {
                throw new ArgumentException("Refill rate in seconds must be greater than zero.", nameof(rateLimitingParameters.IntervalInSeconds));
            }

            if (string.IsNullOrWhiteSpace(rateLimitingParameters.ClientId))
            {
                throw new ArgumentException("ClientId is required.", nameof(rateLimitingParameters.ClientId));
            }

            // Replacing an existing client builds a new config, which starts with an empty window,
            // no block and zeroed stats.
            _clientConfigs.AddOrUpdate(rateLimitingParameters.ClientId,
                clientId => new SlidingWindowRateLimiterClientConfig(rateLimitingParameters),

                (clientId, existingConfig) => new SlidingWindowRateLimiterClientConfig(rateLimitingParameters)
            );
        }

        public SlidingWindowRateLimiterClientConfig GetConfig(string clientId)
        {
            if (!_clientConfigs.TryGetValue(clientId, out var config))
            {
                throw new ArgumentException($"GetConfig Client {clientId} is not configured.");
            }

            // Locking the config while copying keeps the copy from seeing a half-applied change
            // made by IsOkToSend or HandleTooManyRequests.
            lock (config)
            {
                return new SlidingWindowRateLimiterClientConfig(config);
            }
        }

        public void ClearRequests(string clientId)
        {
            if (!_clientConfigs.TryGetValue(clientId, out var config))
            {
                throw new ArgumentException($"ClearRequests Client {clientId} is not configured.");
            }

            lock (config)
            {
                config.Requests.Clear();
            }
        }

        public bool RemoveClient(string clientId)
        {
            return _clientConfigs.TryRemove(clientId, out _);
        }

        public void RemoveAllClients()
        {
            _clientConfigs?.Clear();
        }

        public bool IsOkToSend(string clientId)
        {
            if (!_clientConfigs.TryGetValue(clientId, out var config))
            {
                throw new ArgumentException($"GetConfig Client {clientId} is not configured.");
            }

            lock (config)
            {
                var now = _clock.UtcNow;

                // If we are currently blocked by a 429, we cannot proceed.
                if (now < config.BlockedUntil)
                {
                    return false;
                }

                while (config.Requests.Count > 0 && now - config.Requests.Peek() >= config.SlidingWindow)
                {
                    config.Requests.Dequeue(); // Remove expired timestamps
                }

                // With capacity 3 and a 10 second window, sends at seconds 0, 2 and 4 fill the
                // window. A call at second 9 gets false, and a call at second 10 drops the first
                // timestamp and is allowed.
                if (config.Requests.Count >= config.Capacity)
                {
                    return false; //  No available slots in the sliding window
                }

                // Record this request timestamp
                config.Requests.Enqueue(now);
                return true;
            }
        }


        public void HandleTooManyRequests(string clientId, int retryAfterSeconds)
        {
            if (!_clientConfigs.TryGetValue(clientId, out var config))
            {
                return;
            }

            lock (config)
            {
                // The block ends at the clock's Now plus the retry delay. Clearing the queue means
                // the client starts with a full window of capacity once the block ends.
                config.BlockedUntil = _clock.Now.AddSeconds(retryAfterSeconds);
                config.Requests.Clear(); // Clear requests timestamp in sliding window, DOSN'T reset stats
                config.Stats.TooManyRequests++;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Repeated calls return at once; the dictionary is cleared only when this is called from
        /// Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _clientConfigs.Clear();
            }

            _disposed = true;
        }
    }
}
