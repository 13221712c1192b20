/*
 * Wraps one SlidingWindowRateLimiter supplied by the constructor and passes client creation,
 * removal and reset through to it. Dispose disposes that limiter and drops the reference, after
 * which CreateOrUpdateClient throws ObjectDisposedException and GetRateLimiter returns null.
 */
using System;

using cyviRix.FrameworkBO.Interfaces.Util.HttpUtil;

namespace cyviRix.FrameworkBO.Util.HttpUtil
{
    public class SlidingTokenBucketRateLimiterFactory : ISlidingTokenBucketRateLimiterFactory, IDisposable
    {
        private SlidingWindowRateLimiter _rateLimiter;

        public SlidingTokenBucketRateLimiterFactory(SlidingWindowRateLimiter rateLimiter)
        {
            _rateLimiter = rateLimiter;
        }

        public void CreateOrUpdateClient(RateLimitingParametersDto rateLimitingParameters)
        {
            if(_rateLimiter == null)
            {
                throw new ObjectDisposedException("SlidingTokenBucketRateLimiterFactory", "The rate limiter has been disposed.");
            }

            _rateLimiter.CreateOrUpdateClient(rateLimitingParameters);
        }

        public ISlidingWindowRateLimiter GetRateLimiter()
        {
            return _rateLimiter;
        }

        public bool RemoveClient(string clientId)
        {
            return _rateLimiter.RemoveClient(clientId);
        }

        public void Reset()
        {
            // Reset clears every configured client but keeps the limiter, so clients must be
            // configured again with CreateOrUpdateClient before IsOkToSend is called for them.
            _rateLimiter?.RemoveAllClients();
        }

        public void Dispose()
        {
            _rateLimiter?.Dispose();
            _rateLimiter = null;
        }
    }
}
