/*
 * Declares an HttpClient provider with a settable message handler, and an async delegate that
 * prepares a request's authentication and returns a bool.
 */
using System.Threading.Tasks;

using System.Net.Http;


namespace cyviRix.FrameworkBO.Util.HttpUtil
{
    #region IApStaticHttpClientFactory
    public interface IApStaticHttpClientFactory
    {
        HttpClient GetHttpClient();
        HttpClient GetNewHttpClient();
        void SetHttpMessageHandler(HttpMessageHandler httpMessageHandler);
    }
    #endregion IApStaticHttpClientFactory

    public delegate Task<bool> SetAuthenticationDelegate(HttpRequestMessage requestMessage);
}
