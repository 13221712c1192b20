// Stand-in for the platform terminology (IMO problem search) service, an outside server: listens on 127.0.0.1.
// It answers the echo with its name and version, opens a session for each session request (keeping the request)
// and answers a session read with the concepts chosen in that session. Choosing happens in the service's own web
// page, which isn't here: a test chooses through Choose. Calls without the expected Authorization header are
// refused. The product is pointed at it through the product parameters TerminologyApi.BaseUrl or
// TerminologyApi.StandaloneBaseUrl (BaseUrl) and TerminologyApi.StandaloneAuthorization (Authorization).
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using Stubs.PlatformServices;

namespace Stubs.Terminology
{
    public sealed class TerminologyServer : LoopbackHttpServer
    {
        private readonly ConcurrentDictionary<Guid, string> _sessionRequests = new ConcurrentDictionary<Guid, string>();
        private readonly ConcurrentDictionary<Guid, string> _choices = new ConcurrentDictionary<Guid, string>();

        public TerminologyServer(string authorization, string version) : base("TerminologyServer")
        {
            Authorization = authorization;
            Version = version;
        }

        /// <summary>The Authorization header value every call must carry.</summary>
        public string Authorization { get; }
        public string Version { get; }

        /// <summary>The JSON body of the request that opened the session.</summary>
        public string SessionRequest(Guid sessionToken)
        {
            return _sessionRequests.TryGetValue(sessionToken, out var body) ? body : null;
        }

        /// <summary>What the user chose in the session: the JSON array of selections a session read returns.</summary>
        public void Choose(Guid sessionToken, string selectionsJson)
        {
            if (!_sessionRequests.ContainsKey(sessionToken))
                throw new InvalidOperationException("No session " + sessionToken);
            _choices[sessionToken] = selectionsJson;
        }

        protected override void Answer(HttpListenerContext context, string path, byte[] body)
        {
            if (context.Request.Headers["Authorization"] != Authorization)
            {
                Reply(context, 401, "{\"Message\":\"Authorization has been denied for this request.\"}");
                return;
            }

            var method = context.Request.HttpMethod;
            if (method == "GET" && path == "api/echo")
            {
                Reply(context, 200, "{\"ApplicationName\":\"Terminology\",\"ApplicationVersion\":\"" + Version + "\"}");
            }
            else if (method == "POST" && (path == "api/sessions" || path == "api/standalone/sessions"))
            {
                var token = Guid.NewGuid();
                _sessionRequests[token] = Encoding.UTF8.GetString(body);
                Reply(context, 200, "{\"SessionToken\":\"" + token + "\",\"SessionUrl\":\"" + BaseUrl + "sessions/" + token + "\"}");
            }
            else if (method == "GET" && path.StartsWith("api/sessions/") && Guid.TryParse(path.Substring("api/sessions/".Length), out var sessionToken)
                     && _sessionRequests.ContainsKey(sessionToken))
            {
                Reply(context, 200, "{\"Selections\":" + (_choices.TryGetValue(sessionToken, out var chosen) ? chosen : "[]") + "}");
            }
            else
            {
                Reply(context, 404, "{\"Message\":\"No resource " + path + "\"}");
            }
        }
    }
}
