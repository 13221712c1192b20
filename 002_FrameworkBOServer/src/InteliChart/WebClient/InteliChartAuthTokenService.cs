/*
 * Obtains and caches the bearer token used with the InteliChart API. The token sits in a shared
 * cache entry under a fixed key, and every read or change of that entry happens while holding one
 * static semaphore. Callers check IsAuthorizationTokenExpired first and call
 * GetAuthTokenFromInteliChart only when it reports expired. That call posts the client id to the
 * authentication address and records the exchange in the message log. It stores the token and its
 * fetch time only when a non-blank access_token comes back. ResetAuthorizationTokenFetched clears
 * the fetch time, so the next expiry check reports expired.
 */
using System;
using Exceptions = cyviRix.Framework.Exceptions;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using AppService.Caching.InMemory;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Interfaces.Util;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using Newtonsoft.Json;
using HttpContent = System.Net.Http.HttpContent;
using HttpRequestMessage = System.Net.Http.HttpRequestMessage;
using HttpResponseMessage = System.Net.Http.HttpResponseMessage;
using StringContent = System.Net.Http.StringContent;

namespace FrameworkBO.Server.InteliChart.WebClient
{
    public class InteliChartAuthTokenService : IInteliChartAuthTokenService
    {
        public const string IcAuthorizationTokenCacheKey = "IcAuthorizationTokenData";
        public const int TokenValidForMinutes = 60;
        /// <summary>
        /// Together with TokenValidForMinutes this treats a token as expired once more than 58
        /// minutes (60 - 2) have passed since it was fetched.
        /// </summary>
        public const int TokenValidBiasInMinutes = 2;
        private readonly IInteliChartIcMessageLogger _icMessageLogger;
        private readonly IWebClientConfig _webClientConfig;
        private readonly IDralanoCache _dralanoCache;
        private readonly IApHttpClientFactory _apHttpClientFactory;
        private readonly IInteliChartLogger _logger;

        public InteliChartAuthTokenService(IInteliChartIcMessageLogger icMessageLogger, IWebClientConfig webClientConfig,
            IDralanoCache dralanoCache, IApHttpClientFactory apHttpClientFactory, IInteliChartLogger logger)
        {
            _webClientConfig = webClientConfig;
            _icMessageLogger = icMessageLogger;
            _dralanoCache = dralanoCache;
            _apHttpClientFactory = apHttpClientFactory;
            _logger = logger;
        }

        /// <summary>
        /// Static, so all instances in the process share it; with a count of 1 it is not
        /// re-entrant, which is why code already holding it must use
        /// GetAuthorizationTokenDataNoLock rather than GetAuthorizationTokenData or it would block
        /// on itself.
        /// </summary>
        private static readonly SemaphoreSlim AuthorizationTokenGuard = new SemaphoreSlim(1);

        /// <summary>
        /// Returns a readonly copy of the IcAuthorizationToken from the cache.
        /// This token should not be forwarded at any time except to the InteliChart WebService
        /// </summary>
        public IcAuthorizationTokenData GetAuthorizationTokenData()
        {
            AuthorizationTokenGuard.Wait();
            try
            {
                var icAuthorizationTokenData = _dralanoCache.Get<IcAuthorizationTokenData>(IcAuthorizationTokenCacheKey);
                if (icAuthorizationTokenData != null) return new IcAuthorizationTokenData(icAuthorizationTokenData);

                icAuthorizationTokenData = new IcAuthorizationTokenData();
                // A missing entry is created and stored so later calls, including the lock-free
                // helper, find the same entry instead of creating another.
                _dralanoCache.Add(IcAuthorizationTokenCacheKey, icAuthorizationTokenData);
                return new IcAuthorizationTokenData(icAuthorizationTokenData);
            }
            finally
            {
                AuthorizationTokenGuard.Release();
            }
        }

        /// <summary>
        /// Same lookup without taking the lock; callers must already hold AuthorizationTokenGuard,
        /// and they set fields on the returned object, relying on those changes reaching the cached
        /// entry.
        /// </summary>
        private IcAuthorizationTokenData GetAuthorizationTokenDataNoLock()
        {
            var icAuthorizationTokenData = _dralanoCache.Get<IcAuthorizationTokenData>(IcAuthorizationTokenCacheKey);

            if (icAuthorizationTokenData != null) return icAuthorizationTokenData;

            icAuthorizationTokenData = new IcAuthorizationTokenData();
            _dralanoCache.Add(IcAuthorizationTokenCacheKey, icAuthorizationTokenData);

            return icAuthorizationTokenData;
        }

        /// <summary>
        /// Checks for expiration and returns true if the token is no longer valid for use
        /// uses a lock to access the cache and is thread safe.
        /// </summary>
        public bool IsAuthorizationTokenExpired()
        {
            IcAuthorizationTokenData icAuthorizationTokenData;
            AuthorizationTokenGuard.Wait();
            try
            {
                icAuthorizationTokenData = GetAuthorizationTokenDataNoLock();
                // A missing token and a missing fetch time both count as expired, so a fresh empty
                // entry always triggers a fetch.
                if (icAuthorizationTokenData?.AuthorizationToken == null) return true;
                if (icAuthorizationTokenData.AuthorizationTokenFetched == null) return true;
                var now = DateTime.Now;
                var span = now.Subtract(icAuthorizationTokenData.AuthorizationTokenFetched.Value);
                // Example: fetched at 10:00, a check at 10:58:30 gives 58.5 > 58 and reports
                // expired, while a check at 10:57 gives 57 and reports valid; DateTime.Now matches
                // the local time stamped when the token is stored.
                return span.TotalMinutes > TokenValidForMinutes - TokenValidBiasInMinutes;
            }
            finally
            {
                AuthorizationTokenGuard.Release();
            }
        }

        /// <summary>
        /// Attempts to get a authentication token used to authenticate with the InteliChart WebService API
        /// It should check IsAuthorizationTokenExpired() before calling this function and
        /// only if expired should this method fetch another.
        /// </summary>
        /// <returns>SendResponseResultType.Success on 200 OK, returns SendResponseResultType.NotAuthorize on all else
        /// However, this sets payloadContext.StatusCode with the exact status code received.</returns>
        public SendResponseResultType GetAuthTokenFromInteliChart()
        {
            var webClientConfigData = _webClientConfig.GetConfigData();
            // Builds the request body and the payload context that collects everything later
            // written to the message log.
            var content = GenerateAuthContent(webClientConfigData, out var payloadContext);
            // The request content is formatted into a JSON snapshot before sending, so the log
            // keeps what was posted.
            var rawSend = WebClientHttpHelpers.HttpContentFormatter(payloadContext.MessageName, content);
            var response = SendGetAuthTokenMessage(payloadContext, content, webClientConfigData, out var rawReturn);
            var success = ProcessGetAuthTokenResponse(payloadContext, response, rawReturn, rawSend);
            // The exchange is logged whether or not authentication succeeded, but an exception
            // from sending propagates before this line and skips the log.
            _icMessageLogger.WriteTo_IcMessageLog(payloadContext);
            // A bad status and a blank token both collapse to NotAuthorized; the exact HTTP status
            // is still kept in payloadContext.StatusCode.
            if (!success) return SendResponseResultType.NotAuthorized;
            return SendResponseResultType.Success;
        }

        /// <summary>
        /// Leaves the token string in place; clearing only the fetch time is enough for
        /// IsAuthorizationTokenExpired to return true.
        /// </summary>
        public void ResetAuthorizationTokenFetched()
        {
            AuthorizationTokenGuard.Wait();
            try
            {
                GetAuthorizationTokenDataNoLock().AuthorizationTokenFetched = null;
            }
            finally
            {
                AuthorizationTokenGuard.Release();
            }
        }

        #region Methods to call the Api for a request for a token
        private HttpContent GenerateAuthContent(
            WebClientConfigData webClientConfigData, out PayloadContext payloadContext)
        {
            // The scope is always "All", and the client id comes from the web client
            // configuration.
            var body = new AuthBodyDto { client_id = webClientConfigData.DralanoClientId, scope = "All" };
            payloadContext = new PayloadContext("Authentication", "Authentication", null) { Payload = body };
            // The body is sent as UTF-8 JSON with the shared application/json content type.
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, WebClientHttpHelpers.ContentType);
            return content;
        }

        private HttpResponseMessage SendGetAuthTokenMessage(
            PayloadContext payloadContext,
            HttpContent content,
            WebClientConfigData webClientConfigData,
            out string rawReturn)
        {
            // SendCount and SentDateTime are set before posting, in UTC; RepliedDateTime is set
            // only once a response arrives.
            payloadContext.SendCount++;
            payloadContext.SentDateTime = DateTime.UtcNow;

            var client = _apHttpClientFactory.CreateClient();
            try
            {
                // Blocking on Result wraps failures in an AggregateException, which is caught
                // below.
                var result = client.PostAsync(webClientConfigData.AuthenticationAddress, content).Result;
                payloadContext.RepliedDateTime = DateTime.UtcNow;
                var readAsStringAsync = result.Content.ReadAsByteArrayAsync();
                rawReturn = Encoding.UTF8.GetString(readAsStringAsync.Result);
                return result;
            }
            catch (AggregateException e)
            {
                _logger.Instance().Error($"AuthTokenService PostMessage {payloadContext.MessageName} AggregateException", e);
                // An AggregateException without an inner exception is wrapped in a
                // DeveloperException instead.
                if (e.InnerException == null) throw new DeveloperException("AuthTokenService PostMessage Unhandled AggregateException", e);
                // Rethrows the inner exception with its original stack trace; the throw after it
                // is not reached at run time and only lets the method end without returning a
                // value.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw e.InnerException;
            }
            catch (Exception e)
            {
                _logger.Instance().Error($"AuthTokenService PostMessage {payloadContext.MessageName} Exception", e);
                // Any other exception is logged and rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// Takes the lock because it writes the cached token entry that the expiry check reads.
        /// </summary>
        private bool ProcessGetAuthTokenResponse(PayloadContext payloadContext, HttpResponseMessage result, string rawReturn, string rawSend)
        {
            AuthorizationTokenGuard.Wait();
            try
            {
                var icAuthorizationTokenData = GetAuthorizationTokenDataNoLock();

                payloadContext.RawReturn = rawReturn;
                payloadContext.RawSend = rawSend;
                payloadContext.StatusCode = result.StatusCode;
                // On a non-success status both the token and the fetch time are cleared, so the
                // next expiry check returns true.
                if (!result.IsSuccessStatusCode)
                {
                    payloadContext.DiagnosticMessage =
                        "The InteliChart Job could not Authenticate with the InteliChart API.";
                    icAuthorizationTokenData.AuthorizationTokenFetched = null;
                    icAuthorizationTokenData.AuthorizationToken = null;
                    return false;
                }

                // Stamped only after a usable token has been parsed.

                var authTokenDto = JsonConvert.DeserializeObject<AuthTokenDto>(rawReturn);

                // A body that deserializes to null, or has no access_token, leaves the token null
                // and fails the blank check below.
                icAuthorizationTokenData.AuthorizationToken = authTokenDto?.access_token;

                if (string.IsNullOrWhiteSpace(icAuthorizationTokenData.AuthorizationToken))
                {
                    icAuthorizationTokenData.AuthorizationTokenFetched = null;
                    icAuthorizationTokenData.AuthorizationToken = null;
                    payloadContext.DiagnosticMessage =
                        "The InteliChart Job could not Authenticate with the InteliChart API (null token returned).";
                    return false;
                }

                // Stamped in local time, matching the DateTime.Now comparison in
                // IsAuthorizationTokenExpired.
                icAuthorizationTokenData.AuthorizationTokenFetched = DateTime.Now;
                payloadContext.DiagnosticMessage =
                    "The InteliChart Job Authenticated with the InteliChart API.";
                return true;
            }
            finally
            {
                AuthorizationTokenGuard.Release();
            }
        }
        #endregion
    }
}
