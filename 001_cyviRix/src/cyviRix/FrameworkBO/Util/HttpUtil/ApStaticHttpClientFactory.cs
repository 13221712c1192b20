/*
 * Hands out HttpClient instances. When a message handler has been set through
 * SetHttpMessageHandler, both getters build a new client over that handler. Otherwise
 * GetHttpClient returns one client kept in a static field shared by every instance of the class,
 * while GetNewHttpClient builds a fresh client on each call.
 */
using System.Net.Http;

namespace cyviRix.FrameworkBO.Util.HttpUtil
{
    public class ApStaticHttpClientFactory : IApStaticHttpClientFactory
    {
        private HttpMessageHandler _httpMessageHandler;
        private static HttpClient _httpClient;
        public HttpClient GetHttpClient()
        {
            if (_httpMessageHandler != null)
            {
                return new HttpClient(_httpMessageHandler);
            }

            if (_httpClient == null)
            {
                return _httpClient = new HttpClient();
            }

            return _httpClient;
        }

        public HttpClient GetNewHttpClient()
        {
            if (_httpMessageHandler != null)
            {
                return new HttpClient(_httpMessageHandler);
            }

            return new HttpClient();
        }

        public void SetHttpMessageHandler(HttpMessageHandler httpMessageHandler)
        {
            _httpMessageHandler = httpMessageHandler;
        }
    }
}
