/*
 * Declares the DELETE, POST and GET calls the Valvivex connector makes, each taking a request URI
 * and asynchronously returning the raw HttpResponseMessage.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace FrameworkBO.Server.Connect.Providers.VALVIVEX
{
    public interface IValvivexConnectHttpClient
    {
        Task<HttpResponseMessage> DeleteAsync(string requestUri);
        Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content);
        Task<HttpResponseMessage> GetAsync(string requestUri);
    }
}
