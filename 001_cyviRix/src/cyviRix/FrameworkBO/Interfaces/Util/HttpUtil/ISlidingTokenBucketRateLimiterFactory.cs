/*
 * Declares a disposable factory that hands out an ISlidingWindowRateLimiter and lets callers add,
 * update or remove clients, or reset it.
 */
using System;

namespace cyviRix.FrameworkBO.Interfaces.Util.HttpUtil
{
    public interface ISlidingTokenBucketRateLimiterFactory : IDisposable
    {
        ISlidingWindowRateLimiter GetRateLimiter();

        void CreateOrUpdateClient(FrameworkBO.Util.HttpUtil.RateLimitingParametersDto rateLimitingParameters);

        bool RemoveClient(string clientId);

        void Reset();
    }
}
