// Stand-in for the InteliChart patient portal's web API (an outside server): listens on 127.0.0.1.
// It hands out bearer tokens on its token address and refuses calls without a token (a token it didn't issue
// "could not be validated", so the client signs in again). It keeps every sign-in and every call it accepted
// (path, headers, body), and answers a call with the next reply the portal holds for that path (what a test
// puts there: the patient-sent data the polling jobs read), or with {"Success":true} once the payload is
// stored. The product is pointed at it through the product parameters InteliChart_BaseURL (BaseUrl) and
// InteliChart_AuthTokenAddress (AuthenticationAddress).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Stubs.PlatformServices;

namespace Stubs.InteliChart
{
    /// <summary>
    /// One request the portal received.
    /// </summary>
    public class PortalRequest
    {
        public string Path { get; set; }
        public string Body { get; set; }
        public IDictionary<string, string> Headers { get; set; }
    }

    public sealed class InteliChartPortal : LoopbackHttpServer
    {
        public const string TokenPath = "connect/token";
        private readonly List<PortalRequest> _received = new List<PortalRequest>();
        private readonly ConcurrentDictionary<string, ConcurrentQueue<(int Status, string Body)>> _replies =
            new ConcurrentDictionary<string, ConcurrentQueue<(int, string)>>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, bool> _tokens = new ConcurrentDictionary<string, bool>();

        public InteliChartPortal() : base("InteliChartPortal")
        {
        }

        public string AuthenticationAddress => BaseUrl + TokenPath;

        public IEnumerable<PortalRequest> ReceivedAt(string path)
        {
            lock (_received)
                return _received.Where(r => string.Equals(r.Path, path.Trim('/'), StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>
        /// Puts a reply the portal gives on the next call to path (JSON body, HTTP status).
        /// </summary>
        public void Enqueue(string path, string json, int status = 200)
        {
            _replies.GetOrAdd(path.Trim('/'), _ => new ConcurrentQueue<(int, string)>()).Enqueue((status, json));
        }

        protected override void Answer(HttpListenerContext context, string path, byte[] body)
        {
            var headers = context.Request.Headers.AllKeys.ToDictionary(k => k, k => context.Request.Headers[k], StringComparer.OrdinalIgnoreCase);
            var request = new PortalRequest { Path = path, Body = Encoding.UTF8.GetString(body), Headers = headers };

            if (string.Equals(path, TokenPath, StringComparison.OrdinalIgnoreCase))
            {
                Keep(request);
                var token = Guid.NewGuid().ToString("N");
                _tokens[token] = true;
                Reply(context, 200, "{\"access_token\":\"" + token + "\",\"token_type\":\"Bearer\",\"expires_in\":3600}");
                return;
            }

            var bearer = Bearer(context.Request);
            if (bearer == null)
            {
                Reply(context, 401, "{\"Success\":false,\"ErrorMessage\":\"Not authorized\"}");
                return;
            }
            if (!_tokens.ContainsKey(bearer))
            {
                Reply(context, 401, "{\"Success\":false,\"ErrorMessage\":\"The access_token could not be validated\"}");
                return;
            }
            Keep(request);

            if (_replies.TryGetValue(path, out var queue) && queue.TryDequeue(out var reply))
            {
                Reply(context, reply.Status, reply.Body ?? string.Empty);
                return;
            }
            Reply(context, 200, "{\"Success\":true}");
        }

        private void Keep(PortalRequest request)
        {
            lock (_received)
                _received.Add(request);
        }
    }
}
