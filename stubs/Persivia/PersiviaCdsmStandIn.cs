// Stands in for Persivia's AUC clinical decision support (CDSM) server, whose base address the product parameters
// "Persivia AUC CDSM URL - Test"/"- Production" hold and whose user name and password the Persivia AUC CDSM integration
// partner keeps. This stand-in listens on 127.0.0.1: POST rest/auc with the expected Basic credentials keeps the
// ordering session (the JSON the product sent, by its session_uuId) and answers with a new token for the session's UI
// (ui/auc); wrong or missing credentials get 401; anything else is 404.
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
    /// <summary>An ordering session the server opened.</summary>
    public class PersiviaCdsmSession
    {
        public string Token { get; set; }
        public XElement Request { get; set; }
    }

    public class PersiviaCdsmStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly string _credentials;

        /// <summary>The opened sessions, by session id.</summary>
        public Dictionary<string, PersiviaCdsmSession> Sessions { get; } = new Dictionary<string, PersiviaCdsmSession>();

        /// <summary>The server's base address, ending with "/".</summary>
        public string Url { get; }

        /// <summary>The server accepts calls with these credentials only.</summary>
        public PersiviaCdsmStandIn(string userName, string password)
        {
            _credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes(userName + ":" + password));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
        }

        public PersiviaCdsmStandIn Start()
        {
            _listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "PersiviaCdsmStandIn" }.Start();
            return this;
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
                try { Handle(context); }
                catch (Exception ex) { Write(context.Response, 500, ex.Message); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) { body = reader.ReadToEnd(); }
            if (context.Request.Headers["Authorization"] != "Basic " + _credentials)
            {
                Write(context.Response, 401, "{\"status\":401,\"message\":\"Unauthorized\"}");
                return;
            }
            if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath.Trim('/') != "rest/auc")
            {
                Write(context.Response, 404, "");
                return;
            }
            XElement request;
            using (var reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(body), XmlDictionaryReaderQuotas.Max))
            {
                request = XElement.Load(reader);
            }
            var session = new PersiviaCdsmSession { Token = Guid.NewGuid().ToString("N"), Request = request };
            lock (_lock)
            {
                Sessions[(string)request.Element("session_uuId") ?? ""] = session;
            }
            Write(context.Response, 200, "{\"token\":\"" + session.Token + "\"}");
        }

        private static void Write(HttpListenerResponse response, int status, string body)
        {
            response.StatusCode = status;
            response.ContentType = "application/json";
            var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
