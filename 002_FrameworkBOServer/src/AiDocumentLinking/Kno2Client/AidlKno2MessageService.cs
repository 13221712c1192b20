/*
 * Sends one configured Kno2 HTTP request in up to three attempts and records the outcome on the
 * passed AidlKno2Context. Each attempt builds a fresh HttpRequestMessage from the context's
 * RequestConfiguration. It sends that message through the sliding-window rate limiter client with
 * a per-message timeout, and the token service attaches a Bearer token. ProcessResponseAsync
 * classifies the reply: a 401 or 429 asks for another attempt, and anything else ends the loop
 * with the context's SendResult. The token service gets the config and context through its
 * properties, so those assignments must come before the rate limiter call.
 */
using FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2;
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;
using cyviRix.FrameworkBO.Interfaces.Util;
using cyviRix.FrameworkBO.Interfaces.Util.HttpUtil;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.HttpUtil;
using cyviRix.Framework.Exceptions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace FrameworkBO.Server.AiDocumentLinking.Kno2Client
{
    /// <summary>
    ///     Provides the necessary functionality to send messages using HTTP with rate limiting and authentication checks.
    /// </summary>
    public class AidlKno2MessageService : IAidlKno2MessageService
    {
        private readonly IAidlKno2AuthenticationService _authenticationService;

        private readonly IAidlKno2TokenService _tokenService;
        private readonly IApHttpClientFactory _apHttpClientFactory;
        private readonly IAiDocumentLinkingLogger _logger;

        /// <summary>
        /// Sends the request for the configured client id and supplies the retry delay read from a
        /// 429 response.
        /// </summary>
        private readonly ISlidingWindowRateLimiterClient _rateLimiterClient;
        /// <summary>
        /// Provides the limiter that is told to back off for a client after a 429 reply.
        /// </summary>
        private readonly ISlidingTokenBucketRateLimiterFactory _rateLimiterFactory;
        private readonly IAidlKno2ErrorResponseInterpreter _errorResponseInterpreter;

        public AidlKno2MessageService(
            IAidlKno2AuthenticationService authenticationService,
            IAidlKno2TokenService tokenService,
            IApHttpClientFactory apHttpClientFactory,
            ISlidingWindowRateLimiterClient rateLimiterClient,
            ISlidingTokenBucketRateLimiterFactory rateLimiterFactory,
            IAidlKno2ErrorResponseInterpreter errorResponseInterpreter,
            IAiDocumentLinkingLogger logger)
        {
            _apHttpClientFactory = apHttpClientFactory;
            _tokenService = tokenService;
            _logger = logger;
            _rateLimiterFactory = rateLimiterFactory;
            _rateLimiterClient = rateLimiterClient;
            _errorResponseInterpreter = errorResponseInterpreter;
            _authenticationService = authenticationService;
        }

        /// <summary>
        /// An instance built this way has only the authentication service set, while the send path
        /// also uses the members assigned by the other constructor.
        /// </summary>
        public AidlKno2MessageService(IAidlKno2AuthenticationService aidlKno2AuthenticationService)
        {
            _authenticationService = aidlKno2AuthenticationService;
        }

        public async Task<AidlSendResponseResultType> SendMessageAsync(AidlKno2Context kno2Content,
            AidlKno2ConfigDto configDto)
        {
            return await SendMessageToServerAsync(kno2Content, configDto);
        }

        /// <summary>
        /// Returns as soon as an attempt does not ask for a retry, and TrySendMessageAsync asks
        /// only after a 401 or 429. Trace: a 401 on every attempt clears the token three times,
        /// leaves the loop, and RetriesExhausted keeps NotAuthorized.
        /// </summary>
        private async Task<AidlSendResponseResultType> SendMessageToServerAsync(AidlKno2Context kno2Content,
            AidlKno2ConfigDto configDto)
        {
            const int maxRetries = 3;
            var attempt = 0;
            while (attempt < maxRetries)
            {
                try
                {
                    // Later attempts log the previous outcome and clear the response fields left
                    // by the earlier attempt before resending.
                    if (attempt > 0)
                    {
                        SetupForRetry(kno2Content);
                    }

                    var httpClient = _apHttpClientFactory.CreateClient();

                    // False means the outcome is final (success, failure, cancellation or a null
                    // post result), so the result already stored on the context is returned.
                    if (!await TrySendMessageAsync(httpClient, kno2Content, configDto))
                    {
                        return kno2Content.SendResult;
                    }

                    // Reached only when ProcessResponseAsync asked for a retry, so the token is
                    // cleared after a 429 as well as after a 401.
                    _authenticationService.ClearAuthorizationToken();
                }
                catch (HttpRequestException ex)
                {
                    // Only HttpRequestException is caught here, and it ends the loop with Failure
                    // instead of retrying. Other exception types, such as the
                    // InvalidOperationException raised for status 465, propagate to the caller.
                    HandleSendException(ex, attempt, maxRetries, kno2Content);
                    return AidlSendResponseResultType.Failure;
                }

                attempt++;
            }

            // Reached only when all three attempts asked for a retry.
            RetriesExhausted(kno2Content);
            return kno2Content.SendResult;
        }

        private void SetupForRetry(AidlKno2Context kno2Content)
        {
            _logger.Instance().InfoFormat(
                "Resending {0} Previous Result FailureReason {1} StatusCode {2} SendResult: {3}",
                kno2Content.RequestConfiguration.MessageName, kno2Content.FailureReason, kno2Content.StatusCode, kno2Content.SendResult);
            kno2Content.ClearResponse();
        }

        private void RetriesExhausted(AidlKno2Context kno2Content)
        {
            // A final NotAuthorized is kept, and any other last result, such as the one after
            // three 429 replies, becomes Failure.
            if (kno2Content.SendResult != AidlSendResponseResultType.NotAuthorized)
            {
                kno2Content.SetSendResult(AidlSendResponseResultType.Failure);
            }

            var logInfo = $"AidlDocumentMessageService.SendMessageToServerAsync (Retries Exhausted) {kno2Content.GetLogIdentifier()}";
            _logger.Instance().Error(logInfo);
        }

        private async Task<bool> TrySendMessageAsync(HttpClient httpClient, AidlKno2Context kno2Content, AidlKno2ConfigDto configDto)
        {
            // The request is rebuilt on every attempt because HttpClient will not send an
            // HttpRequestMessage that has already been sent.
            var requestMessage = BuildHttpRequestMessage(kno2Content);

            var sendResponse = await PostMessageAsync(httpClient, requestMessage, kno2Content, configDto);
            // A null result from the rate limiter client leaves the context's current SendResult
            // as the answer.
            if (sendResponse == null)
            {
                return false;
            }

            kno2Content.RepliedDateTime = DateTime.UtcNow;

            // True means retry: ProcessResponseAsync has already recorded NotAuthorized for a 401
            // or passed a 429's delay to the rate limiter.
            if (await ProcessResponseAsync(kno2Content, sendResponse, configDto))
            {
                return true;
            }

            // A cancelled send keeps the Cancelled result set by ProcessResponseAsync. Otherwise
            // the status decides, so 200 gives Success and 500 gives Failure.
            if (!sendResponse.IsCancelled)
            {
                kno2Content.SetSendResult(DetermineSendResponse(sendResponse.Response));
            }
            return false;
        }

        private HttpRequestMessage BuildHttpRequestMessage(AidlKno2Context kno2Content)
        {
            ValidateRequestData(kno2Content);

            var uriBuilder = CreateUriBuilder(kno2Content);
            AddQueryParameters(uriBuilder, kno2Content.RequestConfiguration.QueryParameters);

            // Stamped when the request is built, before the request passes through the rate
            // limiter client.
            kno2Content.SentDateTime = DateTime.UtcNow;

            var requestMessage = new HttpRequestMessage(
                kno2Content.RequestConfiguration.GetHttpMethod(),
                uriBuilder.Uri);

            AddRequestHeaders(requestMessage, kno2Content);
            AddBodyParameters(requestMessage, kno2Content);

            return requestMessage;
        }

        private void ValidateRequestData(AidlKno2Context kno2Content)
        {
            if (kno2Content == null || kno2Content.RequestConfiguration == null)
            {
                throw new ArgumentNullException(nameof(kno2Content),
                    "Kno2Content or RequestConfiguration cannot be null.");
            }

            var baseUrl = kno2Content.RequestConfiguration.BaseUrl;
            var resourcePath = kno2Content.RequestConfiguration.ResourcePath;

            if (string.IsNullOrWhiteSpace(baseUrl) || string.IsNullOrWhiteSpace(resourcePath))
            {
                throw new ArgumentException("BaseUrl or ResourcePath cannot be null or empty.");
            }
        }

        private UriBuilder CreateUriBuilder(AidlKno2Context kno2Content)
        {
            var baseUrl = kno2Content.RequestConfiguration.BaseUrl;
            var resourcePath = kno2Content.RequestConfiguration.ResourcePath;

            // The two parts are joined with a single slash, so a BaseUrl that ends in '/' produces
            // a double slash before the resource path.
            return new UriBuilder(baseUrl + $"/{resourcePath}");
        }

        /// <summary>
        /// Entries with a blank key or a null value are skipped. Keys and values are URL-encoded
        /// when the query string is produced.
        /// </summary>
        private void AddQueryParameters(UriBuilder uriBuilder,
            IReadOnlyDictionary<string, string?>? queryParameters)
        {
            if (queryParameters == null || queryParameters.Count == 0)
            {
                return;
            }

            // ParseQueryString on an empty string gives a writable collection whose ToString
            // builds the 'key=value&...' form.
            var query = HttpUtility.ParseQueryString(string.Empty);

            foreach (var key in queryParameters.Keys.Where(key => !string.IsNullOrWhiteSpace(key) && queryParameters[key] != null))
            {
                query[key] = queryParameters[key];
            }

            // Assigning Query replaces any query string already present in BaseUrl or
            // ResourcePath.
            uriBuilder.Query = query.ToString();
        }

        private void AddRequestHeaders(HttpRequestMessage requestMessage, AidlKno2Context kno2Content)
        {
            if (kno2Content.RequestConfiguration.RequestHeaders == null ||
                kno2Content.RequestConfiguration.RequestHeaders.Count == 0)
            {
                return;
            }

            var requestHeaders = kno2Content.RequestConfiguration.RequestHeaders;

            // Headers with blank names or null values are skipped. Headers.Add throws for content
            // headers such as Content-Type, because those belong on the request content.
            foreach (var key in requestHeaders.Keys.Where(key => !string.IsNullOrWhiteSpace(key) && requestHeaders[key] != null))
            {
                requestMessage.Headers.Add(key, kno2Content.RequestConfiguration.RequestHeaders[key]);
            }
        }

        private void AddBodyParameters(HttpRequestMessage requestMessage, AidlKno2Context kno2Content)
        {
            if (kno2Content.RequestConfiguration.BodyParameters == null ||
                kno2Content.RequestConfiguration.BodyParameters.Count == 0)
            {
                return;
            }

            // Body parameters are copied into a Dictionary and serialized as one JSON object with
            // a UTF-8 application/json content type. With no parameters, the request has no body.
            var content = new StringContent(
                JsonConvert.SerializeObject(kno2Content.RequestConfiguration.BodyParameters
                    .ToDictionary(key => key.Key, val => val.Value)),
                Encoding.UTF8,
                "application/json"
            );

            requestMessage.Content = content;
        }

        private async Task<SendResult?> PostMessageAsync(
            HttpClient httpClient, HttpRequestMessage requestMessage,
            AidlKno2Context kno2Content,
            AidlKno2ConfigDto configDto)
        {
            try
            {
                // MaxMessageTimeout is read as seconds, so a value of 30 gives a token that
                // cancels 30 seconds after the source is created.
                var maxMessageTimeout = configDto.ProductParameters.MessageRateLimiting.MaxMessageTimeout;
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(maxMessageTimeout)))
                {
                    // HandleTooManyRequests is false here because 429 replies are handled in
                    // ProcessResponseAsync, which reports the delay to the rate limiter and asks
                    // for a retry.
                    var sendRequest = new SlidingWindowRequestMessageSendRequest
                    {
                        RequestMessage = requestMessage,
                        ClientId = configDto.ProductParameters.MessageRateLimiting.ClientId,
                        HandleTooManyRequests = false
                    };

                    // The token delegate receives only the request message, so the config and
                    // context it needs travel through these properties and must be set before
                    // SendAsync runs.
                    _tokenService.Kno2Config = configDto;
                    _tokenService.Kno2Content = kno2Content;
                    SetAuthenticationDelegate setTokenDelegate = _tokenService.SetTokenAsync;

                    return await _rateLimiterClient.SendAsync(httpClient,
                        sendRequest,
                        setTokenDelegate,
                        cts.Token);
                }
            }
            catch (AggregateException ae)
            {
                kno2Content.SetSendResult(AidlSendResponseResultType.Failure);
                _logger.Instance().Error($"PostMessage {kno2Content.GetLogIdentifier()} AggregateException", ae);
                // An AggregateException is unwrapped: with no inner exception it becomes a
                // DeveloperException, and otherwise the inner exception is rethrown with its
                // original stack trace.
                if (ae.InnerException == null)
                {
                    throw new DeveloperException("PostMessage Unhandled AggregateException", ae);
                }

                ExceptionDispatchInfo.Capture(ae.InnerException).Throw();
                throw ae.InnerException;
            }
            catch (Exception innerException)
            {
                // Any other exception, including HttpRequestException, marks the context as failed
                // and is rethrown. SendMessageToServerAsync turns HttpRequestException into a
                // Failure result.
                kno2Content.SetSendResult(AidlSendResponseResultType.Failure);
                var logInfo = $"AidlKno2MessageService.PostMessage (InvalidOperationException) {kno2Content.GetLogIdentifier()} {innerException.Message}";
                _logger.Instance().Error(logInfo, innerException);
                throw;
            }
        }

        private void HandleSendException(HttpRequestException ex, int attempt, int maxRetries, AidlKno2Context kno2Content)
        {
            _logger.Instance().Error($"Error sending Message {kno2Content.RequestConfiguration.MessageName}. Attempt {attempt + 1}", ex);

            if (attempt == maxRetries)
            {
                kno2Content.SetSendResult(AidlSendResponseResultType.Failure);
            }
        }

        private async Task<bool> ProcessResponseAsync(AidlKno2Context kno2Content, SendResult sendResult, AidlKno2ConfigDto configDto)
        {
            // A cancelled send returns false so the loop stops, and TrySendMessageAsync leaves
            // this Cancelled result in place.
            if (sendResult.IsCancelled)
            {
                kno2Content.RawReturn = "Request Cancelled";
                kno2Content.SetFailureReason("Request Cancelled", AidlSendResponseResultType.Cancelled);
                return false;
            }

            var response = sendResult.Response;
            kno2Content.SetStatusCode(response.StatusCode);

            // A success status never asks for a retry, because GetContentFromResponseAsync returns
            // false on every path.
            if (response.IsSuccessStatusCode)
            {
                return await GetContentFromResponseAsync(kno2Content, response);
            }

            var messageName = kno2Content.RequestConfiguration.MessageName;
            // The interpreter supplies the failure text and raw body for every non-success status
            // before the special cases below refine the result.
            var (failureReason, rawReturn) = await _errorResponseInterpreter.InterpretError(sendResult.Response, messageName);
            kno2Content.RawReturn = rawReturn;
            kno2Content.SetFailureReason(failureReason, AidlSendResponseResultType.Failure);

            // A 401 is marked NotAuthorized and returns true, so the loop clears the token and
            // tries again.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                kno2Content.SetFailureReason("Not Authorized", AidlSendResponseResultType.Failure);
                kno2Content.SetSendResult(AidlSendResponseResultType.NotAuthorized);
                return true;
            }

            // Status 465 ends the send with an InvalidOperationException that carries the response
            // body, and the retry loop does not catch it.
            if ((int)response.StatusCode == 465)
            {
                ThrowHttpClientNotSetupForTest(response);
            }

            // A 429 asks for a retry, since TooManyRequestsResponseReceived always returns true.
            // Any other error status returns false and ends with Failure.
            return (int)response.StatusCode == 429 &&
                   TooManyRequestsResponseReceived(kno2Content, configDto, response);
        }

        private bool TooManyRequestsResponseReceived(AidlKno2Context kno2Content,
            AidlKno2ConfigDto configDto,
            HttpResponseMessage response)
        {
            var clientId = configDto.ProductParameters.MessageRateLimiting.ClientId;
            // The delay is read from the 429 response for this client id and handed to the rate
            // limiter for that client.
            var retryAfterSeconds = _rateLimiterClient.GetRetryDelay(clientId, response, 0);
            _logger.Instance().InfoFormat("ProcessResponse TooManyRequests ClientId {0} {1} RetryAfterSeconds {2}",
                clientId, kno2Content.GetLogIdentifier(), retryAfterSeconds);
            _rateLimiterFactory.GetRateLimiter().HandleTooManyRequests(clientId, retryAfterSeconds);

            return true;
        }

        private async Task<bool> GetContentFromResponseAsync(AidlKno2Context kno2Content,
            HttpResponseMessage response)
        {
            try
            {
                // Binary responses keep the raw bytes and put a fixed note in RawReturn instead of
                // the text.
                if (kno2Content.IsResponseBinaryContent && response.IsSuccessStatusCode)
                {
                    kno2Content.RawReturn = "Response content returned as binary data";
                    kno2Content.rawBinaryReturnData = await response.Content.ReadAsByteArrayAsync();
                    return false;
                }

                // The body is read synchronously by blocking on ReadAsStringAsync.
                var responseContent = ReadResponseContent(response);
                kno2Content.RawReturn = responseContent;
            }
            catch (InvalidOperationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandleResponseReadError(kno2Content, ex);
            }

            return false;
        }

        private string ReadResponseContent(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        private void ThrowHttpClientNotSetupForTest(HttpResponseMessage response)
        {
            throw new InvalidOperationException(ReadResponseContent(response));
        }

        private void HandleResponseReadError(AidlKno2Context kno2Content, Exception ex)
        {
            // TaskCanceledException is matched before the catch-all, so a timeout or cancellation
            // gets its own message.
            kno2Content.RawReturn = ex switch
            {
                HttpRequestException httpEx => $"Error reading response content: {httpEx.Message}",
                TaskCanceledException => $"Error reading response content - Request was cancelled or timed out: {ex.Message}",
                _ => $"Error reading response content - Unexpected error occurred: {ex.Message}"
            };
        }

        /// <summary>
        /// Maps a reply to a result: null or a non-success status gives Failure, a 401 gives
        /// NotAuthorized, and any 2xx gives Success.
        /// </summary>
        private AidlSendResponseResultType DetermineSendResponse(HttpResponseMessage? response)
        {
            if (response == null)
                return AidlSendResponseResultType.Failure;

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                return AidlSendResponseResultType.NotAuthorized;
            }

            if (!response.IsSuccessStatusCode)
            {
                return AidlSendResponseResultType.Failure;
            }

            return AidlSendResponseResultType.Success;
        }
    }
}
