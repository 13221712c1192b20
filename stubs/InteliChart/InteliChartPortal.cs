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
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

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

    public sealed class InteliChartPortal : IDisposable
    {
        public const string TokenPath = "connect/token";
        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;
        private readonly List<PortalRequest> _received = new List<PortalRequest>();
        private readonly ConcurrentDictionary<string, ConcurrentQueue<(int Status, string Body)>> _replies =
            new ConcurrentDictionary<string, ConcurrentQueue<(int, string)>>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, bool> _tokens = new ConcurrentDictionary<string, bool>();

        public InteliChartPortal()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = $"http://127.0.0.1:{Port}/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "InteliChartPortal" };
            _thread.Start();
        }

        public int Port { get; }
        public string BaseUrl { get; }
        public string AuthenticationAddress => BaseUrl + TokenPath;

        public IReadOnlyList<PortalRequest> Received
        {
            get { lock (_received) { return _received.ToList(); } }
        }

        public IEnumerable<PortalRequest> ReceivedAt(string path)
        {
            return Received.Where(r => string.Equals(r.Path, path.Trim('/'), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Puts a reply the portal gives on the next call to path (JSON body, HTTP status).
        /// </summary>
        public void Enqueue(string path, string json, int status = 200)
        {
            _replies.GetOrAdd(path.Trim('/'), _ => new ConcurrentQueue<(int, string)>()).Enqueue((status, json));
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception) { context.Response.Abort(); }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var path = context.Request.Url.AbsolutePath.Trim('/');
            var headers = context.Request.Headers.AllKeys.ToDictionary(k => k, k => context.Request.Headers[k], StringComparer.OrdinalIgnoreCase);
            var request = new PortalRequest { Path = path, Body = body, Headers = headers };

            if (string.Equals(path, TokenPath, StringComparison.OrdinalIgnoreCase))
            {
                Keep(request);
                var token = Guid.NewGuid().ToString("N");
                _tokens[token] = true;
                Reply(context, 200, "{\"access_token\":\"" + token + "\",\"token_type\":\"Bearer\",\"expires_in\":3600}");
                return;
            }

            headers.TryGetValue("Authorization", out var authorization);
            var bearer = authorization != null && authorization.StartsWith("Bearer ") ? authorization.Substring(7).Trim() : null;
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
                Reply(context, reply.Status, reply.Body);
                return;
            }
            Reply(context, 200, "{\"Success\":true}");
        }

        private void Keep(PortalRequest request)
        {
            lock (_received)
                _received.Add(request);
        }

        private static void Reply(HttpListenerContext context, int status, string json)
        {
            var bytes = Encoding.UTF8.GetBytes(json ?? string.Empty);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        public void Dispose()
        {
            if (_listener.IsListening)
                _listener.Stop();
            _listener.Close();
        }
    }
}
