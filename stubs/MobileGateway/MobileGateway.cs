// Stand-in for the mobile Web API gateway, an outside server: listens on 127.0.0.1. App servers register with it
// under their client id, and it hands out each client's app service configuration (its relay URL) on
// GET api/appserviceconfig/{clientId}. The relay registration is done by the mobile REST service, which isn't
// here: a test registers through Register. Calls without the gateway's ApiKey header are refused (401); an unknown
// client id answers 404. The product is pointed at it through the server's mobile API settings (GatewayUrl, ApiKey).
using System;
using System.Collections.Concurrent;
using System.Net;
using Stubs.PlatformServices;

namespace Stubs.MobileGateway
{
    public sealed class MobileGateway : LoopbackHttpServer
    {
        private const string ConfigPath = "api/appserviceconfig/";
        private readonly ConcurrentDictionary<string, string> _relayUrls = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public MobileGateway(string apiKey) : base("MobileGateway")
        {
            ApiKey = apiKey;
        }

        /// <summary>The ApiKey header value every call must carry.</summary>
        public string ApiKey { get; }

        /// <summary>Registers (or moves) a client's app server behind the given relay URL.</summary>
        public void Register(string clientId, string relayUrl)
        {
            _relayUrls[clientId] = relayUrl;
        }

        protected override void Answer(HttpListenerContext context, string path, byte[] body)
        {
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
    }
}
