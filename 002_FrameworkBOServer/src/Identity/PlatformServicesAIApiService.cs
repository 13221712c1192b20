/*
 * Supplies an HttpClient for an AI services API whose base address is read from a product
 * parameter, and keeps that client in a cache under a fixed key.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using AppService.Caching.InMemory;
using AppService.Core.Http;
using FrameworkBO.Server.Interfaces.Identity;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.Framework.Util;
using log4net;
using Neo.Core;

namespace FrameworkBO.Server.Identity
{
    public class PlatformServicesAIApiService : IPlatformServicesAIApiService
    {
        /// <summary>
        /// Any code using this key reads or replaces the same cached client.
        /// </summary>
        public const string AIServicesClientCacheKey = "AIServicesApiClient";

        private readonly ILog _log = Logging.MyLogger;
        private readonly IDralanoCache _dralanoCache;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IProductParameterRepository _productParameterRepository;

        public PlatformServicesAIApiService(IDralanoCache dralanoCache,
                                           IHttpClientFactory httpClientFactory,
                                           IProductParameterRepository productParameterRepository)
        {
            _dralanoCache = dralanoCache;
            _httpClientFactory = httpClientFactory;
            _productParameterRepository = productParameterRepository;
        }

        /// <summary>
        /// Builds a client only on a cache miss, so the parameter is read once per cache entry.
        /// </summary>
        private async Task<HttpClient> GetClient(IObjectContextAsync objectContext)
        {
            var client = _dralanoCache.Get<HttpClient>(AIServicesClientCacheKey);

            if (client == null)
            {
                client = await CreateApiClient(objectContext);
                // The forever policy keeps the client until the entry is removed, so a changed
                // base URL is not picked up until then.
                _dralanoCache.Add(AIServicesClientCacheKey, client, DralanoCache.GetForeverDisposableCachePolicy());
            }

            return client;
        }

        private async Task<HttpClient> CreateApiClient(IObjectContextAsync objectContextAsync)
        {
            var baseUrlStr = (await _productParameterRepository.ReadByNameAsync(objectContextAsync, "AIServicesApi.BaseUrl")).StringValue;
            // Only an absolute URL is accepted; a relative value such as "api/v1" or a missing
            // value ends in the exception below.
            if (!Uri.TryCreate(baseUrlStr, UriKind.Absolute, out var baseUrl))
            {
                throw new Exception("Invalid AIServicesApi.BaseUrl");
            }
            return _httpClientFactory.GetStaticInstance(baseUrl);
        }
    }
}
