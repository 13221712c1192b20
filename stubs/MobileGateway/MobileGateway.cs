// Stand-in for the mobile Web API gateway, an outside server: listens on 127.0.0.1. App servers register with it
// under their client id, and it hands out each client's app service configuration (its relay URL) on
// GET api/appserviceconfig/{clientId}. The relay registration is done by the mobile REST service, which isn't
// here: a test registers through Register. Calls without the gateway's ApiKey header are refused (401); an unknown
// client id answers 404. The product is pointed at it through the server's mobile API settings (GatewayUrl, ApiKey).
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.MobileGateway
{
    public sealed class MobileGateway : IDisposable
    {
        private const string ConfigPath = "api/appserviceconfig/";
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, string> _relayUrls = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public MobileGateway(string apiKey)
        {
            ApiKey = apiKey;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "MobileGateway" }.Start();
        }

        /// <summary>The gateway's address, without a trailing '/' (the product appends "/api/...").</summary>
        public string BaseUrl { get; }
        /// <summary>The ApiKey header value every call must carry.</summary>
        public string ApiKey { get; }

        /// <summary>Registers (or moves) a client's app server behind the given relay URL.</summary>
        public void Register(string clientId, string relayUrl)
        {
            _relayUrls[clientId] = relayUrl;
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
            var path = context.Request.Url.AbsolutePath.TrimStart('/');
            if (context.Request.Headers["ApiKey"] != ApiKey)
            {
                Reply(context, 401, "{\"Message\":\"Invalid ApiKey\"}");
                return;
            }
            if (context.Request.HttpMethod != "GET" || !path.StartsWith(ConfigPath, StringComparison.OrdinalIgnoreCase))
            {
                Reply(context, 404, "{\"Message\":\"Not found\"}");
                return;
            }
            var clientId = Uri.UnescapeDataString(path.Substring(ConfigPath.Length));
            if (!_relayUrls.TryGetValue(clientId, out var relayUrl))
            {
                Reply(context, 404, "{\"Message\":\"Unknown client " + clientId + "\"}");
                return;
            }
            Reply(context, 200, "{\"ClientId\":\"" + clientId + "\",\"AzureRelayAppServerUrl\":\"" + relayUrl + "\"}");
        }

        private static void Reply(HttpListenerContext context, int status, string json)
        {
            var bytes = Encoding.UTF8.GetBytes(json);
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
