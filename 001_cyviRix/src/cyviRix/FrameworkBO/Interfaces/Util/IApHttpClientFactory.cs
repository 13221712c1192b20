/*
 * Declares creation of HttpClient instances, plus setters that give the factory one
 * HttpMessageHandler or a list of them.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace cyviRix.FrameworkBO.Interfaces.Util
{
    public interface IApHttpClientFactory
    {
        HttpClient CreateClient();

        void SetHttpMessageHandler(HttpMessageHandler httpMessageHandler);

        void SetHttpMessageHandler(List<HttpMessageHandler> httpMessageHandlers);
    }
}
