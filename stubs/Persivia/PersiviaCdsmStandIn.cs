// Stands in for Persivia's AUC clinical decision support (CDSM) server, whose base address the product parameters
// "Persivia AUC CDSM URL - Test"/"- Production" hold and whose user name and password the Persivia AUC CDSM integration
// partner keeps. This stand-in listens on 127.0.0.1: POST rest/auc with the expected Basic credentials keeps the
// ordering session (the JSON the product sent, by its session_uuId) and answers with a new token for the session's UI
// (ui/auc); wrong or missing credentials get 401; anything else is 404.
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
    /// <summary>An ordering session the server opened.</summary>
    public class PersiviaCdsmSession
    {
        public string Token { get; set; }
        public XElement Request { get; set; }
    }

    public class PersiviaCdsmStandIn : LoopbackHttpServer
    {
        private readonly object _lock = new object();
        private readonly string _credentials;

        /// <summary>The opened sessions, by session id.</summary>
        public Dictionary<string, PersiviaCdsmSession> Sessions { get; } = new Dictionary<string, PersiviaCdsmSession>();

        /// <summary>The server accepts calls with these credentials only.</summary>
        public PersiviaCdsmStandIn(string userName, string password) : base("PersiviaCdsmStandIn")
        {
            _credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes(userName + ":" + password));
        }

        protected override void Answer(HttpListenerContext context, string path, byte[] body)
        {
            if (context.Request.Headers["Authorization"] != "Basic " + _credentials)
            {
                Reply(context, 401, "{\"status\":401,\"message\":\"Unauthorized\"}");
                return;
            }
            if (context.Request.HttpMethod != "POST" || path != "rest/auc")
            {
                Reply(context, 404, "");
                return;
            }
            XElement request;
            try
            {
                using (var reader = JsonReaderWriterFactory.CreateJsonReader(body, XmlDictionaryReaderQuotas.Max))
                    request = XElement.Load(reader);
            }
            catch (XmlException ex)
            {
                Reply(context, 500, ex.Message);
                return;
            }
            var session = new PersiviaCdsmSession { Token = Guid.NewGuid().ToString("N"), Request = request };
            lock (_lock)
            {
                Sessions[(string)request.Element("session_uuId") ?? ""] = session;
            }
            Reply(context, 200, "{\"token\":\"" + session.Token + "\"}");
        }
    }
}
