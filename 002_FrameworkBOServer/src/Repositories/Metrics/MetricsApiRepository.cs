/*
 * Posts a single metric to an external metrics HTTP API with a bearer token and turns the response
 * status into a CommandResult. One HttpClient is built from the MetricsApi.BaseUrl product
 * parameter on first use and kept in the shared cache under MetricsClientCacheKey, so later calls
 * reuse it. PostMetric gets that client and sends the metric. On failure it reports the URL,
 * numeric status and reason phrase, and it never reads the response body.
 */
using AppService.Caching.InMemory;
using AppService.Core.Http;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Metrics;
using cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace FrameworkBO.Server.Repositories.Metrics
{
    public class MetricsApiRepository : IMetricsApiRepository
    {
        /// <summary>
        /// Public, so the cache key of the shared client is visible outside this class.
        /// </summary>
        public const string MetricsClientCacheKey = "MetricsApiClient";
        private const string MetricsResponseError = "MetricsApi Response Error.";

        private readonly IDralanoCache _dralanoCache;
        private readonly IHttpClientFactory _httpClientFactory;

        public MetricsApiRepository(IDralanoCache dralanoCache, IHttpClientFactory httpClientFactory) 
        { 
            _dralanoCache = dralanoCache;
            _httpClientFactory = httpClientFactory;
        }

        public async Task<CommandResult> PostMetric(ObjectContext objectContext, MetricDto metric, string bearer)
        {
            var httpClient = GetClient(objectContext);
            // Null-valued properties are left out of the JSON rather than sent as null.
            var json = JsonConvert.SerializeObject(new MetricDto[] { metric }, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }); //serialized as an array for compatibility
            var contentBody = new StringContent(json, Encoding.UTF8, "application/json");
            // Relative path; the host is expected from the base address the cached client was
            // obtained for.
            var relativeUri = new Uri("api/metrics", UriKind.Relative);
            var request = new HttpRequestMessage()
            {
                RequestUri = relativeUri,
                Method = HttpMethod.Post,
                Content = contentBody,
            };
            // The token is set on each request rather than on the shared client, so callers with
            // different tokens can use the same client.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearer);
            // Only the status code is checked; the response is disposed once validation is done.
            using (var response = await httpClient.SendAsync(request))
            {
                var result = ValidateResponse(response);
                if (result.IsFailure) { return result; }
                return CommandResult.Success();
            }
        }

        /// <summary>
        /// Returns an existing client or creates a client for the Metrics API base URL.
        /// </summary>
        /// <returns>The Metrics API client.</returns>
        private HttpClient GetClient(ObjectContext objectContext)
        {
            // The base URL parameter is read only when no client is cached, so a changed value
            // takes effect only after the cache entry is gone.
            var httpClient = _dralanoCache.Get<HttpClient>(MetricsClientCacheKey);
            if (httpClient == null)
            {
                httpClient = CreateMetricApiClient(objectContext);
                _dralanoCache.Add(MetricsClientCacheKey, httpClient, DralanoCache.GetForeverDisposableCachePolicy());
            }

            return httpClient;
        }

        private HttpClient CreateMetricApiClient(ObjectContext objectContext)
        {
            var metricsBaseUrl = ListProductParameter.GetParameterValue<string>(objectContext, "MetricsApi.BaseUrl");
            if(!Uri.TryCreate(metricsBaseUrl, UriKind.Absolute, out Uri baseAddressUri))
            {
                // Thrown rather than returned as a failure result, so it leaves PostMetric as an
                // exception.
                throw new Exception("Invalid MetricsApi.BaseUrl");
            }
            return _httpClientFactory.GetStaticInstance(baseAddressUri);
        }

        private CommandResult ValidateResponse(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                // Example: a 401 response becomes Code: '401', together with the request URL and
                // the reason phrase.
                return CommandResult.Failure($"{MetricsResponseError} Url: '{response.RequestMessage.RequestUri}'. Code: '{(int)response.StatusCode}'. Reason: '{response.ReasonPhrase}'.");
            }

            return CommandResult.Success();
        }
    }
}
