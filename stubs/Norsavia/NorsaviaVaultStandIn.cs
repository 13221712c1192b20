// Stands in for the Norsavia message vault (DralanoVault), the clearinghouse's server that the product's transmitter
// (EDI837Xmitter.XmissionNorsavia) reaches through a transmission configuration's DralanoVaultSyncURL and
// DralanoVaultURL. It listens on 127.0.0.1 and keeps every message it is sent. A RegisterDataExchange message opens
// the mailbox it names (ClientName); any other message must name an open mailbox (X-Norsavia-Client) or is refused
// (401). A synchronous message is answered with a success status and the vault's request id; a queued one
// ("outbound") is accepted; "inbound" hands out, once, what a test queued for the mailbox.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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
                return "<response><status>success</status><RequestId>" + message.RequestId + "</RequestId><contents/></response>";
            }
        }
    }
}
