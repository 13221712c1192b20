// Stand-in for Persivia CareTrak's launch server (an outside server): listens on 127.0.0.1. A POST to /auth with the
// Basic credentials of a client a test registered and a launch payload naming its customer and session ids opens a
// session and answers its token; GET /ui?token=... shows the session's patient and codes; anything else is refused.
// The product reaches it through the CareTrak integration partner's AdditionalOutboundXML (base URL, AuthEndPoint,
// iframeEndPoint).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Stubs.Persivia
{
    public sealed class CareTrakServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, string> _clients = new Dictionary<string, string>();
        private readonly Dictionary<string, XElement> _sessions = new Dictionary<string, XElement>();

        public CareTrakServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "CareTrakServer" }.Start();
        }

        public string BaseUrl { get; }

        public void RegisterClient(string userName, string password)
        {
            lock (_clients) _clients[userName] = password;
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
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var path = request.Url.AbsolutePath.Trim('/');

            if (path == "auth" && request.HttpMethod == "POST")
            {
                var authorization = request.Headers["Authorization"] ?? string.Empty;
                var pair = authorization.StartsWith("Basic ")
                    ? Encoding.ASCII.GetString(Convert.FromBase64String(authorization.Substring(6).Trim())).Split(new[] { ':' }, 2)
                    : new string[0];
                bool known;
                lock (_clients) known = pair.Length == 2 && _clients.TryGetValue(pair[0], out var password) && password == pair[1];
                if (!known)
                {
                    Reply(context, 401, "application/json", "{\"status\":401,\"error\":\"Unauthorized\",\"message\":\"Bad credentials\"}");
                    return;
                }
                var launch = Parse(body);
                if (string.IsNullOrEmpty((string)launch.Element("customer_uuId")) || string.IsNullOrEmpty((string)launch.Element("session_uuId")))
                {
                    Reply(context, 400, "application/json", "{\"status\":400,\"error\":\"Bad Request\",\"message\":\"customer_uuId and session_uuId are required\"}");
                    return;
                }
                var token = Guid.NewGuid().ToString("N");
                lock (_sessions) _sessions[token] = launch;
                Reply(context, 200, "application/json", "{\"token\":\"" + token + "\"}");
                return;
            }
            if (path == "ui" && request.HttpMethod == "GET")
            {
                XElement launch;
                lock (_sessions) _sessions.TryGetValue(request.QueryString["token"] ?? string.Empty, out launch);
                if (launch == null)
                {
                    Reply(context, 401, "text/html", "<html><body>Session expired</body></html>");
                    return;
                }
                var problems = new List<string>();
                foreach (var item in launch.Element("problems")?.Elements() ?? new XElement[0])
                    problems.Add((string)item.Element("Code"));
                Reply(context, 200, "text/html", "<html><body>CareTrak: " + (string)launch.Element("patient_firstname") + " " +
                    (string)launch.Element("patient_lastname") + " (" + (string)launch.Element("patient_dob") + "), CPT " +
                    (string)launch.Element("cpt") + ", ICD-10 " + (string)launch.Element("icd_10") + ", problems " +
                    string.Join(" ", problems) + "</body></html>");
                return;
            }
            Reply(context, 404, "application/json", "{\"status\":404,\"error\":\"Not Found\"}");
        }

        private static XElement Parse(string json)
        {
            using (var reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json), XmlDictionaryReaderQuotas.Max))
                return XElement.Load(reader);
        }

        private static void Reply(HttpListenerContext context, int status, string contentType, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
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
