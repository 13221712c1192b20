/*
 * Declares HTTP sending under rate limiting. Each SendAsync takes the caller's HttpClient and a
 * send request, either a request message or a form, and returns a SendResult. One overload also
 * takes a SetAuthenticationDelegate, and all of them accept an optional CancellationToken.
 */
using cyviRix.FrameworkBO.Util.HttpUtil;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.Util.HttpUtil
{
    public interface ISlidingWindowRateLimiterClient
    {
        Task<SendResult> SendAsync(
            HttpClient httpClient,
            SlidingWindowRequestMessageSendRequest sendRequest,
            CancellationToken cancellationToken = default
        );

        Task<SendResult> SendAsync(
            HttpClient httpClient,
            SlidingWindowRequestMessageSendRequest sendRequest,
            SetAuthenticationDelegate setAuthenticationDelegate,
            CancellationToken cancellationToken = default
        );

        Task<SendResult> SendAsync(
            HttpClient httpClient,
            SlidingWindowFormSendRequest sendRequest,
            CancellationToken cancellationToken = default
        );

        /// <summary>
        /// Takes a client id, the HTTP response and a default delay, and returns a delay as an int.
        /// </summary>
        int GetRetryDelay(string clientId, HttpResponseMessage response, int defaultBlockUntilDelay);
    }
}
