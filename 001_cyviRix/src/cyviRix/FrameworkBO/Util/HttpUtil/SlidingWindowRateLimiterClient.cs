/*
 * Sends HTTP requests through a shared sliding-window rate limiter. Each SendAsync overload first
 * polls the limiter every 50 ms until a slot is free or the token is cancelled, then sends. On a
 * 429 response it reports the block to the limiter, waits the retry delay and resends once by
 * calling itself with HasRetried set. The retry delay comes from the Retry-After header, else the
 * request's default delay, else a calculator fed with the client's config. Cancellation during
 * waiting or sending becomes a Cancelled result rather than an exception.
 */
using cyviRix.FrameworkBO.Interfaces.Util.HttpUtil;

using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Util.HttpUtil
{
    public class SlidingWindowRateLimiterClient : ISlidingWindowRateLimiterClient
    {
        private const HttpStatusCode TooManyRequestsStatusCode = (HttpStatusCode)429;

        private readonly ISlidingWindowRateLimiter _rateLimiter;

        /// <summary>
        /// Only the factory's limiter is kept, so every client built from one factory shares the
        /// same per-client windows.
        /// </summary>
        public SlidingWindowRateLimiterClient(ISlidingTokenBucketRateLimiterFactory rateLimiterFactory)
        {
            _rateLimiter = rateLimiterFactory.GetRateLimiter();
        }

        public async Task<SendResult> SendAsync(HttpClient httpClient, SlidingWindowRequestMessageSendRequest sendRequest, CancellationToken cancellationToken = default)
        {
            var (canCall, rateLimitedRequest) = await WaitForTokenAsync(sendRequest.ClientId, cancellationToken);
            // The wait returns false only on cancellation, so this check just confirms that case
            // before giving up.
            if (!canCall && cancellationToken.IsCancellationRequested)
            {
                return SendResult.Cancelled(rateLimitedRequest);//cancelling request
            }

            try
            {
                // A sent request message cannot be sent again, so a send that may be retried keeps
                // a copy taken before it for the retry.
                var retryRequestMessage = sendRequest.HasRetried || sendRequest.HandleTooManyRequests ? null : await CopyRequestMessageAsync(sendRequest.RequestMessage);
                var response = await httpClient.SendAsync(sendRequest.RequestMessage, cancellationToken);
                if (response.IsSuccessStatusCode)
                {
                    return SendResult.Success(response, rateLimitedRequest);
                }
                else if (response.StatusCode != TooManyRequestsStatusCode || sendRequest.HasRetried)
                {
                    // A non-429 error, or a 429 on the retry, ends the send with a failure; this
                    // overload reports WasRateLimited as false here.
                    return SendResult.Failure(response, false);
                }
                else if(sendRequest.HandleTooManyRequests)
                {
                    // When the caller handles 429 itself, the response is returned without
                    // blocking the limiter or retrying; no copy was made for this case.
                    return SendResult.Failure(response, rateLimitedRequest);
                }

                // A response with Retry-After: 30 gives 30 here. The limiter then blocks the
                // client for 30 seconds, this call waits 30 seconds, and the copied message is
                // resent.
                var retryAfterSeconds = GetRetryDelay(sendRequest.ClientId, response, sendRequest.DefaultBlockedUntilDelayInSeconds);

                _rateLimiter.HandleTooManyRequests(sendRequest.ClientId, retryAfterSeconds);

                await Task.Delay(TimeSpan.FromSeconds(retryAfterSeconds), cancellationToken);
                // Set before recursing so the nested call returns on a second 429 instead of
                // retrying again; the flag and the copied message stay set on the request object.
                sendRequest.HasRetried = true;
                sendRequest.RequestMessage = retryRequestMessage;
                var retryResponse = await SendAsync(httpClient, sendRequest, cancellationToken);

                // The nested call computed its own flag from its own wait; this overwrites it with
                // whether the first attempt waited for a slot.
                retryResponse.WasRateLimited = rateLimitedRequest;

                return retryResponse;
            }
            catch (OperationCanceledException)
            {
                return SendResult.Cancelled(rateLimitedRequest); //cancelling request
            }
        }


        public async Task<SendResult> SendAsync(HttpClient httpClient, SlidingWindowRequestMessageSendRequest sendRequest, SetAuthenticationDelegate setAuthenticationDelegate, CancellationToken cancellationToken = default)
        {

            var (canCall, rateLimitedRequest) = await WaitForTokenAsync(sendRequest.ClientId, cancellationToken);
            if (!canCall && cancellationToken.IsCancellationRequested)
            {
                return SendResult.Cancelled(rateLimitedRequest);//cancelling request
            }

            try
            {
                // Authentication is applied before the copy is taken, and again to the copy on the
                // retry, so both attempts carry headers set by the delegate.
                await setAuthenticationDelegate.Invoke(sendRequest.RequestMessage);
                var retryRequestMessage = sendRequest.HasRetried || sendRequest.HandleTooManyRequests ? null : await CopyRequestMessageAsync(sendRequest.RequestMessage);
                var response = await httpClient.SendAsync(sendRequest.RequestMessage, cancellationToken);
                if (response.IsSuccessStatusCode)
                {
                    return SendResult.Success(response, rateLimitedRequest);
                }
                else if (response.StatusCode != TooManyRequestsStatusCode || sendRequest.HasRetried)
                {
                    return SendResult.Failure(response, false);
                }
                else if(sendRequest.HandleTooManyRequests)
                {
                    return SendResult.Failure(response, rateLimitedRequest);
                }

                var retryAfterSeconds = GetRetryDelay(sendRequest.ClientId, response, sendRequest.DefaultBlockedUntilDelayInSeconds);

                _rateLimiter.HandleTooManyRequests(sendRequest.ClientId, retryAfterSeconds);

                await Task.Delay(TimeSpan.FromSeconds(retryAfterSeconds), cancellationToken);
                sendRequest.HasRetried = true;
                sendRequest.RequestMessage = retryRequestMessage;
                var retryResponse = await SendAsync(httpClient, sendRequest, setAuthenticationDelegate, cancellationToken);

                retryResponse.WasRateLimited = rateLimitedRequest;

                return retryResponse;
            }
            catch (OperationCanceledException)
            {
                return SendResult.Cancelled(rateLimitedRequest); //cancelling request
            }
        }

        public async Task<SendResult> SendAsync(HttpClient httpClient, SlidingWindowFormSendRequest sendRequest, CancellationToken cancellationToken = default)
        {
            var (canCall, rateLimitedRequest) = await WaitForTokenAsync(sendRequest.ClientId, cancellationToken);
            if (!canCall && cancellationToken.IsCancellationRequested)
            {
                return SendResult.Cancelled(rateLimitedRequest); //cancelling request
            }

            try
            {
                // Unlike the request-message overloads, this one posts sendRequest.Form to Url
                // directly, makes no copy and has no HandleTooManyRequests branch, so any first
                // 429 leads to a retry.
                var response = await httpClient.PostAsync(sendRequest.Url, sendRequest.Form, cancellationToken);
                if (response.IsSuccessStatusCode)
                {
                    return SendResult.Success(response, rateLimitedRequest);
                }
                else if (response.StatusCode != TooManyRequestsStatusCode || sendRequest.HasRetried)
                {
                    return SendResult.Failure(response, rateLimitedRequest);
                }

                var retryAfterSeconds = GetRetryDelay(sendRequest.ClientId, response, sendRequest.DefaultBlockedUntilDelayInSeconds);

                _rateLimiter.HandleTooManyRequests(sendRequest.ClientId, retryAfterSeconds);

                await Task.Delay(TimeSpan.FromSeconds(retryAfterSeconds), cancellationToken);
                sendRequest.HasRetried = true;
                var retryResponse = await SendAsync(httpClient, sendRequest, cancellationToken);

                retryResponse.WasRateLimited = rateLimitedRequest;

                return retryResponse;
            }
            catch (OperationCanceledException)
            {
                return SendResult.Cancelled(rateLimitedRequest); //cancelling request
            }
        }


        /// <summary>
        /// The delay is chosen in order: a positive Retry-After value first, then a non-zero
        /// defaultBlockUntilDelay, then RateLimiterRetryCalculator applied to a snapshot of the
        /// client's config. A zero or negative header value falls through, and GetConfig throws for
        /// an unconfigured client.
        /// </summary>
        public int GetRetryDelay(string clientId, HttpResponseMessage response, int defaultBlockUntilDelay)
        {
            var retryAfterSeconds = GetSecondsFromRetryAfterHeader(response);

            if(retryAfterSeconds > 0)
            {
                return retryAfterSeconds;
            }

            var config = _rateLimiter.GetConfig(clientId);

            retryAfterSeconds = defaultBlockUntilDelay != 0 ? defaultBlockUntilDelay : RateLimiterRetryCalculator.GetRetryDelay(config);

            return retryAfterSeconds;
        }

        /// <summary>
        /// Reads only the first Retry-After value. An integer is taken as seconds; otherwise a date
        /// is turned into whole seconds from now, so a past date gives zero or less. A missing or
        /// unparsable header gives 0.
        /// </summary>
        private static int GetSecondsFromRetryAfterHeader(HttpResponseMessage response)
        {
            if (response.Headers.TryGetValues("Retry-After", out var retryAfterValues))
            {
                var retryAfter = retryAfterValues.FirstOrDefault();

                if (int.TryParse(retryAfter, out int secondsParsed))
                {
                    return secondsParsed; // retry-after header contained seconds
                }

                if (DateTimeOffset.TryParse(retryAfter, out DateTimeOffset retryAt))
                {
                    return (int)(retryAt - DateTimeOffset.UtcNow).TotalSeconds; // retry-after header contained a date
                }
            }

            return 0;
        }

        /// <summary>
        /// Copies method, address, version, headers, properties and content bytes; taken before the
        /// send, as the sent message's content may be disposed once it is sent.
        /// </summary>
        private static async Task<HttpRequestMessage> CopyRequestMessageAsync(HttpRequestMessage requestMessage)
        {
            var copy = new HttpRequestMessage(requestMessage.Method, requestMessage.RequestUri) { Version = requestMessage.Version };
            foreach (var header in requestMessage.Headers)
            {
                // TryAddWithoutValidation keeps header values as they were without re-parsing
                // them.
                copy.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            foreach (var property in requestMessage.Properties)
            {
                copy.Properties.Add(property);
            }

            if (requestMessage.Content != null)
            {
                // Content headers are copied onto the new ByteArrayContent because it is created
                // without the original's Content-Type and related headers.
                copy.Content = new ByteArrayContent(await requestMessage.Content.ReadAsByteArrayAsync());
                foreach (var header in requestMessage.Content.Headers)
                {
                    copy.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            return copy;
        }

        /// <summary>
        /// Returns (true, flag) once the limiter grants a slot, where the flag is true if at least
        /// one 50 ms pause was needed. Returns (false, flag) only when the token is cancelled,
        /// before or during a pause. An unconfigured client id makes IsOkToSend throw, and that
        /// exception is not caught here.
        /// </summary>
        private async Task<(bool IsOkay, bool RateLimited)> WaitForTokenAsync(string clientId, CancellationToken cancellationToken)
        {
            var rateLimitedRequest = false;

            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    if (_rateLimiter.IsOkToSend(clientId))
                    {
                        return (true, rateLimitedRequest);
                    }

                    rateLimitedRequest = true;
                    // A refused check uses nothing in the window, since IsOkToSend enqueues a
                    // timestamp only when it grants a slot.
                    await Task.Delay(50, cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
                //cancelling request
            }

            return (false, rateLimitedRequest);
        }
    }
}
