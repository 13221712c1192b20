/*
 * Posts a payload as JSON to the remote web API and turns the HTTP reply into a
 * SendResponseResultType. SendPayload bumps the send count and timestamps on the PayloadContext,
 * then the send step loads config, stamps the vendor id onto the payload, serializes it, and
 * builds a POST with client id and bearer token headers before blocking on the HTTP client. The
 * reply is classified by status code and body text, and a 200 body is also parsed for a success
 * flag. The throttle service then reads rate-limit headers from the same reply, and the context is
 * written to the message log. The PayloadContext is the shared record: each step stores raw
 * request, raw reply, status and result on it.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.ExceptionServices;
using System.Text;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces.Util;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.WebClient;

public class InteliChartHttpMessageService : IInteliChartHttpMessageService
{
    private readonly IInteliChartAuthTokenService _authTokenService;
    private readonly IApHttpClientFactory _apHttpClientFactory;

    private readonly IInteliChartIcMessageLogger _icMessageLogger;
    private readonly IInteliChartLogger _logger;
    private readonly IWebClientConfig _webClientConfig;
    private readonly IWebClientThrottleService _webClientThrottleService;

    public InteliChartHttpMessageService(IInteliChartIcMessageLogger icMessageLogger,
        IWebClientThrottleService webClientThrottleService,
        IWebClientConfig webClientConfig,
        IInteliChartAuthTokenService authTokenService,
        IApHttpClientFactory apHttpClientFactory,
        IInteliChartLogger logger)
    {
        _icMessageLogger = icMessageLogger;
        _logger = logger;
        _webClientThrottleService = webClientThrottleService;
        _authTokenService = authTokenService;
        _webClientConfig = webClientConfig;
        _apHttpClientFactory = apHttpClientFactory;
    }

    public SendResponseResultType SendPayload(PayloadContext payloadContext)
    {
        // The count goes up before the send, so InteliChartWebClient can stop retrying once it
        // reaches 2.
        payloadContext.SendCount++;
        payloadContext.SentDateTime = DateTime.UtcNow;
        var result = SendToInteliChart(payloadContext);
        payloadContext.RepliedDateTime = DateTime.UtcNow;
        // Classification runs before the throttle and log steps, so an exception thrown here or by
        // the send skips both.
        var send_result = ProcessHttpResponseMessage(payloadContext, result);
        _webClientThrottleService.ApplyThrottleHeadersReceived(payloadContext, result);

        _icMessageLogger.WriteTo_IcMessageLog(payloadContext);

        return send_result;
    }

    private (HttpContent httpContent, string rawSend) BuildHttpContent(PayloadContext payloadContext,
        WebClientConfigData webClientConfigData)
    {
        // The vendor id must be set before serializing, because the JSON is produced from the
        // payload's current state.
        SetVendorId(payloadContext, webClientConfigData);
        var httpContent = GenerateHttpContent(payloadContext.Payload);
        // rawSend is a formatted text copy of the request kept on the context for logging.
        var rawSend = WebClientHttpHelpers.HttpContentFormatter(payloadContext.MessageName, httpContent);
        return (httpContent, rawSend);
    }

    private HttpContent GenerateHttpContent(object payload)
    {
        return new StringContent(
            JsonSerializeObject(payload),
            Encoding.UTF8,
            "application/json");
    }

    private HttpResponseMessage SendToInteliChart(PayloadContext payloadContext)
    {
        var webClientConfigData = _webClientConfig.GetConfigData();
        (HttpContent httpContent, string rawSend) = BuildHttpContent(payloadContext, webClientConfigData);

        payloadContext.RawSend = rawSend;
        var request = CreateRequestMessage(payloadContext, webClientConfigData);
        request.Content = httpContent;
        var httpClient = _apHttpClientFactory.CreateClient();
        try
        {
            // Result blocks the calling thread, and send failures arrive wrapped in
            // AggregateException.
            return httpClient.SendAsync(request).Result;
        }
        catch (AggregateException ex)
        {
            _logger.Instance().Error("PostMessage " + payloadContext.MessageName + " AggregateException", ex);
            if (ex.InnerException == null)
                throw new cyviRix.Framework.Exceptions.DeveloperException("PostMessage Unhandled AggregateException", ex);

            // Rethrows the inner exception with its original stack trace, so callers see the real
            // exception type rather than the wrapper. The following return is never reached.
            ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            return null;
        }
        catch (Exception ex)
        {
            _logger.Instance().Error("PostMessage " + payloadContext.MessageName + " Exception", ex);
            // Any other exception is logged and rethrown unchanged.
            throw;
        }
    }

    private HttpRequestMessage CreateRequestMessage(PayloadContext payloadContext,
        WebClientConfigData webClientConfigData)
    {
        // Plain concatenation, so BaseUrl and WebApiDirectory must agree on the separator: "base/"
        // + "dir" gives "base/dir", but "base" + "dir" gives "basedir".
        var requestUrl = webClientConfigData.BaseUrl + payloadContext.WebApiDirectory;
        var request = new HttpRequestMessage(HttpMethod.Post, requestUrl)
        {
            Headers =
            {
                {"clientID", webClientConfigData.DralanoClientId},
                {"Accept", "application/json"}
            }
        };
        // The token is read on every request. The web client makes sure it is not expired before
        // calling SendPayload.
        var icAuthorizationTokenData = _authTokenService.GetAuthorizationTokenData();
        request.Headers.Authorization =
            new AuthenticationHeaderValue("Bearer", icAuthorizationTokenData.AuthorizationToken);
        return request;
    }

    private SendResponseResultType ProcessHttpResponseMessage(PayloadContext payloadContext,
        HttpResponseMessage response)
    {
        // RawReturn and StatusCode are recorded before any early return, so every path below
        // leaves them on the context.
        var result = response.Content.ReadAsStringAsync().Result;

        payloadContext.RawReturn = result;
        payloadContext.StatusCode = response.StatusCode;
        // Status 465 with this body text is thrown rather than classified.
        if (response.StatusCode == (HttpStatusCode)465 &&
            result.Contains("httpClient called too many times or not setup in test"))
        {
            throw new InvalidOperationException(result);
        }

        // The body text is checked before any status code, so even a 200 whose body contains this
        // phrase yields TryAgainLater. This path and the 520 path do not set SendResult.
        if (result.IndexOf("Try the operation again later", StringComparison.OrdinalIgnoreCase) >= 0)
        {
            return SendResponseResultType.TryAgainLater;
        }

        if (response.StatusCode == (HttpStatusCode)520)
        {
            _logger.Instance().Error("ProcessHttpResponseMessage " + payloadContext.MessageName +
                                     " HttpStatusCode 520 Received Body " + result);
            return SendResponseResultType.TryAgainLater;
        }

        // Any status below 300 counts as success here: 204 gives Success, and 404 gives Failure.
        payloadContext.SendResult = payloadContext.StatusCode < HttpStatusCode.MultipleChoices
            ? SendResponseResultType.Success
            : SendResponseResultType.Failure;
        // Only a 200 with a non-empty body is inspected for a failure flag. Other 2xx codes keep
        // Success whatever their body says.
        if (payloadContext.StatusCode == HttpStatusCode.OK && !string.IsNullOrEmpty(result))
        {
            (SendResponseResultType responseResult, string failureMessage) =
                CheckForNonSuccessValueInResult(result);

            if (responseResult != SendResponseResultType.Success)
            {
                payloadContext.IsFailureInResponseData = true;
                payloadContext.FailureInResponseDataMessage = failureMessage;
                payloadContext.SendResult = responseResult;
                return responseResult;
            }
        }

        // The returned value follows IsSuccessStatusCode (200–299), not the SendResult set above.
        if (!response.IsSuccessStatusCode)
            return SendResponseResultType.Failure;

        return SendResponseResultType.Success;
    }

    /// <summary>
    /// Parses the body for Success and ErrorMessage. A missing flag, a null result or unparsable
    /// JSON gives (Success, null). A true flag gives Success. A false flag whose message mentions
    /// "Invalid or missing VendorId" gives TryAgainLater. Any other false flag gives Failure, so
    /// {"Success":false,"ErrorMessage":"Bad date"} becomes (Failure, "Bad date").
    /// </summary>
    public static (SendResponseResultType responseResult, string failureMessage)
        CheckForNonSuccessValueInResult(string result)
    {
        try
        {
            var responseDto = JsonConvert.DeserializeObject<IntelichartResponseDto>(result);
            if (responseDto != null && responseDto.Success != null)
            {
                if (responseDto.Success.Value)
                {
                    return (SendResponseResultType.Success, null);
                }

                if (!string.IsNullOrEmpty(responseDto.ErrorMessage) &&
                    responseDto.ErrorMessage.IndexOf("Invalid or missing VendorId", StringComparison.OrdinalIgnoreCase) >=
                    0)
                {
                    return (SendResponseResultType.TryAgainLater, responseDto.ErrorMessage);
                }

                return (SendResponseResultType.Failure, responseDto.ErrorMessage);
            }
        }
        catch
        {
        }

        return (SendResponseResultType.Success, null);
    }

    private string JsonSerializeObject(object package)
    { 
        // Serialized with the shared SuppressNulls settings from JsonSerializerHelpers.
        return JsonConvert.SerializeObject(package, JsonSerializerHelpers.SuppressNulls);
    }

    private void SetVendorId(PayloadContext payloadContext, WebClientConfigData webClientConfigData)
    {
       
        // Only payloads deriving from VendorIdBase carry a vendor id; others are sent untouched.
        var payload = payloadContext.Payload as VendorIdBase;
        if (payload == null)
        {
            return;
        }

        var vendorId = webClientConfigData.VendorId;
        if (!string.IsNullOrEmpty(vendorId))
        {
            // The configured string is stored as-is in EncryptedValue.
            payload.VendorId.EncryptedValue = vendorId;
            return;
        }

        // With no vendor id configured, the payload is still sent; the only effect is this error
        // log entry.
        _logger.Instance().Error("InteliChartHttpMessageService - ListProductParameter InteliChart_VendorID not configured.");
    }

    /// <summary>
    /// Newtonsoft matches these fields to JSON names case-insensitively by default, so "success"
    /// also fills Success.
    /// </summary>
    private class IntelichartResponseDto
    {
        public bool? Success;
        public string ErrorMessage;
    }
}
