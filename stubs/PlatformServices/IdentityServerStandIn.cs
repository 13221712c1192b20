// Stand-in for the platform's identity (sign-in) server, which is not rebuilt here: a plain server on 127.0.0.1 that
// lets the product's identity calls run (the product parameter IdentityApi.BaseUrl points at it). api/clients
// registers a client when called with the API key it was made with (scheme "dralerex-salesforce-auth") and hands back
// a new client id and secret; connect/token gives a bearer token to a registered client (client-credentials grant);
// api/users, api/users/person, api/users/patient and api/users/practitioner keep the user sent with a valid token
// and answer a new subject id with a verification link. The other platform stand-ins ask it whether a token is valid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Stubs.PlatformServices
{
    public sealed class IdentityServerStandIn : LoopbackJsonServer
    {
        private readonly Dictionary<string, string> _secrets = new Dictionary<string, string>();
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly List<string> _clientRequests = new List<string>();
        private readonly List<(Guid SubjectId, string Route, string Json)> _users = new List<(Guid, string, string)>();

        public IdentityServerStandIn(string apiKey) : base("IdentityServer")
        {
            ApiKey = apiKey;
        }

        /// <summary>The key a client registration must bring.</summary>
        public string ApiKey { get; }

        /// <summary>The bodies of the client registrations made.</summary>
        public IList<string> ClientRequests { get { lock (_secrets) return _clientRequests.ToList(); } }

        /// <summary>The users registered: subject id, route (api/users...) and the JSON sent.</summary>
        public IList<(Guid SubjectId, string Route, string Json)> Users { get { lock (_secrets) return _users.ToList(); } }

        public bool IsValidToken(string token)
        {
            lock (_secrets) return token != null && _tokens.Contains(token);
        }

        protected override void Answer(HttpListenerContext context, string path, byte[] body)
        {
            var request = context.Request;
            if (request.HttpMethod != "POST")
            {
                Reply(context, 404, "{\"message\":\"Not found\"}");
                return;
            }
            lock (_secrets)
            {
                if (path == "api/clients")
                {
                    if (request.Headers["Authorization"] != "dralerex-salesforce-auth " + ApiKey)
                    {
                        Reply(context, 401, "{\"message\":\"Invalid API key\"}");
                        return;
                    }
                    var clientId = Guid.NewGuid().ToString("N");
                    var secret = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                    _secrets[clientId] = secret;
                    _clientRequests.Add(Encoding.UTF8.GetString(body));
                    Reply(context, 200, "{\"ClientID\":" + Quote(clientId) + ",\"ClientSecret\":" + Quote(secret) + "}");
                    return;
                }
                if (path == "connect/token")
                {
                    var form = Form(body);
                    form.TryGetValue("client_id", out var id);
                    form.TryGetValue("client_secret", out var secret);
                    if (!form.TryGetValue("grant_type", out var grant) || grant != "client_credentials")
                    {
                        Reply(context, 400, "{\"error\":\"unsupported_grant_type\"}");
                        return;
                    }
                    if (id == null || !_secrets.TryGetValue(id, out var known) || known != secret)
                    {
                        Reply(context, 401, "{\"error\":\"invalid_client\"}");
                        return;
                    }
                    var token = Guid.NewGuid().ToString("N");
                    _tokens.Add(token);
                    Reply(context, 200, "{\"access_token\":" + Quote(token) + ",\"token_type\":\"Bearer\",\"expires_in\":3600}");
                    return;
                }
                if (path == "api/users" || path.StartsWith("api/users/"))
                {
                    if (!_tokens.Contains(Bearer(request) ?? string.Empty))
                    {
                        Reply(context, 401, "{\"message\":\"Unauthorized\"}");
                        return;
                    }
                    var subjectId = Guid.NewGuid();
                    _users.Add((subjectId, path, Encoding.UTF8.GetString(body)));
                    Reply(context, 200, "{\"SubjectId\":" + Quote(subjectId.ToString()) + ",\"VerificationUrl\":" + Quote(BaseUrl + "verify/" + subjectId.ToString("N")) +
                        ",\"Message\":\"A verification link has been sent.\"}");
                    return;
                }
            }
            Reply(context, 404, "{\"message\":\"Not found\"}");
        }
    }
}
