/*
 * Supplies HttpClient instances for the terminology API, one for the standalone service and one
 * for the normal service. Each client is created once and then kept in the in-memory cache under
 * its own fixed key with a forever-disposable policy. The base URL comes from a product parameter
 * read through the lazily created ObjectContext. That context is touched only when the cache has
 * no entry. Clients come from the factory's static-instance method, built with the parsed absolute
 * URI.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using AppService.Core.Http;
using AppService.Caching.InMemory;
using cyviRix.FrameworkBO.Interfaces.Caching;
using cyviRix.FrameworkBO.Repositories.ProductParameters;
using Neo.Core;

namespace cyviRix.FrameworkBO.Caching
{
    public class HttpClientCache : IHttpClientCache
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IDralanoCache _dralanoCache;

        public HttpClientCache(IHttpClientFactory httpClientFactory, IDralanoCache dralanoCache)
        {
            _httpClientFactory = httpClientFactory;
            _dralanoCache = dralanoCache;
        }

        public async Task<System.Net.Http.HttpClient> TerminologyClient(Lazy<ObjectContext> oc, bool useStandaloneService)
        {
            return useStandaloneService ?
                await TerminologyStandaloneClient(oc) : await TerminologyNormalClient(oc);
        }

        protected async Task<System.Net.Http.HttpClient> TerminologyStandaloneClient(Lazy<ObjectContext> oc)
        {
            return await _dralanoCache.GetOrAddAsync("TerminologyStandaloneClient",
                async entry =>
                {
                    // A missing parameter yields null, which Uri.TryCreate rejects, so a missing
                    // or relative URL throws instead of producing a client.
                    var terminologyUrl = (await ProductParameterUtility.ReadByNameAsync2(oc.Value, "TerminologyApi.StandaloneBaseUrl"))?.StringValue;
                    if (!Uri.TryCreate(terminologyUrl, UriKind.Absolute, out var baseUri))
                    {
                        throw new Exception("Invalid TerminologyApi.StandaloneBaseUrl");
                    }

                    return _httpClientFactory.GetStaticInstance(baseUri, true, null);
                },
                DralanoCache.GetForeverDisposableCachePolicy());
        }

        protected async Task<System.Net.Http.HttpClient> TerminologyNormalClient(Lazy<ObjectContext> oc)
        {
            // Follows the same steps as the standalone client but uses a separate key and
            // parameter, so each setting gets its own cached client.
            return await _dralanoCache.GetOrAddAsync("TerminologyNormalClient",
                async entry =>
                {
                    var terminologyUrl = (await ProductParameterUtility.ReadByNameAsync2(oc.Value, "TerminologyApi.BaseUrl"))?.StringValue;
                    if (!Uri.TryCreate(terminologyUrl, UriKind.Absolute, out var baseUri))
                    {
                        throw new Exception("Invalid TerminologyApi.BaseUrl");
                    }

                    return _httpClientFactory.GetStaticInstance(baseUri, true, null);
                },
                DralanoCache.GetForeverDisposableCachePolicy());
        }
    }
}
