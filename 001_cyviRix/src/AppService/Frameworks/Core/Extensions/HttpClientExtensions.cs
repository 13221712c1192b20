/*
 * Sends JSON requests and turns each response into a CommandResult. GetString and PostJson only
 * build the request message; SendAsync adds the headers, sends the request, reads the body and
 * decides success from the status code. GetStringWithRetry repeats GetString, turning network and
 * timeout exceptions into failures so that they count as failed attempts.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using AppService.Frameworks.Validation;
using Newtonsoft.Json;

namespace AppService.Frameworks.Core.Extensions
{
    /// <summary>
    /// JSON calls that answer with a CommandResult: the body deserialized on success, the status and body as the error otherwise.
    /// </summary>
    public static class HttpClientExtensions
    {
        /// <summary>
        /// Counts total attempts, not extra retries, so at most three requests are made.
        /// </summary>
        private const int RetryCount = 3;

        public static Task<CommandResult<T>> GetString<T>(this HttpClient httpClient, string requestUri, AuthenticationHeaderValue authorization)
        {
            return SendAsync<T>(httpClient, () => new HttpRequestMessage(HttpMethod.Get, requestUri), authorization);
        }

        /// <summary>
        /// As GetString, tried up to three times while the call fails.
        /// </summary>
        public static async Task<CommandResult<T>> GetStringWithRetry<T>(this HttpClient httpClient, bool? useStandaloneService, string requestUri, AuthenticationHeaderValue authorization)
        {
            CommandResult<T> result = null;
            // Any failure starts another attempt, including a non-success status such as 404. For
            // example, a 503 then a 200 returns the second result after two requests.
            for (int attempt = 0; attempt < RetryCount; attempt++)
            {
                try
                {
                    result = await httpClient.GetString<T>(requestUri, authorization).ConfigureAwait(false);
                }
                catch (HttpRequestException ex)
                {
                    result = CommandResult.Failure<T>(ex.Message);
                }
                catch (TaskCanceledException ex)
                {
                    // HttpClient reports its own timeout as TaskCanceledException, so timeouts are
                    // retried like network errors.
                    result = CommandResult.Failure<T>(ex.Message);
                }
                if (result.IsSuccess)
                {
                    break;
                }
            }
            // After three failures, this holds the last attempt's failure and earlier ones are
            // dropped.
            return result;
        }

        public static Task<CommandResult<T>> PostJson<T>(this HttpClient httpClient, string requestUri, object body, AuthenticationHeaderValue authorization)
        {
            // The body is serialized with Newtonsoft defaults, so a null body is sent as the text
            // null.
            return SendAsync<T>(httpClient, () => new HttpRequestMessage(HttpMethod.Post, requestUri)
            {
                Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
            }, authorization);
        }

        private static async Task<CommandResult<T>> SendAsync<T>(HttpClient httpClient, Func<HttpRequestMessage> createRequest, AuthenticationHeaderValue authorization)
        {
            // The factory builds a fresh message for each send, because a message cannot be sent
            // twice; using disposes it afterwards.
            using (var request = createRequest())
            {
                request.Headers.Authorization = authorization;
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // ConfigureAwait(false) avoids resuming on the caller's context, so callers that
                // block on the task do not deadlock.
                using (var response = await httpClient.SendAsync(request).ConfigureAwait(false))
                {
                    var content = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        // For example, "GET /x failed: 404 Not Found. {body}", with 404 also
                        // passed as the status.
                        return CommandResult.Failure<T>($"{request.Method} {request.RequestUri} failed: {(int)response.StatusCode} {response.ReasonPhrase}. {content}", (int)response.StatusCode);
                    }
                    // An empty body succeeds with default(T), which is null for reference types. A
                    // body that is not valid JSON for T throws from DeserializeObject instead of
                    // producing a failure.
                    return CommandResult.Success(string.IsNullOrEmpty(content) ? default(T) : JsonConvert.DeserializeObject<T>(content));
                }
            }
        }
    }
}
