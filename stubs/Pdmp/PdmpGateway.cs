// Stand-in for the state prescription-monitoring (PDMP) gateway that the product's Appriss Health and Logicoy
// requests reach (an outside server): listens on 127.0.0.1 and answers a POSTed report request (JSON: base64Auth,
// testOrProd, patient, provider, location, states). The Basic login in the body must be one a test registered for a
// requested state, and testOrProd the gateway's mode; the report lists the dispensations a test stored for the
// patient (name and birth date) in the requested states, under a new report id. The product reaches it through the
// partner's credentials XML (its url) in ListIntegrationPartner.AdditionalOutboundXML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Stubs.PlatformServices;

namespace Stubs.Pdmp
{
    public sealed class PdmpGateway : LoopbackHttpServer
    {
        private readonly List<(string State, string UserName, string Password)> _logins = new List<(string, string, string)>();
        private readonly List<(string State, string FirstName, string LastName, string Birthdate, string Drug, string Filled)> _dispensations =
            new List<(string, string, string, string, string, string)>();

        public PdmpGateway(string mode = "PROD") : base("PdmpGateway")
        {
            Mode = mode;
        }

        /// <summary>"PROD" or "TEST": the environment this endpoint serves.</summary>
        public string Mode { get; }

        public void RegisterLogin(string state, string userName, string password)
        {
            lock (_logins) _logins.Add((state, userName, password));
        }

        /// <summary>Stores a dispensation reported by a state's pharmacies (birth date as yyyy-MM-dd).</summary>
        public void AddDispensation(string state, string firstName, string lastName, string birthdate, string drug, string filled)
        {
            lock (_dispensations) _dispensations.Add((state, firstName, lastName, birthdate, drug, filled));
        }

        /// <summary>Answers the report requests POSTed to {BaseUrl}pmp/report.</summary>
        protected override void Answer(HttpListenerContext context, string path, byte[] body)
        {
            if (context.Request.HttpMethod != "POST" || path != "pmp/report")
            {
                Reply(context, 404, "NO REQUEST", "text/plain");
                return;
            }
            XElement request;
            using (var reader = JsonReaderWriterFactory.CreateJsonReader(body, XmlDictionaryReaderQuotas.Max))
                request = XElement.Load(reader);
            if ((string)request.Element("testOrProd") != Mode)
            {
                Reply(context, 400, $"Environment {(string)request.Element("testOrProd")} is not supported at this endpoint", "text/plain");
                return;
            }
            var states = request.Element("states")?.Descendants("item").Select(s => (string)s).ToList() ?? new List<string>();
            var auth = (string)request.Element("base64Auth") ?? string.Empty;
            var pair = auth.StartsWith("Basic ") ? Encoding.ASCII.GetString(Convert.FromBase64String(auth.Substring(6))).Split(new[] { ':' }, 2) : new string[0];
            bool allowed;
            lock (_logins) allowed = states.Count > 0 && pair.Length == 2 &&
                states.All(s => _logins.Any(l => l.State == s && l.UserName == pair[0] && l.Password == pair[1]));
            if (!allowed)
            {
                Reply(context, 401, "The user credentials are invalid for the requested states", "text/plain");
                return;
            }

            var patient = request.Element("patient");
            string first = (string)patient?.Element("FirstName"), last = (string)patient?.Element("LastName"), birth = (string)patient?.Element("Birthdate");
            var rows = new StringBuilder();
            lock (_dispensations)
                foreach (var d in _dispensations.Where(d => states.Contains(d.State) && string.Equals(d.FirstName, first, StringComparison.OrdinalIgnoreCase) &&
                                                            string.Equals(d.LastName, last, StringComparison.OrdinalIgnoreCase) && d.Birthdate == birth))
                    rows.Append("<tr><td>" + SecurityElement.Escape(d.Filled) + "</td><td>" + SecurityElement.Escape(d.Drug) + "</td><td>" + d.State + "</td></tr>");
            var report = "<html><body><h1>" + SecurityElement.Escape(first + " " + last) + " " + birth + "</h1><table>" +
                (rows.Length > 0 ? rows.ToString() : "<tr><td>No dispensations found</td></tr>") + "</table></body></html>";
            Reply(context, 200, "{\"ReportID\":\"" + Guid.NewGuid().ToString("N") + "\",\"Body\":" + Quote(report) + "}");
        }
    }
}
