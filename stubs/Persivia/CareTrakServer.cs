// Stand-in for Persivia CareTrak's launch server (an outside server): listens on 127.0.0.1. A POST to /auth with the
// Basic credentials of a client a test registered and a launch payload naming its customer and session ids opens a
// session and answers its token; GET /ui?token=... shows the session's patient and codes; anything else is refused.
// The product reaches it through the CareTrak integration partner's AdditionalOutboundXML (base URL, AuthEndPoint,
// iframeEndPoint).
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Stubs.PlatformServices;

namespace Stubs.Persivia
{
    /// <summary>
    /// Registered clients and open sessions sit in two dictionaries, each locked on its own,
    /// because the listener thread answers requests while a test may still be registering. A
    /// session is the launch JSON as the JSON reader turns it into XML, so /ui reads its fields as
    /// child elements. A token stays valid until the server is disposed.
    /// </summary>
    public sealed class CareTrakServer : LoopbackHttpServer
    {
        private readonly Dictionary<string, string> _clients = new Dictionary<string, string>();
        private readonly Dictionary<string, XElement> _sessions = new Dictionary<string, XElement>();

        public CareTrakServer() : base("CareTrakServer")
        {
        }

        public void RegisterClient(string userName, string password)
        {
            lock (_clients) _clients[userName] = password;
        }

        protected override void Answer(HttpListenerContext context, string path, byte[] body)
        {
            var request = context.Request;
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
                    Reply(context, 401, "{\"status\":401,\"error\":\"Unauthorized\",\"message\":\"Bad credentials\"}");
                    return;
                }
                XElement launch;
                using (var reader = JsonReaderWriterFactory.CreateJsonReader(body, XmlDictionaryReaderQuotas.Max))
                    launch = XElement.Load(reader);
                if (string.IsNullOrEmpty((string)launch.Element("customer_uuId")) || string.IsNullOrEmpty((string)launch.Element("session_uuId")))
                {
                    Reply(context, 400, "{\"status\":400,\"error\":\"Bad Request\",\"message\":\"customer_uuId and session_uuId are required\"}");
                    return;
                }
                var token = Guid.NewGuid().ToString("N");
                lock (_sessions) _sessions[token] = launch;
                Reply(context, 200, "{\"token\":\"" + token + "\"}");
                return;
            }
            if (path == "ui" && request.HttpMethod == "GET")
            {
                XElement launch;
                lock (_sessions) _sessions.TryGetValue(request.QueryString["token"] ?? string.Empty, out launch);
                if (launch == null)
                {
                    Reply(context, 401, "<html><body>Session expired</body></html>", "text/html");
                    return;
                }
                var problems = new List<string>();
                foreach (var item in launch.Element("problems")?.Elements() ?? new XElement[0])
                    problems.Add((string)item.Element("Code"));
                Reply(context, 200, "<html><body>CareTrak: " + (string)launch.Element("patient_firstname") + " " +
                    (string)launch.Element("patient_lastname") + " (" + (string)launch.Element("patient_dob") + "), CPT " +
                    (string)launch.Element("cpt") + ", ICD-10 " + (string)launch.Element("icd_10") + ", problems " +
                    string.Join(" ", problems) + "</body></html>", "text/html");
                return;
            }
            Reply(context, 404, "{\"status\":404,\"error\":\"Not Found\"}");
        }
    }
}
