/*
 * Checks that SlidingWindowRateLimiterClient sends a request a second time after a 429 answer and
 * returns the second answer. A counting handler stands in for the network: it answers 429 first
 * and then 200. The client is registered with the limiter factory under the same id the send
 * request carries.
 */
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Util.HttpUtil;
using Xunit;

namespace FrameworkBO.Tests.Platform
{
    /// <summary>The rate-limited HTTP send: a 429 answer is waited out and the request sent once more.</summary>
    public class SlidingWindowRateLimiterClientTests
    {
        /// <summary>Answers 429 (retry after a second) to the first request and 200 to the next.</summary>
        class TooManyRequestsOnceHandler : HttpMessageHandler
        {
            /// <summary>
            /// Counts every send; the test reads it to prove there were exactly two.
            /// </summary>
            public int Calls;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Pre-increment: the first call makes Calls 1 and gets 429; the second makes it 2
                // and gets 200.
                var response = new HttpResponseMessage(++Calls == 1 ? (HttpStatusCode)429 : HttpStatusCode.OK);
                // A one-second Retry-After is added to every response, the 200 included.
                response.Headers.Add("Retry-After", "1");
                return Task.FromResult(response);
            }
        }

        [Fact]
        public async Task A429IsRetriedOnceAndTheRetryAnswerReturned()
        {
            var factory = new SlidingTokenBucketRateLimiterFactory(new SlidingWindowRateLimiter(new Clock()));
            factory.CreateOrUpdateClient(new RateLimitingParametersDto(10, 60, 1, 2, 30, "client"));
            var handler = new TooManyRequestsOnceHandler();
            var sendRequest = new SlidingWindowRequestMessageSendRequest
            {
                RequestMessage = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/token") { Content = new StringContent("grant_type=client_credentials") },
                ClientId = "client",
                HandleTooManyRequests = false
            };

            // The HttpClient wraps the handler, so both sends reach TooManyRequestsOnceHandler.
            SendResult result = await new SlidingWindowRateLimiterClient(factory).SendAsync(new HttpClient(handler), sendRequest);

            Assert.Equal(2, handler.Calls);
            Assert.False(result.IsFailure);
            Assert.Equal(HttpStatusCode.OK, result.Response.StatusCode);
        }
    }
}
