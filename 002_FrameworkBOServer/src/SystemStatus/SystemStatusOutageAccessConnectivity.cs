/*
 * Handles the authenticated HTTP side of the outage lookup. AttachAuthentificationHeader must run
 * first to put an identity service bearer token on the client's default headers;
 * GetHttpResponseStringAsync then sends the request with that client.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Identity;
using FrameworkBO.Server.Interfaces.SystemStatus;
using Neo.Core;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace FrameworkBO.Server.SystemStatus {

    public class SystemStatusOutageAccessConnectivity : ISystemStatusOutageAccessConnectivity {
        private readonly IIdentityService _identityService;
        public SystemStatusOutageAccessConnectivity(IIdentityService identityService) {
            _identityService = identityService;
        }
        /// <summary>
        /// Returns false without touching the client when the token request fails; the caller then
        /// throws.
        /// </summary>
        public async Task<bool> AttachAuthentificationHeader(IObjectContextAsync context, HttpClient client) {
            CommandResult<string> result = await _identityService.GetDralanoIdentityAccessToken(context);
            if (result.IsSuccess) {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", result.Result);
                return true;
            }
            return false;
        }
        public async Task<string> GetHttpResponseStringAsync(HttpRequestMessage request, HttpClient client) {
            string returnString = null;
            // Awaits the send rather than blocking on it.
            HttpResponseMessage response = await client.SendAsync(request);
            // A non-success status yields null instead of an exception, and the body is not read.
            if (response.IsSuccessStatusCode) {
                returnString = await response.Content.ReadAsStringAsync();
            }
            return returnString;
        }
    }
}
