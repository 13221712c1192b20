using cyviRix.FrameworkBO.Interfaces.Util;

using System.Collections.Generic;

using System.Net.Http;

namespace cyviRix.FrameworkBO.Util.HttpUtil
{
    /// <summary>
    /// Creates HttpClients, or, once test handlers are set, clients over those handlers in order.
    /// </summary>
    public class ApHttpClientFactory : IApHttpClientFactory
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private List<HttpMessageHandler> _httpMessageHandlers = new List<HttpMessageHandler>();

        public ApHttpClientFactory(IHttpClientFactory httpClientFactory)
        {
            _httpClientFactory = httpClientFactory;
        }


        /// <summary>
        /// Create Http Client, if SetHttpMessageHandler  is set then client will use handler passed it.
        /// 
        /// This is to support unit testing where we have to bypass external calls in case unit tests are run without network connectivity.
        /// </summary>
        /// <returns></returns>
        public HttpClient CreateClient()
        {
            if(_httpMessageHandlers == null || _httpMessageHandlers.Count == 0)
            {
                return _httpClientFactory.CreateClient();
            }

            // Each call takes the next queued handler; the last one is reused for all later calls.
            var httpMessageHandler = GetHttpMessageHandler();

            return new HttpClient(httpMessageHandler);
        }
        public void SetHttpMessageHandler(HttpMessageHandler httpMessageHandler)
        {

            var defaultHttpMessageHandlerTestStub = new DefaultHttpMessageHandlerTestStub.SetHttpMessageHandlerSetupError();

            // The setup-error stub is appended last, so any client created beyond the handlers the
            // test supplied gets its error response instead of reaching the network.
            _httpMessageHandlers = new List<HttpMessageHandler> { httpMessageHandler, defaultHttpMessageHandlerTestStub.CreateMessageHandler() };
        }

        public void SetHttpMessageHandler(List<HttpMessageHandler> httpMessageHandlers)
        {

            var defaultHttpMessageHandlerTestStub = new DefaultHttpMessageHandlerTestStub.SetHttpMessageHandlerSetupError();

            // The caller's list is used as is and gains the error stub at its end.
            _httpMessageHandlers = httpMessageHandlers ?? new List<HttpMessageHandler>();

            //adding a default message handler in the case the test is not properly setup and the test ends up calling to our network, we do not want that for unit tests as that will bypass the tests and unittests would pass when they shouldnt
            _httpMessageHandlers.Add(defaultHttpMessageHandlerTestStub.CreateMessageHandler());
        }

        /// <summary>
        /// Return the first message handler in the list
        /// </summary>
        /// <returns></returns>
        private HttpMessageHandler GetHttpMessageHandler()
        {
            if (_httpMessageHandlers == null || _httpMessageHandlers.Count == 0)
            {
                return null;
            }

            if (_httpMessageHandlers.Count == 1)
            {
                return _httpMessageHandlers[0];
            }

            var result = _httpMessageHandlers[0];

            // Removing the head means handler order matches client creation order.
            _httpMessageHandlers.RemoveAt(0);

            return result;
        }
    }
}
