// Stands in for the telehealth service's web API (product parameter TelehealthServerUrl points the product at it), whose
// calls are posted to {url}/api/v1/{product}/{client id}/{controller}/{verb}. This stand-in listens on 127.0.0.1:
// Client/add registers the practice (its client DTO kept) and answers with a new API key as the body; every other call
// must carry that client's key in the ApiKey header, else 401. Encounter/add keeps the encounter (the JSON the product
// sent) under its EncounterReferenceId and answers with the encounter's room address; Encounter/{id}/encounter-canceled
// cancels a known encounter (404 for an unknown one). Anything else is 404.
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

namespace Stubs.Telehealth
{
    /// <summary>An encounter the service holds.</summary>
    public class TelehealthEncounter
    {
        public string ClientId { get; set; }
        public string Json { get; set; }
        public XElement Body { get; set; }
        public bool Canceled { get; set; }
    }

    public class TelehealthStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly string _prefix;

        /// <summary>The registered clients' API keys, by client id.</summary>
        public Dictionary<string, string> ApiKeys { get; } = new Dictionary<string, string>();

        /// <summary>The encounters, by the product's reference id (the appointment).</summary>
        public Dictionary<string, TelehealthEncounter> Encounters { get; } = new Dictionary<string, TelehealthEncounter>();

        /// <summary>The service's base address (no trailing slash).</summary>
        public string Url { get; }

        public TelehealthStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _prefix = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(_prefix);
            Url = _prefix.TrimEnd('/');
        }

        public TelehealthStandIn Start()
        {
            _listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "TelehealthStandIn" }.Start();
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
            // api/v1/{product}/{client}/{controller}/{verb or id/action}
            string[] parts = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            if (context.Request.HttpMethod != "POST" || parts.Length < 5 || parts[0] != "api" || parts[1] != "v1")
            {
                Write(context.Response, 404, "");
                return;
            }
            string client = parts[3], controller = parts[4].ToLowerInvariant();
            lock (_lock)
            {
                if (controller == "client" && parts.Length == 6 && parts[5] == "add")
                {
                    string key = Guid.NewGuid().ToString("N");
                    ApiKeys[client] = key;
                    Write(context.Response, 200, key);
                    return;
                }
                string expected;
                if (!ApiKeys.TryGetValue(client, out expected) || context.Request.Headers["ApiKey"] != expected)
                {
                    Write(context.Response, 401, "Unknown client or API key");
                    return;
                }
                if (controller == "encounter" && parts.Length == 6 && parts[5] == "add")
                {
                    XElement dto = Parse(body);
                    string id = dto.Element("EncounterReferenceId")?.Value ?? Guid.NewGuid().ToString();
                    Encounters[id] = new TelehealthEncounter { ClientId = client, Json = body, Body = dto };
                    Write(context.Response, 200, "{\"EncounterReferenceId\":\"" + id + "\",\"RoomUrl\":\"" + _prefix + "room/" + id + "\"}");
                    return;
                }
                TelehealthEncounter encounter;
                if (controller == "encounter" && parts.Length == 7 && parts[6] == "encounter-canceled" && Encounters.TryGetValue(parts[5], out encounter) && encounter.ClientId == client)
                {
                    encounter.Canceled = true;
                    Write(context.Response, 200, "");
                    return;
                }
            }
            Write(context.Response, 404, "");
        }

        private static XElement Parse(string json)
        {
            using (var reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json), XmlDictionaryReaderQuotas.Max))
            {
                return XElement.Load(reader);
            }
        }

        private static void Write(HttpListenerResponse response, int status, string body)
        {
            response.StatusCode = status;
            var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
