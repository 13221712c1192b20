/*
 * Wraps an HTTP response. Success needs a response with a 2xx status, whatever FailureMessage
 * holds.
 */
using System.Net.Http;

namespace FrameworkBO.Server.Connect.Providers.VALVIVEX.Utilities
{
    public class CgmConnectResponse
    {
        public bool Success => (HttpResponseMessage != null) && HttpResponseMessage.IsSuccessStatusCode;
        public HttpResponseMessage HttpResponseMessage { get; set; }
        public string FailureMessage { get; set; }
    }
}
