/*
 * Obtains an OAuth client-credentials access token and keeps it in the injected cache under
 * Settings.AuthTokenCacheKey. GetNewTokenIfNeededAsync reads the cached token data and checks it
 * with IsTokenValid. Only when that check fails does it post a Basic-authenticated token request
 * through the sliding-window rate limiter, and then it stores or clears the parsed response. Reads
 * and writes of the cached data are wrapped in the static AuthorizationTokenGuard semaphore, which
 * every instance shares. The HTTP call runs outside that semaphore, so concurrent callers that
 * each see an invalid token may each send a request, and their responses are then stored one at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AppService.Caching.InMemory;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2;
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Interfaces.Util;
using cyviRix.FrameworkBO.Interfaces.Util.HttpUtil;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.HttpUtil;
using Newtonsoft.Json;

namespace FrameworkBO.Server.AiDocumentLinking.Kno2Client
{
    public class AidlKno2AuthenticationService : IAidlKno2AuthenticationService
    {
        public AuthTokenSettings Settings { get; set; }

        private readonly IDralanoCache _dralanoCache;
        private readonly IApHttpClientFactory _apHttpClientFactory;
        private readonly ISlidingWindowRateLimiterClient _rateLimiterClient;
        private readonly IAidlKno2ErrorResponseInterpreter _errorResponseInterpreter;
        private readonly IAiDocumentLinkingLogger _logger;
        /// <summary>
        /// Static, so one lock guards the token data for every instance in the process.
        /// SemaphoreSlim is not reentrant, so a method that already holds it reads the data through
        /// GetAuthorizationTokenDataNoLock rather than GetCurrentToken, which would wait on the
        /// same semaphore forever.
        /// </summary>
        private static readonly SemaphoreSlim AuthorizationTokenGuard = new SemaphoreSlim(1);

        public AidlKno2AuthenticationService(IDralanoCache dralanoCache,
                                             IApHttpClientFactory apHttpClientFactory,
                                             ISlidingWindowRateLimiterClient rateLimiterClient,
                                             IAidlKno2ErrorResponseInterpreter errorResponseInterpreter,
                                             IAiDocumentLinkingLogger logger)
        {
            _dralanoCache = dralanoCache;
            _apHttpClientFactory = apHttpClientFactory;
            _rateLimiterClient = rateLimiterClient;
            _errorResponseInterpreter = errorResponseInterpreter;
            _logger = logger;

            // The bias makes a token count as expired 10 seconds before its Expires time (see
            // IsTokenValid). Settings has a public setter, so the cache key and bias can be
            // replaced after construction.
            Settings = new AuthTokenSettings(tokenValidForSeconds: 120,
                                             tokenValidBiasInSeconds: 10,
                                             authTokenCacheKey: "Kno2DocumentsAuthToken");
        }

        /// <summary>
        /// Returns Success with no request while the cached token still passes IsTokenValid. The
        /// snapshot comes from GetCurrentToken, which releases the lock before returning, so
        /// another caller may change the cached data before the new response is stored.
        /// </summary>
        public async Task<CommandResult<AidlSendResponseResultType>> GetNewTokenIfNeededAsync(AidlKno2ConfigDto configDto)
        {
            AidlKno2AuthorizationTokenData authorizationTokenData = GetCurrentToken();

            if (IsTokenValid(authorizationTokenData))
            {
                return CommandResult.Success(AidlSendResponseResultType.Success);
            }

            var sendResult = await SendGetAuthTokenMessageAsync(configDto);
            return await ProcessGetAuthTokenResponseAsync(sendResult);
        }

        public class AuthTokenSettings
        {
            public string AuthTokenCacheKey { get; }
            public int TokenValidForSeconds { get; }
            public int TokenValidBiasInSeconds { get; }

            public AuthTokenSettings(int tokenValidForSeconds = 120, int tokenValidBiasInSeconds = 10, string authTokenCacheKey = "Kno2DocumentsAuthToken")
            {
                AuthTokenCacheKey = authTokenCacheKey;
                TokenValidForSeconds = tokenValidForSeconds;
                TokenValidBiasInSeconds = tokenValidBiasInSeconds;
            }
        }

        /// <summary>
        /// Returns the cached data wrapped in a new AidlKno2AuthorizationTokenData. When no entry
        /// exists, it first adds an empty one, so later lock-holding methods always find an object
        /// in the cache to update.
        /// </summary>
        public AidlKno2AuthorizationTokenData GetCurrentToken()
        {
            AuthorizationTokenGuard.Wait();
            try
            {
                var value = _dralanoCache.Get<AidlKno2AuthorizationTokenData>(Settings.AuthTokenCacheKey);
                if (value != null) return new AidlKno2AuthorizationTokenData(value);

                value = new AidlKno2AuthorizationTokenData(null);
                _dralanoCache.Add(Settings.AuthTokenCacheKey, value);
                return new AidlKno2AuthorizationTokenData(value);
            }
            finally
            {
                AuthorizationTokenGuard.Release();
            }
        }

        /// <summary>
        /// Takes the lock itself and reads through the NoLock helper, which also creates the empty
        /// cache entry if it is missing.
        /// </summary>
        public bool IsAuthorizationTokenExpired()
        {
            AuthorizationTokenGuard.Wait();
            try
            {
                AidlKno2AuthorizationTokenData authKeyData = GetAuthorizationTokenDataNoLock();
                return !IsTokenValid(authKeyData);
            }
            finally
            {
                AuthorizationTokenGuard.Release();
            }
        }

        /// <summary>
        /// Resets the fields on the object the cache returned, without calling Add again. The next
        /// IsTokenValid check then fails on the empty response DTO, and GetNewTokenIfNeededAsync
        /// fetches a new token.
        /// </summary>
        public void ClearAuthorizationToken()
        {
            AuthorizationTokenGuard.Wait();
            try
            {
                AidlKno2AuthorizationTokenData authKeyData = GetAuthorizationTokenDataNoLock();
                authKeyData.AuthorizationTokenFetched = null;
                authKeyData.AuthTokenResponseDto = new AidlKno2AuthTokenResponseDto();
            }
            finally
            {
                AuthorizationTokenGuard.Release();
            }
        }

        public void Reset() => ClearAuthorizationToken();

        /// <summary>
        /// Takes no lock; callers pass data they have already read. The null checks run in order,
        /// so a missing DTO, AccessToken or Expires each gives false before any parsing.
        /// </summary>
        public bool IsTokenValid(AidlKno2AuthorizationTokenData authorizationTokenData)
        {
            if (authorizationTokenData == null) return false;

            if (authorizationTokenData.AuthTokenResponseDto == null) return false;

            if (authorizationTokenData.AuthTokenResponseDto.AccessToken == null) return false;

            if (authorizationTokenData.AuthTokenResponseDto.Expires == null) return false;
            // Expires must match this pattern exactly: weekday abbreviation, day, month name,
            // four-digit year, 24-hour time and a literal GMT. Any other text makes ParseExact
            // throw a FormatException instead of returning false.
            var tokenDateExpires = DateTime.ParseExact(authorizationTokenData?.AuthTokenResponseDto?.Expires,
                                                       "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
                                                       System.Globalization.CultureInfo.InvariantCulture,
                                                       System.Globalization.DateTimeStyles.AdjustToUniversal);
            // With the 10-second bias and Expires at 12:00:00, a check at 11:59:49 gives 11:59:59,
            // which is earlier, so the token is valid. A check at 11:59:50 gives 12:00:00, which
            // is not earlier, so the token is rejected.
            return !(DateTime.UtcNow.AddSeconds(Settings.TokenValidBiasInSeconds) >= tokenDateExpires);
        }

        /// <summary>
        /// Same lookup-or-create as GetCurrentToken, but it returns the cached object itself so
        /// callers can change it in place. Call it only while AuthorizationTokenGuard is held.
        /// </summary>
        private AidlKno2AuthorizationTokenData GetAuthorizationTokenDataNoLock()
        {
            var value = _dralanoCache.Get<AidlKno2AuthorizationTokenData>(Settings.AuthTokenCacheKey);
            if (value != null) return value;

            value = new AidlKno2AuthorizationTokenData(null);
            _dralanoCache.Add(Settings.AuthTokenCacheKey, value);
            return value;
        }

        /// <summary>
        /// Validation runs inside the try, so a blank credential is logged by HandleException
        /// before the ArgumentException propagates. MaxMessageTimeout is read as seconds and
        /// cancels the rate-limited send. The token source is disposed once the send completes or
        /// fails.
        /// </summary>
        private async Task<SendResult> SendGetAuthTokenMessageAsync(AidlKno2ConfigDto configDto)
        {
            var client = _apHttpClientFactory.CreateClient();
            try
            {
                ValidateRequest(configDto);
                HttpRequestMessage request = CreateOAuthTokenRequest(configDto, client);
                int maxMessageTimeout = configDto.ProductParameters.AccessTokenRateLimiting.MaxMessageTimeout;

                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(maxMessageTimeout)))
                {
                    var sendRequest = new SlidingWindowRequestMessageSendRequest { RequestMessage = request, ClientId = configDto.ProductParameters.AccessTokenRateLimiting.ClientId };
                    return await SendRequestAsync(client, sendRequest, cts.Token);
                }
            }
            catch (AggregateException aex)
            {
                HandleException(aex);
                throw;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Checks AppId, UserName, Password and BaseUrl in that order and throws on the first blank
        /// one, so each call reports at most one missing field.
        /// </summary>
        private void ValidateRequest(AidlKno2ConfigDto configDto)
        {
            if (string.IsNullOrWhiteSpace(configDto.Credentials.AppId))
            {
                throw new ArgumentException("AppId is required but not defined, see Integration Partner.");
            }

            if (string.IsNullOrWhiteSpace(configDto.Credentials.UserName))
            {
                throw new ArgumentException("UserName is required but not defined, see Integration Partner.");
            }

            if (string.IsNullOrWhiteSpace(configDto.Credentials.Password))
            {
                throw new ArgumentException("Password is required but not defined, see Integration Partner.");
            }

            if (string.IsNullOrWhiteSpace(configDto.Credentials.BaseUrl))
            {
                throw new ArgumentException("BaseUrl is required but not defined, see Integration Partner.");
            }
        }

        private static HttpRequestMessage CreateOAuthTokenRequest(AidlKno2ConfigDto configDto, HttpClient client)
        {
            // BaseUrl is used exactly as configured, with "/api/token" appended directly after it.
            string url = $"{configDto.Credentials.BaseUrl}/api/token";
            // For user "a" and password "b", the ASCII bytes of "a:b" encode to "YTpi". ASCII
            // encoding turns any non-ASCII character in either value into "?" before encoding.
            string credentials = ConvertToBase64($"{configDto.Credentials.UserName}:{configDto.Credentials.Password}");

            // Credentials and AppId are placed on the client's default headers rather than on the
            // request message, so they go with every request made through this client.
            AddClientHeaders(client, credentials, configDto.Credentials.AppId);

            return CreateClientCredentialsRequestMessage(url);
        }

        private static HttpRequestMessage CreateClientCredentialsRequestMessage(string url)
        {
            // The form-encoded body is grant_type=client_credentials.
            var dict = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("grant_type", "client_credentials") };

            return new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(dict) };
        }

        private static string ConvertToBase64(string input) => Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(input));

        private static void AddClientHeaders(HttpClient client, string credentials, string appId)
        {
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
            client.DefaultRequestHeaders.Add("AppId", appId);
        }

        private async Task<SendResult> SendRequestAsync(HttpClient client, SlidingWindowRequestMessageSendRequest sendRequest, CancellationToken token)
        {
            return await _rateLimiterClient.SendAsync(client, sendRequest, token);
        }

        private void HandleException(Exception ex)
        {
            _logger.Instance().Error("AuthTokenService PostMessage Exception", ex);
        }

        /// <summary>
        /// Always throws. With an inner exception, it rethrows that exception with its original
        /// stack trace through ExceptionDispatchInfo. Without one, it wraps the aggregate in a
        /// DeveloperException.
        /// </summary>
        private void HandleException(AggregateException aex)
        {
            _logger.Instance().Error("AuthTokenService PostMessage AggregateException", aex);

            if (aex.InnerException == null)
            {
                throw new DeveloperException("AuthTokenService PostMessage Unhandled AggregateException", aex);
            }

            ExceptionDispatchInfo.Capture(aex.InnerException).Throw();
        }

        /// <summary>
        /// Runs under the lock because it writes the shared cached token data. Each failure path
        /// resets the data to no fetch time and an empty response DTO, so IsTokenValid rejects it
        /// and the next call fetches again.
        /// </summary>
        private async Task<CommandResult<AidlSendResponseResultType>> ProcessGetAuthTokenResponseAsync(SendResult sendResult)
        {
            await AuthorizationTokenGuard.WaitAsync();

            try
            {
                AidlKno2AuthorizationTokenData authorizationTokenData = GetAuthorizationTokenDataNoLock();

                if (sendResult.Response.IsSuccessStatusCode == false)
                {
                    authorizationTokenData.AuthorizationTokenFetched = null;
                    authorizationTokenData.AuthTokenResponseDto = new AidlKno2AuthTokenResponseDto();
                    (string error, string content) = await _errorResponseInterpreter.InterpretError(sendResult.Response, "Authentication");
                    return CommandResult.Failure<AidlSendResponseResultType>(error);
                }

                var resultAsString = Encoding.UTF8.GetString(sendResult.Response.Content.ReadAsByteArrayAsync().Result);
                // The fetch time is recorded before the body is checked and is cleared again below
                // if no access token is found.
                authorizationTokenData.AuthorizationTokenFetched = DateTime.Now;
                var authTokenResponseDto = JsonConvert.DeserializeObject<AidlKno2AuthTokenResponseDto>(resultAsString);
                authorizationTokenData.AuthTokenResponseDto = authTokenResponseDto;

                // A success status is not enough: a blank AccessToken is treated as a failure, and
                // the raw body is appended to the failure message.
                if (string.IsNullOrWhiteSpace(authorizationTokenData.AuthTokenResponseDto?.AccessToken))
                {
                    authorizationTokenData.AuthorizationTokenFetched = null;
                    authorizationTokenData.AuthTokenResponseDto = new AidlKno2AuthTokenResponseDto();
                    return CommandResult.Failure<AidlSendResponseResultType>("Unable to get Token from Response. " + resultAsString);
                }

                _logger.Instance().Info("Send Authentication Request (SUCCESS) Document Id Kno2 Expires " + authorizationTokenData.AuthTokenResponseDto?.Expires);
                return CommandResult.Success<AidlSendResponseResultType>(AidlSendResponseResultType.Success);
            }
            finally
            {
                AuthorizationTokenGuard.Release();
            }
        }
    }
}
