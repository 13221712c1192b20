/*
 * Tracks the remote API's per-minute rate limit in a shared cache and uses it to hold back sends.
 * After each reply, ApplyThrottleHeadersReceived copies the allowed, remaining and lockout headers
 * into the cached state under the cache lock. Before a send, callers either read
 * IsCallVolumeTooHigh without locking or call ThrottleSendIfCallVolumeTooHigh, which sleeps the
 * thread until the lockout ends, for at most one minute. Volume counts as too high when a limit is
 * known and either five or fewer calls remain or a lockout end lies in the future.
 */
using System;
using System.Net.Http;
using System.Threading;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.InteliChart.WebClient;

public class WebClientThrottleService : IWebClientThrottleService
{
    private readonly IInteliChartLogger _logger;
    private readonly IIcWebClientThrottlingCache _webClientThrottlingCache;

    public WebClientThrottleService(
        IIcWebClientThrottlingCache webClientThrottlingCache,
        IInteliChartLogger logger)
    {
        _logger = logger;
        _webClientThrottlingCache = webClientThrottlingCache;
    }

    public void ApplyThrottleHeadersReceived(PayloadContext payloadContext, HttpResponseMessage result)
    {
        _webClientThrottlingCache.WaitForLock();
        try
        {
            IcWebClientThrottling wct = _webClientThrottlingCache.GetWebClientThrottlingForUpdate();
            // Without a numeric allowed-per-minute header nothing else is updated, so a reply
            // lacking throttle headers leaves the state unchanged.
            if (!SetCallsAllowedPerMinuteFromHeader(result, wct)) return;

            SetCallsLeftPerMinuteFromHeader(result, wct);
            // Copied again below because a lockout header forces CallsLeftPerMinute to 0.
            payloadContext.CallsLeftPerMinute = wct.CallsLeftPerMinute;
            if (SetThrottleLockoutExpiresFromHeader(result, wct))
                payloadContext.CallsLeftPerMinute = wct.CallsLeftPerMinute;
        }
        finally
        {
            _webClientThrottlingCache.Release();
        }
    }

    public IcWebClientThrottling GetWebClientThrottling()
    {
        return _webClientThrottlingCache.GetWebClientThrottlingReadOnly();
    }

    public bool IsCallVolumeTooHigh()
    {
        // Don't need to lock if all we are is reading values.
        IcWebClientThrottling wct = _webClientThrottlingCache.GetWebClientThrottlingReadOnly();
        return IsCallVolumeTooHigh(wct, DateTime.Now);
    }

    public void ThrottleSendIfCallVolumeTooHigh()
    {
        _webClientThrottlingCache.WaitForLock();
        try
        {
            IcWebClientThrottling wct = _webClientThrottlingCache.GetWebClientThrottlingForUpdate();
            DateTime now = DateTime.Now;
            if (!IsCallVolumeTooHigh(wct, now)) return;

            // A lockout of MinValue means none is set; a low remaining count without a lockout
            // starts a fresh one-minute window here.
            if (!wct.LockoutExpiresAt.HasValue || wct.LockoutExpiresAt.Value.Equals(DateTime.MinValue))
                SetLockoutExpiresTimeout(wct);
            // Example: a lockout ending 20 s after now gives 20000 ms. A lockout already past
            // gives zero or less, so it is cleared without sleeping.
            int timeoutMs = CalculateSleepTime(wct, now);
            if (timeoutMs <= 0)
            {
                ResetLookoutExpiresTimeout(wct);
                return;
            }

            _logger.Instance().InfoFormat("Throttling: Throttle Sending of Payloads TimeoutMs {0}", timeoutMs);
            // Do not use async or issues can happen in send waits.
            Thread.Sleep(timeoutMs);
            // Only the lockout time is cleared; the remaining-call count changes with the next
            // reply's headers or a reset.
            ResetLookoutExpiresTimeout(wct);
        }
        finally
        {
            _webClientThrottlingCache.Release();
        }
    }

    /// <summary>
    /// With no argument the cached state is reset. Otherwise its three fields are copied from
    /// newWct, keeping the cached instance itself.
    /// </summary>
    public void ResetWebClientThrottling(IcWebClientThrottling newWct = null)
    {
        _webClientThrottlingCache.WaitForLock();
        try
        {
            IcWebClientThrottling wct = _webClientThrottlingCache.GetWebClientThrottlingForUpdate();
            if (newWct == null)
            {
                wct.Reset();
                return;
            }

            wct.CallsAllowedPerMinute = newWct.CallsAllowedPerMinute;
            wct.CallsLeftPerMinute = newWct.CallsLeftPerMinute;
            wct.LockoutExpiresAt = newWct.LockoutExpiresAt;
        }
        finally
        {
            _webClientThrottlingCache.Release();
        }
    }

    /// <summary>
    /// Example: allowed 60 and left 3 gives true. Left 20 with a lockout still in the future gives
    /// true. Allowed 0 means no known limit and always gives false.
    /// </summary>
    private bool IsCallVolumeTooHigh(IcWebClientThrottling wct, DateTime now)
    {
        if (wct.CallsAllowedPerMinute == 0) return false;
        if (wct.CallsLeftPerMinute == null || wct.CallsLeftPerMinute.Value > 5)
        {
            if (wct.LockoutExpiresAt.HasValue) return now < wct.LockoutExpiresAt.Value;
            return false;
        }

        return true;
    }

    private void SetCallsLeftPerMinuteFromHeader(HttpResponseMessage result, IcWebClientThrottling wct)
    {
        if (!int.TryParse(WebClientHttpHelpers.PullHeaderValue(result.Headers, "THROTTLE_CALL_VOLUME_LEFT_PER_MINUTE"),
                out var left))
        {
            // A missing or non-numeric header counts as zero calls left, which reads as too high
            // while a limit is known.
            wct.CallsLeftPerMinute = 0;
            return;
        }

        wct.CallsLeftPerMinute = left;
        // At five or below, a one-minute lockout starts from now and the count is set to 0. Above
        // five, any lockout is cleared.
        if (wct.CallsLeftPerMinute <= 5)
        {
            _logger.Instance().InfoFormat(
                "Throttling: throttle Sending of Payloads CallsLeftPerMinute < {0} = {1}.",
                wct.CallsLeftPerMinute,
                5);
            SetLockoutExpiresTimeout(wct);
        }
        else if (wct.CallsLeftPerMinute > 5)
        {
            ResetLookoutExpiresTimeout(wct);
        }
    }

    private bool SetThrottleLockoutExpiresFromHeader(HttpResponseMessage result, IcWebClientThrottling wct)
    {
        string throttleLockoutExpiresFromHeader =
            WebClientHttpHelpers.PullHeaderValue(result.Headers, "THROTTLE_LOCKOUT_EXPIRES");
        if (string.IsNullOrWhiteSpace(throttleLockoutExpiresFromHeader)) return false;

        // Parsed with the current culture and compared with local time; lockout times already past
        // are ignored.
        if (!DateTime.TryParse(throttleLockoutExpiresFromHeader, out DateTime outLockout)) return false;

        if (DateTime.Now > outLockout) return false;

        wct.LockoutExpiresAt = outLockout;
        wct.CallsLeftPerMinute = 0;
        _logger.Instance().InfoFormat("Throttling: ThrottleLockoutExpires header received, LockoutExpiresAt: {0}",
            wct.LockoutExpiresAt);
        return true;
    }

    private bool SetCallsAllowedPerMinuteFromHeader(HttpResponseMessage result, IcWebClientThrottling wct)
    {
        string newCallsAllowedPerMinuteFromHeader =
            WebClientHttpHelpers.PullHeaderValue(result.Headers, "THROTTLE_CALL_VOLUME_ALLOWED_PER_MINUTE");
        if (!int.TryParse(newCallsAllowedPerMinuteFromHeader, out int allowedPerMinute)) return false;

        if (wct.CallsAllowedPerMinute != allowedPerMinute)
        {
            _logger.Instance().InfoFormat("Throttling: CallsAllowedPerMinute Changed to {0} from {1}.",
                allowedPerMinute, wct.CallsAllowedPerMinute);
            wct.CallsAllowedPerMinute = allowedPerMinute;
        }

        return true;
    }

    private static void SetLockoutExpiresTimeout(IcWebClientThrottling wct)
    {
        wct.LockoutExpiresAt = DateTime.Now.AddMinutes(1);
        wct.CallsLeftPerMinute = 0;
    }

    private static void ResetLookoutExpiresTimeout(IcWebClientThrottling wct)
    {
        // MinValue rather than null marks "no lockout"; IsCallVolumeTooHigh treats it as already
        // past.
        wct.LockoutExpiresAt = DateTime.MinValue;
    }

    private static int CalculateSleepTime(IcWebClientThrottling wct, DateTime now)
    {
        if (!wct.LockoutExpiresAt.HasValue) return 0;

        TimeSpan sleepTimeSpan = wct.LockoutExpiresAt.Value.Subtract(now);
        // Capped at 60000 ms. The result is negative once the lockout has passed, and the caller
        // treats that as no wait.
        return Math.Min((int)sleepTimeSpan.TotalMilliseconds, 60_000);
    }
}
