/*
 * Declares a disposable rate limiter keyed by a client id string. Clients are registered or
 * updated from RateLimitingParametersDto and queried with IsOkToSend. A retry-after value in
 * seconds can be applied to a client, and each client's configuration can be read back.
 */
using System;
using cyviRix.FrameworkBO.Util.HttpUtil;

namespace cyviRix.FrameworkBO.Interfaces.Util.HttpUtil
{
    public interface ISlidingWindowRateLimiter : IDisposable
    {
        void CreateOrUpdateClient(RateLimitingParametersDto rateLimitingParameters);

        bool IsOkToSend(string clientId);

        void ClearRequests(string clientId);

        void HandleTooManyRequests(string clientId, int retryAfterSeconds);

        bool RemoveClient(string clientId);

        void RemoveAllClients();
        
        SlidingWindowRateLimiterClientConfig GetConfig(string clientId);
    }
}
