/*
 * Sends raw GET, POST and DELETE requests. Each call creates its own HttpClient with default
 * settings. The response comes back as it is: an HTTP error status does not throw, but a network
 * failure does, and CgmConnectUtilities catches it.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using FrameworkBO.Server.Connect.Providers.VALVIVEX.Interfaces;

namespace FrameworkBO.Server.Connect.Providers.VALVIVEX
{
    public class CgmConnectHttpClient : IValvivexConnectHttpClient
    {
        public async Task<HttpResponseMessage> DeleteAsync(string requestUri)
        {
            var httpClient = new HttpClient();
            return await httpClient.DeleteAsync(requestUri);
        }

        public async Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content)
        {
            var httpClient = new HttpClient();
            return await httpClient.PostAsync(requestUri, content);
        }

        public async Task<HttpResponseMessage> GetAsync(string requestUri)
        {
            var httpClient = new HttpClient();
            return await httpClient.GetAsync(requestUri);
        }
    }
}
