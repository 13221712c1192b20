// Stands in for the Norsavia message vault (DralanoVault), the clearinghouse's server that the product's transmitter
// (EDI837Xmitter.XmissionNorsavia) reaches through a transmission configuration's DralanoVaultSyncURL and
// DralanoVaultURL. It listens on 127.0.0.1 and keeps every message it is sent. A RegisterDataExchange message opens
// the mailbox it names (ClientName); any other message must name an open mailbox (X-Norsavia-Client) or is refused
// (401). A synchronous message is answered with a success status and the vault's request id; a queued one
// ("outbound") is accepted; "inbound" hands out, once, what a test queued for the mailbox.
// Behind the vault, the integration engine answers two kinds of synchronous request (a <request> with an <action>):
// CERT hands out the certificate a test stored under the requested name (AddCertificate) with its password's hash
// (an unknown name fails); COMMONWELL-<method>-<environment> relays the REST call in <contents> to CommonWell, which
// needs a bearer token signed RS256 by a certificate a test trusts (TrustCommonWellCertificate, else 401): a document
// search (GET /v2/DocumentReference?subject.id=) answers the documents a test stored for that subject
// (AddCommonWellDocument) as a bundle, a GET of a document's location its content; the relay answers CommonWell's
// status and its body (Base64).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Stubs.Norsavia
{
    /// <summary>One message as the vault took it.</summary>
    public class VaultMessage
    {
        public string Mailbox { get; set; }
        public string MessageType { get; set; }
        public string Connection { get; set; }
        /// <summary>"sync" or "outbound".</summary>
        public string Route { get; set; }
        public string Body { get; set; }
        public string RequestId { get; set; }
    }

    public class NorsaviaVaultStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly Dictionary<string, List<string>> _inbound = new Dictionary<string, List<string>>();

        public List<VaultMessage> Received { get; } = new List<VaultMessage>();
        public HashSet<string> Mailboxes { get; } = new HashSet<string>();

        /// <summary>The base URL; the product's DralanoVaultSyncURL is SyncUrl, its DralanoVaultURL is VaultUrl.</summary>
        public string Url { get; }
        public string SyncUrl => Url + "sync";
        public string VaultUrl => Url + "vault/";

        public NorsaviaVaultStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
        }

        public NorsaviaVaultStandIn Start()
        {
            _listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "NorsaviaVaultStandIn" }.Start();
            return this;
        }

        private readonly Dictionary<string, string[]> _certificates = new Dictionary<string, string[]>();
        private readonly List<X509Certificate2> _commonWellTrusted = new List<X509Certificate2>();
        private readonly List<string[]> _commonWellDocuments = new List<string[]>();

        /// <summary>Stores a certificate the engine hands out by name: its PKCS#12 file and the hash of its password.</summary>
        public void AddCertificate(string name, byte[] pkcs12, string passwordHash)
        {
            lock (_lock) { _certificates[name] = new[] { Convert.ToBase64String(pkcs12), passwordHash }; }
        }

        /// <summary>CommonWell accepts tokens signed with this certificate's key.</summary>
        public void TrustCommonWellCertificate(X509Certificate2 certificate)
        {
            lock (_lock) { _commonWellTrusted.Add(certificate); }
        }

        /// <summary>Stores a current document CommonWell holds for the subject ("urn:oid:org|id"); returns its location.</summary>
        public string AddCommonWellDocument(string subjectId, string description, string mimeType, byte[] content)
        {
            lock (_lock)
            {
                string id = Guid.NewGuid().ToString("N");
                _commonWellDocuments.Add(new[] { id, subjectId, description, mimeType, Convert.ToBase64String(content) });
                return "/v2/Binary/" + id;
            }
        }

        /// <summary>Queues a message for the mailbox's next inbound download.</summary>
        public void QueueInbound(string mailbox, string message)
        {
            lock (_lock)
            {
                if (!_inbound.ContainsKey(mailbox)) { _inbound[mailbox] = new List<string>(); }
                _inbound[mailbox].Add(message);
            }
        }

        public void Dispose()
        {
            try { _listener.Close(); } catch (ObjectDisposedException) { }
        }

        private void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                int status = 500;
                string answer;
                try { answer = Handle(context.Request, out status); }
                catch (Exception ex) { answer = ex.Message; }
                byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Handle(HttpListenerRequest request, out int status)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) { body = reader.ReadToEnd(); }
            string path = request.Url.AbsolutePath.Trim('/');
            string mailbox = request.Headers["X-Norsavia-Client"] ?? "";
            lock (_lock)
            {
                if (path == "sync" && body.Length > 0 && XDocument.Parse(body).Root.Name.LocalName == "RegisterDataExchange")
                {
                    Mailboxes.Add((string)XDocument.Parse(body).Root.Element("ClientName"));
                    status = 200;
                    return "<response><status>success</status></response>";
                }
                if (!Mailboxes.Contains(mailbox))
                {
                    status = 401;
                    return "<response><status>error</status><message>Unknown mailbox</message></response>";
                }
                if (path == "vault/inbound")
                {
                    List<string> waiting;
                    _inbound.TryGetValue(mailbox, out waiting);
                    _inbound.Remove(mailbox);
                    status = 200;
                    return new XElement("messages", (waiting ?? new List<string>()).Select(m => new XElement("message", XElement.Parse(m)))).ToString();
                }
                if (path != "sync" && path != "vault/outbound")
                {
                    status = 404;
                    return null;
                }
                var message = new VaultMessage
                {
                    Mailbox = mailbox,
                    MessageType = request.Headers["X-Norsavia-Type"],
                    Connection = request.Headers["X-Norsavia-Connection"],
                    Route = path == "sync" ? "sync" : "outbound",
                    Body = body,
                    RequestId = Guid.NewGuid().ToString("N")
                };
                Received.Add(message);
                status = 200;
                XElement engineRequest = path == "sync" && body.StartsWith("<request") ? XDocument.Parse(body).Root : null;
                string action = (string)engineRequest?.Element("action") ?? "";
                if (action == "CERT")
                    return Certificate(engineRequest);
                if (action.StartsWith("COMMONWELL-"))
                    return CommonWell(engineRequest.Element("contents") ?? new XElement("contents"));
                return "<response><status>success</status><RequestId>" + message.RequestId + "</RequestId><contents/></response>";
            }
        }

        /// <summary>The certificate stored under the request's name, as components "certificate" and "hash"; else status fail.</summary>
        private string Certificate(XElement request)
        {
            string[] stored;
            if (!_certificates.TryGetValue((string)request.Element("contents") ?? string.Empty, out stored))
                return new XElement("response", new XElement("status", "fail")).ToString();
            return new XElement("response", new XElement("status", "success"), new XElement("RequestId", (string)request.Element("RequestId")),
                new XElement("component", new XElement("key", "certificate"), new XElement("value", stored[0])),
                new XElement("component", new XElement("key", "hash"), new XElement("value", stored[1]))).ToString();
        }

        /// <summary>CommonWell's HTTP status and its body (Base64) as the response's status and contents.</summary>
        private string CommonWell(XElement contents)
        {
            Func<string, string, string> pair = (element, key) => contents.Elements(element).Where(e => (string)e.Element("key") == key).Select(e => (string)e.Element("value")).FirstOrDefault();
            string endpoint = (string)contents.Element("endpoint") ?? string.Empty;
            int status = 404;
            string json = "{\"message\":\"Not found\"}";
            byte[] body = null;
            if (!TrustedToken(pair("header", "Authorization")))
            {
                status = 401;
                json = "{\"message\":\"Invalid token\"}";
            }
            else if (endpoint == "/v2/DocumentReference")
            {
                string subject = pair("queryString", "subject.id");
                var entries = _commonWellDocuments.Where(d => d[1] == subject).Select(d => new XElement("item", new XAttribute("type", "object"),
                    new XElement("id", d[0]),
                    new XElement("content", new XAttribute("type", "object"), new XElement("resourceType", "DocumentReference"), new XElement("status", "current"),
                        new XElement("subject", new XAttribute("type", "object"), new XElement("reference", d[1])),
                        new XElement("description", d[2]), new XElement("mimeType", d[3]), new XElement("location", "/v2/Binary/" + d[0]))));
                json = Json(new XElement("root", new XAttribute("type", "object"), new XElement("resourceType", "Bundle"), new XElement("entry", new XAttribute("type", "array"), entries)));
                status = 200;
            }
            else
            {
                var document = _commonWellDocuments.FirstOrDefault(d => endpoint == "/v2/Binary/" + d[0]);
                if (document != null)
                {
                    body = Convert.FromBase64String(document[4]);
                    status = 200;
                }
            }
            return new XElement("response", new XElement("status", status), new XElement("contents", Convert.ToBase64String(body ?? Encoding.UTF8.GetBytes(json)))).ToString();
        }

        /// <summary>JSON from the framework's JSON-as-XML form.</summary>
        private static string Json(XElement root)
        {
            var stream = new MemoryStream();
            using (var writer = System.Runtime.Serialization.Json.JsonReaderWriterFactory.CreateJsonWriter(stream, Encoding.UTF8, false))
            {
                root.WriteTo(writer);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        /// <summary>A "Bearer" JWT signed RS256 with the key of a trusted certificate.</summary>
        private bool TrustedToken(string authorization)
        {
            string[] parts = (authorization ?? string.Empty).StartsWith("Bearer ") ? authorization.Substring(7).Split('.') : new string[0];
            if (parts.Length != 3)
                return false;
            byte[] signed = Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]);
            string signature = parts[2].Replace('-', '+').Replace('_', '/');
            signature = signature.PadRight(signature.Length + (4 - signature.Length % 4) % 4, '=');
            return _commonWellTrusted.Any(c => ((RSA)c.PublicKey.Key).VerifyData(signed, Convert.FromBase64String(signature), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }
    }
}
