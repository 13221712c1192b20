using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Headers;

namespace AppService.Core.Http
{
    public static class HttpClientFactoryExtensions
    {
        private static readonly ConcurrentDictionary<string, HttpClient> StaticInstances = new ConcurrentDictionary<string, HttpClient>();

        /// <summary>
        /// One shared client per base address and settings, created by the factory on first use and kept for the life of the process.
        /// </summary>
        /// <param name="acceptJson">true to send "Accept: application/json" with every request</param>
        /// <param name="timeout">the client's timeout; null keeps HttpClient's default</param>
        public static HttpClient GetStaticInstance(this IHttpClientFactory httpClientFactory, Uri baseAddress, bool acceptJson = false, TimeSpan? timeout = null)
        {
            var key = $"{baseAddress}|{acceptJson}|{timeout}";
            return StaticInstances.GetOrAdd(key, _ =>
            {
                var client = httpClientFactory.CreateClient();
                client.BaseAddress = baseAddress;
                if (acceptJson)
                {
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                }
                if (timeout.HasValue)
                {
                    client.Timeout = timeout.Value;
                }
                return client;
            });
        }
    }
}
