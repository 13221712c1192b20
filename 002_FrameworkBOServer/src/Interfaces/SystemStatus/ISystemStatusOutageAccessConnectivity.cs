/*
 * Contract for the network steps of an outage fetch. One call attaches an authentication header to
 * a given HttpClient and reports success as a bool. The other sends a request on a client and
 * returns the response body as a string.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Identity;
using Neo.Core;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using FrameworkBO.Server.SystemStatus;

namespace FrameworkBO.Server.Interfaces.SystemStatus
{
    public interface ISystemStatusOutageAccessConnectivity
    {
        Task<bool> AttachAuthentificationHeader(IObjectContextAsync context, HttpClient client);
        Task<string> GetHttpResponseStringAsync(HttpRequestMessage request, HttpClient client);
    }
}
