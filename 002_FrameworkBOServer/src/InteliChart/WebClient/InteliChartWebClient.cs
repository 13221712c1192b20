/*
 * Wraps the message service with attempt limits, throttling and token renewal. SendPayload stops
 * once the context has been sent twice. Otherwise it either returns TryAgainLater when throttled
 * or blocks until the throttle window passes, ensures a usable token, and sends. A result other
 * than Success or TryAgainLater goes to HandleSendError. That method resends on 429, or after
 * resetting the token on an expired or invalid token, by calling SendPayload again, so the
 * two-send cap bounds the recursion.
 */
using System;
using System.Net;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.InteliChart.WebClient;

public class InteliChartWebClient : IInteliChartWebClient
{
    private readonly IInteliChartAuthTokenService _authTokenService;
    private readonly IInteliChartHttpMessageService _httpMessageService;
    private readonly IInteliChartLogger _logger;
    private readonly IWebClientThrottleService _webClientThrottleService;


    public InteliChartWebClient(IWebClientThrottleService webClientThrottleService,
        IInteliChartAuthTokenService authTokenService,
        IInteliChartHttpMessageService httpMessageService,
        IInteliChartLogger logger)
    {
        _logger = logger;
        _webClientThrottleService = webClientThrottleService;
        _authTokenService = authTokenService;
        _httpMessageService = httpMessageService;
    }

    public SendResponseResultType SendPayload(PayloadContext payloadContext, bool returnIfThrottled)
    {
        // The message service increments SendCount. The first send takes it to 1 and a retry to 2,
        // so a third entry ends here: AuthenticationFailed if the token is still expired,
        // otherwise Failure.
        if (payloadContext.SendCount >= 2)
        {
            payloadContext.SendResult = _authTokenService.IsAuthorizationTokenExpired()
                ? SendResponseResultType.AuthenticationFailed
                : SendResponseResultType.Failure;

            return payloadContext.SendResult;
        }

        // Runs only when another attempt will actually be made, after the cap check.
        payloadContext.ClearSendDetails();
        // With returnIfThrottled, the caller gets TryAgainLater at once; without it, the thread
        // may sleep inside the throttle service.
        if (returnIfThrottled)
        {
            if (_webClientThrottleService.IsCallVolumeTooHigh()) return SendResponseResultType.TryAgainLater;
        }
        else
        {
            _webClientThrottleService.ThrottleSendIfCallVolumeTooHigh();
        }

        var authResult = GetAuthTokenIfMissingOrExpired();
        if (authResult != SendResponseResultType.Success)
            return authResult;

        var sendResult = _httpMessageService.SendPayload(payloadContext);
        // Only results other than these two go on to error handling.
        if (sendResult is SendResponseResultType.TryAgainLater or SendResponseResultType.Success)
        {
            return sendResult;
        }

        try
        {
            // HandleSendError may recurse into SendPayload. Any exception from it is logged and
            // reported as Failure, with a prefix added to RawReturn.
            return HandleSendError(payloadContext, returnIfThrottled);
        }
        catch (Exception ex)
        {
            _logger.Instance().Error("Exception: SendPayload " + payloadContext.MessageName, ex);
            payloadContext.RawReturn = "DeserializeObject<Error_Result> failed." +
                                       Environment.NewLine + payloadContext.RawReturn;
        }

        return SendResponseResultType.Failure;
    }

    /// <summary>
    /// Returns Success when the token is not expired, otherwise fetches a new one and passes
    /// Success or TryAgainLater straight back. For any other result it runs the throttle wait,
    /// rechecks expiry, and makes one more fetch whose result is returned whatever it is.
    /// </summary>
    private SendResponseResultType GetAuthTokenIfMissingOrExpired()
    {
        if (!_authTokenService.IsAuthorizationTokenExpired())
        {
            return SendResponseResultType.Success;
        }

        SendResponseResultType result = _authTokenService.GetAuthTokenFromInteliChart();
        if (result == SendResponseResultType.Success)
        {
            return result;
        }

        if (result == SendResponseResultType.TryAgainLater)
        {
            return SendResponseResultType.TryAgainLater;
        }

        _webClientThrottleService.ThrottleSendIfCallVolumeTooHigh();

        if (!_authTokenService.IsAuthorizationTokenExpired())
        {
            return SendResponseResultType.Success;
        }

        result = _authTokenService.GetAuthTokenFromInteliChart();
        return result;
    }

    private SendResponseResultType HandleSendError(PayloadContext payloadContext, bool returnIfThrottled)
    {
        // A 429 resends at once through SendPayload, which applies throttling before the second
        // attempt.
        if (payloadContext.StatusCode == (HttpStatusCode)429) return SendPayload(payloadContext, returnIfThrottled);
        return HandleIfAuthenticationError(payloadContext, returnIfThrottled);
    }

    /// <summary>
    /// Failures that are not token errors end as Failure with no retry.
    /// </summary>
    private SendResponseResultType HandleIfAuthenticationError(PayloadContext payloadContext, bool returnIfThrottled)
    {
        if (!IsAuthenticationError(payloadContext))
            return SendResponseResultType.Failure;
        _authTokenService.ResetAuthorizationTokenFetched();
        return SendPayload(payloadContext, returnIfThrottled);
    }

    private bool IsAuthenticationError(PayloadContext payloadContext)
    {
        return IsTokenExpired(payloadContext) || IsTokenInvalid(payloadContext);
    }

    private bool IsTokenExpired(PayloadContext payloadContext)
    {
        // An expired token is recognized either by status 419 or by this phrase in the body,
        // matched case-insensitively.
        if (payloadContext.StatusCode == (HttpStatusCode)419
            || payloadContext.RawReturn.IndexOf("access token has expired", StringComparison.OrdinalIgnoreCase) >= 0)
            return true;
        return false;
    }

    private bool IsTokenInvalid(PayloadContext payloadContext)
    {
        payloadContext.RawReturn.IndexOf("access_token could not be validated",
            StringComparison.OrdinalIgnoreCase);
        // Matched case-insensitively against the raw reply body.
        return payloadContext.RawReturn.IndexOf("access_token could not be validated", StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
