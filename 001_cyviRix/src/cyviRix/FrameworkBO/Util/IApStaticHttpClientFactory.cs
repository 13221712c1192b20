/*
 * Supplies HttpClient instances, including a fresh one on request, and accepts a replacement
 * message handler.
 */
using System.Net.Http;

namespace cyviRix.FrameworkBO.Util
{
    public interface IApStaticHttpClientFactory
    {
        HttpClient GetHttpClient();
        HttpClient GetNewHttpClient();
        void SetHttpMessageHandler(HttpMessageHandler httpMessageHandler);
    }
}
