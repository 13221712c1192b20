/*
 * Sends a document's bytes, together with prompt settings from configuration, as a multipart form
 * to a remote document service, and records the outcome on the document context. SendDocument
 * first fetches an access token and stops with an AuthenticationException if none is returned.
 * Otherwise the token is stored on the context and SendDocumentToServer makes up to two attempts.
 * Each attempt creates a new HTTP client with a bearer header, builds the form, posts it through
 * the sliding-window rate limiter client under a timeout, reads the reply into RawReturn and maps
 * the status to a send result. A 500 reply whose body mentions a 429 is treated as throttling: the
 * rate limiter is told to back off and the send is repeated.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Server.AiDocumentLinking.Interfaces;
using FrameworkBO.Server.AiDocumentLinking.Models;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Interfaces.Util;
using cyviRix.FrameworkBO.Interfaces.Util.HttpUtil;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.HttpUtil;
using Neo.Core;
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.ExceptionServices;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;

namespace FrameworkBO.Server.AiDocumentLinking.AiClient
{
    /// <summary>
    /// Holds only its injected dependencies, so everything about one send is written into the
    /// AidlDocumentContext passed in. Callers read RawReturn, the status code and the send result
    /// from that context afterwards.
    /// </summary>
    public class AidlDocumentMessageService : IAidlDocumentMessageService
    {
        private readonly IAidlAuthenticationService _authenticationServiceService;
        private readonly IApHttpClientFactory _apHttpClientFactory;
        private readonly IAiDocumentLinkingLogger _logger;
        /// <summary>
        /// Performs the actual POST. Its SendAsync returns a SendResult that may be null, cancelled
        /// or carry the HTTP response, and each case is handled further down.
        /// </summary>
        private readonly ISlidingWindowRateLimiterClient _rateLimiterClient;
        /// <summary>
        /// Kept apart from the client above. It is only used to report throttling, by passing a
        /// client id and a delay in seconds to the limiter it returns.
        /// </summary>
        private readonly ISlidingTokenBucketRateLimiterFactory _rateLimiterFactory;

        public AidlDocumentMessageService(
            IAidlAuthenticationService authenticationServiceService,
            IApHttpClientFactory apHttpClientFactory,
            ISlidingWindowRateLimiterClient rateLimiterClient,
            ISlidingTokenBucketRateLimiterFactory rateLimiterFactory,
            IAiDocumentLinkingLogger logger)
        {
            _authenticationServiceService = authenticationServiceService;
            _apHttpClientFactory = apHttpClientFactory;
            _logger = logger;
            _rateLimiterFactory = rateLimiterFactory;
            _rateLimiterClient = rateLimiterClient;
        }

        /// <summary>
        /// DocumentData (content, MIME type, file name) and configDto.PromptConfig are later read
        /// without null checks, so both must be set.
        /// </summary>
        public void SendDocument(ObjectContext objectContext, AidlDocumentContext documentContext, AidlConfigDto configDto)
        {
            CommandResult<AidlAccessTokenDto> accessTokenResponse;
            try
            {
                // Any exception from the token call is wrapped, so callers see an
                // AuthenticationException with the cause as its inner exception.
                accessTokenResponse = _authenticationServiceService.GetAccessToken(objectContext);
            }
            catch (Exception ex)
            {
                throw new AuthenticationException("Unable to authenticate with Identity.", ex);
            }

            var accessToken = accessTokenResponse.Result?.AccessToken;

            // A successful result with a blank token also counts as a failure.
            // HandleAuthenticationFailure records NotAuthorized and throws, so no send is
            // attempted.
            if (!accessTokenResponse.IsSuccess || string.IsNullOrWhiteSpace(accessToken))
            {
                HandleAuthenticationFailure(documentContext, accessTokenResponse);
                return;
            }

            // Stored on the context because SetupHttpClientAuthorization reads the bearer token
            // from there on every attempt.
            documentContext.AccessToken = accessTokenResponse.Result;
            SendDocumentToServer(documentContext, configDto);
        }

        private void HandleAuthenticationFailure(AidlDocumentContext documentContext, CommandResult<AidlAccessTokenDto> accessTokenResponse)
        {
            // Keeps the error code and validation messages in RawReturn before throwing, so the
            // context still shows why nothing was sent.
            documentContext.RawReturn = $"GetDralanoIdentityAccessToken Error {accessTokenResponse.ErrorCode} {accessTokenResponse.GetValidationResultErrorMessages()}";
            documentContext.SetSendResult(AidlSendResponseResultType.NotAuthorized);
            throw new AuthenticationException("API is not authorized. Unable to send Document. " + accessTokenResponse.GetValidationResultErrorMessages());
        }

        private async Task<SendResult> PostMessageAsync(HttpClient httpClient, MultipartFormDataContent form, AidlDocumentContext documentContext, AidlConfigDto configDto)
        {
            try
            {
                // Plain concatenation with no separator added, so one of the two configured parts
                // must supply the slash between them.
                var url = configDto.BaseUrl + configDto.DocumentServiceUrl;
                // The timeout starts when the source is created and its token is handed to the
                // limiter's SendAsync. The source is disposed only after the awaited send
                // finishes.
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(configDto.DocumentServiceCancellationTimeoutInSeconds)))
                {
                    var request = new SlidingWindowFormSendRequest
                    {
                        Url = url,
                        Form = form,
                        ClientId = configDto.ClientId
                    };

                    return await _rateLimiterClient.SendAsync(httpClient, request, cts.Token);
                }
            }
            catch (AggregateException ex)
            {
                // Both catch blocks mark the context as Failure before the exception leaves, so a
                // caller that catches it still finds a result recorded.
                documentContext.SetSendResult(AidlSendResponseResultType.Failure);
                _logger.Instance().Error("PostMessage " + documentContext.GetLogIdentifier() + " AggregateException", ex);

                // Throw the inner exception to maintain the original exception type and stack trace.
                if (ex.InnerException == null)
                {
                    throw new DeveloperException("PostMessage Unhandled AggregateException", ex);
                }
                // Rethrows the inner exception with its original stack trace rather than the
                // wrapper.
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw ex.InnerException; //note this is never actually hit because the above throws an exception, but compiler doesnt know that
            }
            catch (Exception ex)
            {
                documentContext.SetSendResult(AidlSendResponseResultType.Failure);

                var logMessage = "AidlDocumentMessageService.PostMessage (InvalidOperationException) " + documentContext.GetLogIdentifier() + " " + ex.Message;
                _logger.Instance().Error(logMessage, ex);
                throw;
            }
        }

        /// <summary>
        /// With maxRetries of 1 there are two attempts, 0 and 1. TrySendDocumentAsync returns true
        /// only when the reply was treated as throttling, which moves on to the next attempt; a
        /// false ends the method with whatever result was set. If both attempts ask for a retry,
        /// the loop ends and the document is marked Failure and logged.
        /// </summary>
        private void SendDocumentToServer(AidlDocumentContext documentContext, AidlConfigDto configDto)
        {
            var maxRetries = 1;

            for (var attempt = 0; attempt <= maxRetries; attempt++)
            {
                try
                {
                    // A fresh client is created per attempt, so the bearer header set on its
                    // DefaultRequestHeaders applies only to this attempt.
                    var httpClient = _apHttpClientFactory.CreateClient();
                    SetupHttpClientAuthorization(httpClient, documentContext);

                    if (!TrySendDocumentAsync(httpClient, documentContext, configDto).GetAwaiter().GetResult())
                    {
                        return;
                    }
                }
                catch (HttpRequestException ex)
                {
                    // An HttpRequestException ends sending at once, with no further attempt.
                    // HandleSendException marks Failure only when the exception came on attempt 1,
                    // not on attempt 0.
                    HandleSendException(ex, attempt, maxRetries, documentContext);
                    return;
                }
            }

            documentContext.SetSendResult(AidlSendResponseResultType.Failure);
            var logMessage = "AidlDocumentMessageService.SendDocumentToServer (Retries Exhausted) " + documentContext.GetLogIdentifier();
            _logger.Instance().Error(logMessage);
        }

        private void SetupHttpClientAuthorization(HttpClient httpClient, AidlDocumentContext documentContext)
        {
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", documentContext.AccessToken.AccessToken);
        }

        private async Task<bool> TrySendDocumentAsync(HttpClient httpClient, AidlDocumentContext documentContext, AidlConfigDto configDto)
        {
            // Stamped before the form is built, so it is set even when nothing is posted.
            documentContext.SentDateTime = DateTime.UtcNow;

            var form = new MultipartFormDataContent();
            // Both usings wrap the awaited post and the response handling, so the stream stays
            // open until those finish.
            using (var memoryStream = new MemoryStream(documentContext.DocumentData.Content))
            using (var streamContent = new StreamContent(memoryStream))
            {
                BuildForm(streamContent, configDto, documentContext, form);

                // Compares by enum order: any send result ordered above NotSent, such as one
                // recorded by BuildForm, stops the document before it is posted.
                if (documentContext.SendResult > AidlSendResponseResultType.NotSent)
                {
                    return false; //If BuildForm returned a failure, stop and dont send
                }

                var sendResponse = await PostMessageAsync(httpClient, form, documentContext, configDto);
                // A null SendResult ends the attempt without setting a result here.
                if (sendResponse == null)
                {
                    return false;
                }

                documentContext.RepliedDateTime = DateTime.UtcNow;

                bool retryNeeded;
                // Must run before DetermineSendResponse, because that method searches RawReturn,
                // which is filled here from the body.
                ProcessResponse(documentContext, sendResponse, configDto, out retryNeeded);

                if (retryNeeded)
                {
                    return true;
                }

                documentContext.SetSendResult(DetermineSendResponse(sendResponse, documentContext));
                return false;
            }
        }

        private void BuildForm(StreamContent streamContent, AidlConfigDto configDto, AidlDocumentContext documentContext, MultipartFormDataContent form)
        {
            // MediaTypeHeaderValue.Parse throws FormatException on a malformed MIME type. That is
            // not an HttpRequestException, so it is not caught by SendDocumentToServer.
            streamContent.Headers.ContentType = MediaTypeHeaderValue.Parse(documentContext.DocumentData.MimeType);
            form.Add(streamContent, "File", documentContext.DocumentData.FileName);

            // bool.ToString gives True or False, which is lowered to true or false for the form
            // field.
            form.Add(new StringContent(configDto.PromptConfig.SendDocumentAsIndividualPages.ToString().ToLower()), "SendDocumentAsIndividualPages");
            // A null deployment is still sent, as an empty field.
            form.Add(new StringContent(configDto.PromptConfig.Deployment ?? string.Empty), "Deployment");

            // Temperature and TopP are added only when configured. The invariant culture keeps a
            // decimal point, so 0.7 never becomes 0,7 under a comma-decimal culture.
            if (configDto.PromptConfig.Temperature.HasValue)
            {
                form.Add(new StringContent(configDto.PromptConfig.Temperature.Value.ToString(CultureInfo.InvariantCulture)), "Temperature");
            }

            if (configDto.PromptConfig.TopP.HasValue)
            {
                form.Add(new StringContent(configDto.PromptConfig.TopP.Value.ToString(CultureInfo.InvariantCulture)), "TopP");
            }

            // The file and other fields are already in the form by now. A blank prompt only
            // records InvalidPrompt, and the caller's check then stops the post.
            if (string.IsNullOrWhiteSpace(configDto.PromptConfig.SystemPrompt))
            {
                documentContext.SetFailureReason("System Prompt is not configured.", AidlSendResponseResultType.InvalidPrompt);
            }
            else
            {
                form.Add(new StringContent(configDto.PromptConfig.SystemPrompt), "SystemPrompt");
            }
        }

        /// <summary>
        /// Checks run in order: cancelled, no response, 401, 400 with the multiple-patients text,
        /// then any other non-success status. For example, a 400 whose body contains Multiple
        /// patients found gives TooManyPatients, any other 400 gives Failure, and a 200 gives
        /// Success.
        /// </summary>
        private AidlSendResponseResultType DetermineSendResponse(SendResult sendResponse, AidlDocumentContext documentContext)
        {
            if (sendResponse.IsCancelled)
            {
                // The failure reason is stored with Failure, while the value returned is
                // Cancelled.
                documentContext.SetFailureReason("Operation was Cancelled.", AidlSendResponseResultType.Failure);
                return AidlSendResponseResultType.Cancelled;
            }

            if (sendResponse.Response == null)
            {
                return AidlSendResponseResultType.Failure;
            }

            if (sendResponse.Response.StatusCode == HttpStatusCode.Unauthorized)
            {
                return AidlSendResponseResultType.NotAuthorized;
            }

            if(sendResponse.Response.StatusCode == HttpStatusCode.BadRequest)
            {
                if (documentContext.RawReturn?.Contains("Multiple patients found") ?? false)
                {
                    documentContext.SetFailureReason("Multiple patients found", AidlSendResponseResultType.Failure);
                    return AidlSendResponseResultType.TooManyPatients;
                }
            }

            if (!sendResponse.Response.IsSuccessStatusCode)
            {
                return AidlSendResponseResultType.Failure;
            }

            return AidlSendResponseResultType.Success;
        }

        private void HandleSendException(HttpRequestException ex, int attempt, int maxRetries, AidlDocumentContext documentContext)
        {
            // Uses attempt + 1 so the log counts from one.
            _logger.Instance().Error($"Error sending document {documentContext.DocumentData.FileName}. Attempt {attempt + 1}", ex);
            if (attempt == maxRetries)
            {
                documentContext.SetSendResult(AidlSendResponseResultType.Failure);
            }
        }

        /// <summary>
        /// retryNeeded is set true only in the throttling case. Every other path leaves it false,
        /// including errors while reading the body.
        /// </summary>
        private void ProcessResponse(AidlDocumentContext documentContext, SendResult sendResult, AidlConfigDto configDto, out bool retryNeeded)
        {
            retryNeeded = false;
            if (sendResult.IsCancelled)
            {
                SetDocumentContextRawReturn(documentContext, "Request Cancelled");
                documentContext.SetFailureReason("Request Cancelled", AidlSendResponseResultType.Cancelled);
                return;
            }

            var response = sendResult.Response;
            // The status code is recorded before any body check, so it is kept even when the body
            // is missing or unreadable.
            documentContext.SetStatusCode(response.StatusCode);

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // No body is read for a 401; DetermineSendResponse later maps it to NotAuthorized.
                SetDocumentContextRawReturn(documentContext, "401 Unauthorized");
                return;
            }

            if (response.Content == null)
            {
                SetDocumentContextRawReturn(documentContext, "No Message Body Received.");
                return;
            }

            try
            {
                var content = ReadResponseContent(response);
                documentContext.RawReturn = content;

                // Throttling arrives as a 500 whose body carries the 429 text, so both conditions
                // are needed; a bare 429 status does not match.
                if (IsTooManyRequestsError(response, content))
                {
                    retryNeeded = true;
                    // Example: TooManyRequestDelayInSeconds of 0 with InternalInSeconds of 30
                    // gives 30. Any non-zero first value is used as it is.
                    var retryAfterSeconds = configDto.TooManyRequestDelayInSeconds != 0 
                        ? configDto.TooManyRequestDelayInSeconds : configDto.InternalInSeconds;
                    _logger.Instance().InfoFormat("ProcessResponse TooManyRequests ClientId {0} {1} RetryAfterSeconds {2}", configDto.ClientId, documentContext.GetLogIdentifier(), retryAfterSeconds);
                    _rateLimiterFactory.GetRateLimiter().HandleTooManyRequests(configDto.ClientId, retryAfterSeconds);
                    return;
                }

                // The InvalidOperationException it may throw is caught just below, so it ends up
                // as the unexpected-error text in RawReturn instead of leaving this method.
                CheckForTestSetupError(response, content);
            }
            catch (Exception ex)
            {
                HandleResponseReadError(documentContext, ex);
            }
        }

        private string ReadResponseContent(HttpResponseMessage response)
        {
            // Blocks until the whole body has been read as a string.
            return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        private bool IsTooManyRequestsError(HttpResponseMessage response, string content)
        {
            return response.StatusCode == HttpStatusCode.InternalServerError && content.Contains("HTTP status code 429 (Too Many Requests)");
        }

        private void CheckForTestSetupError(HttpResponseMessage response, string content)
        {
            //Commmon issue with tests when server only responds to a single call:
            // [465]: 'Service Veritas Exception httpClient called too many times or not setup in test (RESTJsonEndpoint)
            if (response.StatusCode == (HttpStatusCode)465 && content.Contains("httpClient called too many times or not setup in test"))
            {
                throw new InvalidOperationException(content);
            }
        }

        private void HandleResponseReadError(AidlDocumentContext documentContext, Exception ex)
        {
            string message;

            // TaskCanceledException covers a timeout as well as a cancel. Every other exception
            // type falls into the unexpected branch.
            if (ex is HttpRequestException)
            {
                message = "Error reading response content: " + ex.Message;
            }
            else if (ex is TaskCanceledException)
            {
                message = "Error reading response content - Request was cancelled or timed out: " + ex.Message;
            }
            else
            {
                message = "Error reading response content - Unexpected error occurred: " + ex.Message;
            }

            // Replaces the body text stored earlier, so DetermineSendResponse then sees only this
            // message.
            SetDocumentContextRawReturn(documentContext, message);
        }


        private void SetDocumentContextRawReturn(AidlDocumentContext documentContext, string message)
        {
            documentContext.RawReturn = message;
        }
    }
}
