// Stand-in for the Kno2 document exchange's web API (an outside server): listens on 127.0.0.1. A client a test
// registered (user name, password and app id) gets a bearer token from api/token (Basic authentication,
// client-credentials grant); every other call needs that token and the app id. api/messages lists the messages a
// test stored that are neither processed nor suspended (page size from the query), api/messages/{id}/process and
// api/messages/{id}/status/suspended mark a message, api/messages/{id}/attachments/{attachmentId} hands a stored
// attachment's bytes. The product reaches it through the Kno2 integration
// partner's credentials (BaseUrl in its AdditionalOutboundXML).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.Kno2
{
    public sealed class Kno2Exchange : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, (string Password, string AppId)> _clients = new Dictionary<string, (string, string)>();
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly List<(string Id, string Json)> _messages = new List<(string, string)>();
        private readonly Dictionary<string, string> _states = new Dictionary<string, string>();
        private readonly Dictionary<string, byte[]> _attachments = new Dictionary<string, byte[]>();

        public Kno2Exchange()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "Kno2Exchange" }.Start();
        }

        public string BaseUrl { get; }

        public void RegisterClient(string userName, string password, string appId)
        {
            lock (_clients) _clients[userName] = (password, appId);
        }

        /// <summary>Stores a received message: its id and the JSON object the API lists for it.</summary>
        public void AddMessage(string id, string json)
        {
            lock (_messages) _messages.Add((id, json));
        }

        /// <summary>Stores the content of a message's attachment (its id as the message's JSON lists it).</summary>
        public void AddAttachment(string messageId, string attachmentId, byte[] content)
        {
            lock (_messages) _attachments[messageId + "/" + attachmentId] = content;
        }

        /// <summary>"processed", "suspended", or null while the message is still waiting.</summary>
        public string StateOf(string id)
        {
            lock (_messages) return _states.TryGetValue(id, out var state) ? state : null;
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
            var request = context.Request;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                reader.ReadToEnd();
            var path = request.Url.AbsolutePath.Trim('/');
            var authorization = request.Headers["Authorization"] ?? string.Empty;
            var appId = request.Headers["AppId"];

            // The request body is read and ignored, so a token is issued without any grant_type,
            // which an OAuth 2.0 token endpoint requires in the form body.
            if (path == "api/token" && request.HttpMethod == "POST")
            {
                var pair = authorization.StartsWith("Basic ")
                    ? Encoding.ASCII.GetString(Convert.FromBase64String(authorization.Substring(6).Trim())).Split(new[] { ':' }, 2)
                    : new string[0];
                bool known;
                lock (_clients) known = pair.Length == 2 && _clients.TryGetValue(pair[0], out var client) && client.Password == pair[1] && client.AppId == appId;
                if (!known)
                {
                    Reply(context, 401, "{\"error\":\"invalid_client\"}");
                    return;
                }
                // Issued tokens stay valid until the exchange is disposed, although the reply
                // gives an expires_in of 3600 seconds as an OAuth server whose tokens lapse would.
                var token = Guid.NewGuid().ToString("N");
                lock (_tokens) _tokens.Add(token);
                Reply(context, 200, "{\"access_token\":\"" + token + "\",\"token_type\":\"bearer\",\"expires_in\":3600}");
                return;
            }

            bool authorized;
            lock (_tokens) authorized = authorization.StartsWith("Bearer ") && _tokens.Contains(authorization.Substring(7).Trim());
            lock (_clients) authorized = authorized && _clients.Values.Any(c => c.AppId == appId);
            if (!authorized)
            {
                Reply(context, 401, "{\"message\":\"Authorization has been denied for this request.\"}");
                return;
            }

            var parts = path.Split('/');
            if (path == "api/messages" && request.HttpMethod == "GET")
            {
                int.TryParse(request.QueryString["pageSize"], out var pageSize);
                lock (_messages)
                {
                    var waiting = _messages.Where(m => !_states.ContainsKey(m.Id)).ToList();
                    var page = waiting.Take(pageSize > 0 ? pageSize : 10).Select(m => m.Json);
                    Reply(context, 200, "{\"items\":[" + string.Join(",", page) + "],\"totalCount\":" + waiting.Count + "}");
                }
                return;
            }
            if (parts.Length == 5 && parts[0] == "api" && parts[1] == "messages" && parts[3] == "attachments" && request.HttpMethod == "GET")
            {
                byte[] content;
                lock (_messages) _attachments.TryGetValue(parts[2] + "/" + parts[4], out content);
                if (content == null)
                {
                    Reply(context, 404, "{\"message\":\"Not found\"}");
                    return;
                }
                context.Response.StatusCode = 200;
                context.Response.ContentType = "application/pdf";
                context.Response.ContentLength64 = content.Length;
                context.Response.OutputStream.Write(content, 0, content.Length);
                context.Response.OutputStream.Close();
                return;
            }
            if (parts.Length >= 4 && parts[0] == "api" && parts[1] == "messages" && request.HttpMethod == "PUT")
            {
                var state = parts.Length == 4 && parts[3] == "process" ? "processed"
                    : parts.Length == 5 && parts[3] == "status" ? parts[4] : null;
                lock (_messages)
                {
                    if (state == null || _messages.All(m => m.Id != parts[2]))
                    {
                        Reply(context, 404, "{\"message\":\"Not found\"}");
                        return;
                    }
                    _states[parts[2]] = state;
                }
                Reply(context, 200, "{}");
                return;
            }
            Reply(context, 404, "{\"message\":\"Not found\"}");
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
            _listener.Close();
        }
    }
}
