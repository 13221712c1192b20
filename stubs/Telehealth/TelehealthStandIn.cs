// Stands in for the telehealth service's web API (product parameter TelehealthServerUrl points the product at it), whose
// calls are posted to {url}/api/v1/{product}/{client id}/{controller}/{verb}. This stand-in listens on 127.0.0.1:
// Client/add registers the practice (its client DTO kept) and answers with a new API key as the body; every other call
// must carry that client's key in the ApiKey header, else 401. Encounter/add keeps the encounter (the JSON the product
// sent) under its EncounterReferenceId and answers with the encounter's room address; Encounter/{id}/encounter-canceled
// cancels a known encounter (404 for an unknown one). Anything else is 404.
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Stubs.PlatformServices;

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

    public class TelehealthStandIn : LoopbackHttpServer
    {
        private readonly object _lock = new object();

        /// <summary>The registered clients' API keys, by client id.</summary>
        public Dictionary<string, string> ApiKeys { get; } = new Dictionary<string, string>();

        /// <summary>The encounters, by the product's reference id (the appointment).</summary>
        public Dictionary<string, TelehealthEncounter> Encounters { get; } = new Dictionary<string, TelehealthEncounter>();

        public TelehealthStandIn() : base("TelehealthStandIn")
        {
        }

        protected override void Answer(HttpListenerContext context, string path, byte[] body)
        {
            try { Handle(context, path, Encoding.UTF8.GetString(body)); }
            catch (Exception ex) { Reply(context, 500, ex.Message, "text/plain"); }
        }

        private void Handle(HttpListenerContext context, string path, string body)
        {
            // api/v1/{product}/{client}/{controller}/{verb or id/action}
            string[] parts = path.Split('/');
            if (context.Request.HttpMethod != "POST" || parts.Length < 5 || parts[0] != "api" || parts[1] != "v1")
            {
                Reply(context, 404, "", "text/plain");
                return;
            }
            string client = parts[3], controller = parts[4].ToLowerInvariant();
            lock (_lock)
            {
                if (controller == "client" && parts.Length == 6 && parts[5] == "add")
                {
                    string key = Guid.NewGuid().ToString("N");
                    ApiKeys[client] = key;
                    Reply(context, 200, key, "text/plain");
                    return;
                }
                string expected;
                if (!ApiKeys.TryGetValue(client, out expected) || context.Request.Headers["ApiKey"] != expected)
                {
                    Reply(context, 401, "Unknown client or API key", "text/plain");
                    return;
                }
                if (controller == "encounter" && parts.Length == 6 && parts[5] == "add")
                {
                    XElement dto = Parse(body);
                    string id = dto.Element("EncounterReferenceId")?.Value ?? Guid.NewGuid().ToString();
                    Encounters[id] = new TelehealthEncounter { ClientId = client, Json = body, Body = dto };
                    Reply(context, 200, "{\"EncounterReferenceId\":\"" + id + "\",\"RoomUrl\":\"" + BaseUrl + "room/" + id + "\"}");
                    return;
                }
                TelehealthEncounter encounter;
                if (controller == "encounter" && parts.Length == 7 && parts[6] == "encounter-canceled" && Encounters.TryGetValue(parts[5], out encounter) && encounter.ClientId == client)
                {
                    encounter.Canceled = true;
                    Reply(context, 200, "", "text/plain");
                    return;
                }
            }
            Reply(context, 404, "", "text/plain");
        }

        private static XElement Parse(string json)
        {
            using (var reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json), XmlDictionaryReaderQuotas.Max))
            {
                return XElement.Load(reader);
            }
        }
    }
}
