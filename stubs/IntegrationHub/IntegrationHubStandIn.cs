// Stands in for the integration hub (the Dralano vault sync URL) and, behind it, SendGrid's v3 API.
// The product posts one JSON RequestDto per call (Service, Method, Resource, Body, Headers, QueryParams)
// to the hub's base URL; the hub forwards it to the provider and hands back the provider's answer.
// This stand-in listens on 127.0.0.1, keeps every request it took, and answers SendGrid calls itself (one without an API
// key in its Bearer header is refused with 401, as SendGrid does; the tracked e-mail's key is the licence's):
// mail/send is kept as a sent message (202 Accepted, X-Message-Id); any other SendGrid call is 404. Mitochon's eligibility call (ehr/eligibility_dralano) answers the banner a test stored
// for the prescriber's NPI (MitochonBanners); its offer call (asynch_offer) the offer a test stored for the NPI
// (MitochonOffers) when the prescriber sends a state licence, else a status alone. ActX's medication results (service
// "ActX") are answered from the results a test stored for a patient (AddActXResult); a patient with none stored is
// unknown to ActX. The engine's certificate
// requests (service "Certificate", action CERT, from the Norsavia transmitter) get the certificate a test stored under
// the requested name (AddCertificate), with its password's hash; an unknown name fails. CommonWell calls (service
// "CommonWell": the REST endpoint, headers, query and body in the request's contents) must carry a bearer token signed
// RS256 by a certificate a test trusts (TrustCommonWellCertificate), else 401; a document search (GET
// /v2/DocumentReference?subject.id=) answers the documents a test stored for that subject (AddCommonWellDocument) as a
// bundle, and a GET of a document's location its content; patients, persons and their links are in
// IntegrationHubStandIn.CommonWell.cs. ConnectiveRx's vaccine messaging (service "ConnectiveRx", a
// Base64 eCareRequest) answers the message a test stored for the practitioner's NPI (ConnectiveRxMessages). Any other service is a message to the Norsavia vault
// (DralanoVault) from the product's transmitter (EDI837Xmitter.XmissionNorsavia): a RegisterDataExchange message opens
// the mailbox it names (ClientName); any other must come from an open mailbox (NorsaviaClientId), else 401; a request
// for the "inbound" resource hands out, once, what a test queued for the mailbox (QueueInbound) as a <messages>
// document; any other message is kept (VaultMessages) and answered with a success status and a request id. The partners
// that answer plain look-ups are in IntegrationHubStandIn.Partners.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Stubs.IntegrationHub
{
    /// <summary>One request as the hub took it.</summary>
    public class HubRequest
    {
        public string Service { get; set; }
        public string Method { get; set; }
        public string Resource { get; set; }
        public string Body { get; set; }
        public string NorsaviaId { get; set; }
        public string NorsaviaClientId { get; set; }
        public string Environment { get; set; }
        public bool Async { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        public int StatusCode { get; set; }
    }

    /// <summary>A message the provider accepted on mail/send.</summary>
    public class HubSentMessage
    {
        public string MessageId { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; }
        public string From { get; set; }
        public string Subject { get; set; }
    }

    /// <summary>A pharmacogenomic result ActX holds for one patient and medication.</summary>
    public class ActXResult
    {
        public string PatientId { get; set; }
        public string Medication { get; set; }
        public string Seriousness { get; set; }
        public string ClinicalSummary { get; set; }
    }

    /// <summary>An offer Mitochon holds for a prescriber: where samples are ordered and what is offered.</summary>
    public class MitochonAsyncOffer
    {
        public string OrdersUrl { get; set; }
        public string Details { get; set; }
    }

    public partial class IntegrationHubStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private Thread _thread;

        public List<HubRequest> Requests { get; } = new List<HubRequest>();
        public List<HubSentMessage> SentMessages { get; } = new List<HubSentMessage>();
        public List<ActXResult> ActXResults { get; } = new List<ActXResult>();
        private readonly Dictionary<string, string[]> _certificates = new Dictionary<string, string[]>();
        private readonly HashSet<string> _mailboxes = new HashSet<string>();
        private readonly Dictionary<string, List<string>> _inbound = new Dictionary<string, List<string>>();

        /// <summary>The messages the vault kept (neither registrations nor downloads).</summary>
        public List<HubRequest> VaultMessages { get; } = new List<HubRequest>();

        /// <summary>Queues a message (XML) for the mailbox's next inbound download.</summary>
        public void QueueInbound(string mailbox, string message)
        {
            lock (_lock)
            {
                if (!_inbound.ContainsKey(mailbox)) { _inbound[mailbox] = new List<string>(); }
                _inbound[mailbox].Add(message);
            }
        }

        /// <summary>Stores a certificate the engine hands out by name: its PKCS#12 file and the hash of its password.</summary>
        public void AddCertificate(string name, byte[] pkcs12, string passwordHash)
        {
            lock (_lock)
            {
                _certificates[name] = new[] { Convert.ToBase64String(pkcs12), passwordHash };
            }
        }

        private readonly List<X509Certificate2> _commonWellTrusted = new List<X509Certificate2>();
        private readonly List<string[]> _commonWellDocuments = new List<string[]>();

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

        /// <summary>ConnectiveRx's vaccine messages (HTML) by the practitioner's NPI.</summary>
        public Dictionary<string, string> ConnectiveRxMessages { get; } = new Dictionary<string, string>();

        /// <summary>Mitochon's sample offers to licensed prescribers by the prescriber's NPI.</summary>
        public Dictionary<string, MitochonAsyncOffer> MitochonOffers { get; } = new Dictionary<string, MitochonAsyncOffer>();

        /// <summary>Mitochon's eligibility banners by the prescriber's NPI.</summary>
        public Dictionary<string, string> MitochonBanners { get; } = new Dictionary<string, string>();

        /// <summary>Stores a result ActX holds; the patient is then enrolled with ActX.</summary>
        public void AddActXResult(string patientId, string medication, string seriousness, string clinicalSummary)
        {
            lock (_lock)
            {
                ActXResults.Add(new ActXResult { PatientId = patientId, Medication = medication, Seriousness = seriousness, ClinicalSummary = clinicalSummary });
            }
        }

        /// <summary>The base URL the product posts to (its DralanoVaultSyncUrl / TransmissionConfiguration.DralanoVaultURL).</summary>
        public string Url { get; private set; }

        public IntegrationHubStandIn(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
        }

        public IntegrationHubStandIn Start()
        {
            _listener.Start();
            _thread = new Thread(Loop) { IsBackground = true, Name = "IntegrationHubStandIn" };
            _thread.Start();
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
                catch (Exception ex) { Write(context.Response, 500, ex.Message, null); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string json;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) { json = reader.ReadToEnd(); }
            var dto = ParseJson(json);
            var request = new HubRequest
            {
                Service = Text(dto, "Service"),
                Method = (Text(dto, "Method") ?? "GET").ToUpperInvariant(),
                Resource = (Text(dto, "Resource") ?? string.Empty).Trim('/'),
                Body = Text(dto, "Body"),
                NorsaviaId = Text(dto, "NorsaviaId"),
                NorsaviaClientId = Text(dto, "NorsaviaClientId") ?? string.Empty,
                Environment = Text(dto, "Environment"),
                Async = Text(dto, "Async") == "true",
                Headers = (dto.Element("Headers")?.Elements() ?? Enumerable.Empty<XElement>())
                    .GroupBy(h => Text(h, "Key") ?? string.Empty).ToDictionary(g => g.Key, g => Text(g.Last(), "Value"))
            };
            string messageId = null;
            string answer = null;
            int status;
            lock (_lock)
            {
                if (string.Equals(request.Service, "SENDGRID", StringComparison.OrdinalIgnoreCase))
                    status = SendGrid(request, out answer, out messageId);
                else if (string.Equals(request.Service, "TWILIO", StringComparison.OrdinalIgnoreCase))
                    status = Twilio(request, out answer);
                else if (string.Equals(request.Service, "ActX", StringComparison.OrdinalIgnoreCase) && request.Resource.EndsWith("resultservice/medicationresults"))
                    status = ActXMedicationResults(request, out answer);
                else if (string.Equals(request.Service, "Mitochon", StringComparison.OrdinalIgnoreCase) && request.Resource == "ehr/eligibility_dralano")
                    status = MitochonEligibility(request, out answer);
                else if (string.Equals(request.Service, "Mitochon", StringComparison.OrdinalIgnoreCase) && request.Resource == "asynch_offer")
                    status = MitochonOffer(request, out answer);
                else if (string.Equals(request.Service, "Certificate", StringComparison.OrdinalIgnoreCase))
                    status = Certificate(request, out answer);
                else if (string.Equals(request.Service, "CommonWell", StringComparison.OrdinalIgnoreCase))
                    status = CommonWell(request, out answer);
                else if (string.Equals(request.Service, "ConnectiveRx", StringComparison.OrdinalIgnoreCase))
                    status = ConnectiveRxVaccineMessage(request, out answer);
                else if (!Partner(request, dto, out answer, out status))
                    status = Vault(request, out answer);
                request.StatusCode = status;
                Requests.Add(request);
            }
            Write(context.Response, status, answer, messageId);
        }

        private int SendGrid(HubRequest request, out string answer, out string messageId)
        {
            answer = null;
            messageId = null;
            string authorization;
            request.Headers.TryGetValue("Authorization", out authorization);
            if (string.IsNullOrWhiteSpace((authorization ?? string.Empty).Replace("Bearer", string.Empty)))
            {
                answer = "{\"errors\":[{\"field\":null,\"message\":\"authorization required\"}]}";
                return 401;
            }
            if (request.Resource == "mail/send" && request.Method == "POST")
            {
                var mail = ParseJson(request.Body);
                messageId = Guid.NewGuid().ToString("N");
                SentMessages.Add(new HubSentMessage
                {
                    MessageId = messageId,
                    Body = request.Body,
                    From = Text(mail.Element("from"), "email"),
                    Subject = Text(mail, "subject"),
                    To = (mail.Element("personalizations")?.Elements() ?? Enumerable.Empty<XElement>())
                        .SelectMany(p => p.Element("to")?.Elements() ?? Enumerable.Empty<XElement>())
                        .Select(t => Text(t, "email")).ToList()
                });
                return 202;
            }
            return 404;
        }

        /// <summary>One result per requested medication: the stored one (200), none stored (204), or 404 for every
        /// medication of a patient ActX doesn't know.</summary>
        private int ActXMedicationResults(HubRequest request, out string answer)
        {
            var body = ParseJson(request.Body);
            string patientId = Text(body.Element("patient"), "entity_patient_id");
            bool enrolled = ActXResults.Any(r => r.PatientId == patientId);
            var results = (body.Element("medications")?.Elements() ?? Enumerable.Empty<XElement>()).Select(m =>
            {
                string name = Text(m, "name") ?? string.Empty;
                var found = ActXResults.FirstOrDefault(r => r.PatientId == patientId && string.Equals(r.Medication, name, StringComparison.OrdinalIgnoreCase));
                if (!enrolled)
                    return "{\"return_code\":404,\"status\":\"Patient not found\"}";
                if (found == null)
                    return "{\"return_code\":204,\"status\":\"No result\",\"action_name\":" + Quote(name) + "}";
                return "{\"return_code\":200,\"status\":\"OK\",\"action_name\":" + Quote(found.Medication) + ",\"seriousness\":" + Quote(found.Seriousness ?? "")
                    + ",\"clinical_summary\":" + Quote(found.ClinicalSummary ?? "") + "}";
            });
            answer = "{\"uid\":\"" + Guid.NewGuid() + "\",\"entity_patient_id\":" + Quote(patientId ?? "") + ",\"audience\":\"physician\",\"results\":[" + string.Join(",", results) + "]}";
            return 200;
        }

        /// <summary>The banner Mitochon holds for the request's prescriber (K16), Base64 as Mitochon sends markup; none, an empty array.</summary>
        private int MitochonEligibility(HubRequest request, out string answer)
        {
            string npi = Text(ParseJson(request.Body).Element("provider_input"), "K16") ?? string.Empty;
            string banner;
            answer = MitochonBanners.TryGetValue(npi, out banner)
                ? "{\"array\":[{\"location_tag\":\"mitochon_banner\",\"markup\":" + Quote(Convert.ToBase64String(Encoding.UTF8.GetBytes(banner))) + "}]}"
                : "{\"array\":[]}";
            return 200;
        }

        /// <summary>The offer Mitochon holds for the request's prescriber (K16) and one of the state licences it sends
        /// (K25); else its status alone.</summary>
        private int MitochonOffer(HubRequest request, out string answer)
        {
            var input = ParseJson(request.Body).Element("provider_input");
            MitochonAsyncOffer offer;
            bool licensed = (input?.Element("K25")?.Elements() ?? Enumerable.Empty<XElement>()).Any(l => !string.IsNullOrEmpty(Text(l, "StateLicenseNumber")));
            answer = MitochonOffers.TryGetValue(Text(input, "K16") ?? string.Empty, out offer) && licensed
                ? "{\"Status\":\"Offer\",\"OrdersUrl\":" + Quote(offer.OrdersUrl) + ",\"Details\":" + Quote(offer.Details) + "}"
                : "{\"Status\":" + Quote(licensed ? "NoOffer" : "NotLicensed") + "}";
            return 200;
        }

        /// <summary>ConnectiveRx's answer to a Base64 eCareRequest: the message a test stored for the practitioner's NPI
        /// as BRIEF_HTML; none, a status alone.</summary>
        private int ConnectiveRxVaccineMessage(HubRequest request, out string answer)
        {
            var eCare = XDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(request.Body ?? string.Empty))).Root;
            string html;
            var response = new XElement("response", new XElement("status", new XAttribute("code", "0")));
            if (ConnectiveRxMessages.TryGetValue((string)eCare.Element("practitioner")?.Element("npi") ?? string.Empty, out html))
                response.Add(new XElement("message", new XElement("BRIEF_HTML", new XCData(html))));
            answer = response.ToString(SaveOptions.DisableFormatting);
            return 200;
        }

        /// <summary>The certificate stored under the request's name, as components "certificate" and "hash"; else status fail.</summary>
        private int Certificate(HubRequest request, out string answer)
        {
            var body = XDocument.Parse(request.Body ?? "<request/>").Root;
            string[] stored;
            if ((string)body.Element("action") != "CERT" || !_certificates.TryGetValue((string)body.Element("contents") ?? string.Empty, out stored))
            {
                answer = new XElement("response", new XElement("status", "fail")).ToString();
                return 200;
            }
            answer = new XElement("response", new XElement("status", "success"), new XElement("RequestId", (string)body.Element("RequestId")),
                new XElement("component", new XElement("key", "certificate"), new XElement("value", stored[0])),
                new XElement("component", new XElement("key", "hash"), new XElement("value", stored[1]))).ToString();
            return 200;
        }

        /// <summary>A message to the vault: registration, inbound download or a message it keeps.</summary>
        private int Vault(HubRequest request, out string answer)
        {
            XElement message = (request.Body ?? string.Empty).TrimStart().StartsWith("<") ? XElement.Parse(request.Body) : null;
            if (message?.Name.LocalName == "RegisterDataExchange")
            {
                _mailboxes.Add((string)message.Element("ClientName"));
                answer = "<response><status>success</status></response>";
                return 200;
            }
            if (!_mailboxes.Contains(request.NorsaviaClientId))
            {
                answer = "<response><status>error</status><message>Unknown mailbox</message></response>";
                return 401;
            }
            if (request.Resource == "inbound")
            {
                List<string> waiting;
                _inbound.TryGetValue(request.NorsaviaClientId, out waiting);
                _inbound.Remove(request.NorsaviaClientId);
                answer = new XElement("messages", (waiting ?? new List<string>()).Select(m => new XElement("message", XElement.Parse(m)))).ToString();
                return 200;
            }
            VaultMessages.Add(request);
            answer = "<response><status>success</status><RequestId>" + Guid.NewGuid().ToString("N") + "</RequestId><contents/></response>";
            return 200;
        }

        /// <summary>The relay's answer (always 200): CommonWell's HTTP status and its body (Base64) as the response's status and contents.</summary>
        private int CommonWell(HubRequest request, out string answer)
        {
            var contents = XDocument.Parse(request.Body ?? "<request/>").Root.Element("contents") ?? new XElement("contents");
            Func<string, string, string> pair = (element, key) => contents.Elements(element).Where(e => (string)e.Element("key") == key).Select(e => (string)e.Element("value")).FirstOrDefault();
            string endpoint = (string)contents.Element("endpoint") ?? string.Empty;
            int status = 404;
            byte[] body = Encoding.UTF8.GetBytes("{\"message\":\"Not found\"}");
            if (!TrustedToken(pair("header", "Authorization")))
            {
                status = 401;
                body = Encoding.UTF8.GetBytes("{\"message\":\"Invalid token\"}");
            }
            else if (CommonWellRecord(contents, endpoint, ref status, ref body))
            {
                // a patient, person or link record (IntegrationHubStandIn.CommonWell.cs)
            }
            else if (endpoint == "/v2/DocumentReference")
            {
                string subject = pair("queryString", "subject.id");
                var entries = _commonWellDocuments.Where(d => d[1] == subject).Select(d =>
                    "{\"id\":" + Quote(d[0]) + ",\"content\":{\"resourceType\":\"DocumentReference\",\"status\":\"current\",\"subject\":{\"reference\":" + Quote(d[1])
                    + "},\"description\":" + Quote(d[2]) + ",\"mimeType\":" + Quote(d[3]) + ",\"location\":" + Quote("/v2/Binary/" + d[0]) + "}}");
                body = Encoding.UTF8.GetBytes("{\"resourceType\":\"Bundle\",\"entry\":[" + string.Join(",", entries) + "]}");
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
            answer = new XElement("response", new XElement("status", status), new XElement("contents", Convert.ToBase64String(body))).ToString();
            return 200;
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

        private static void Write(HttpListenerResponse response, int status, string body, string messageId)
        {
            response.StatusCode = status;
            if (messageId != null) { response.AddHeader("X-Message-Id", messageId); }
            var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
            if (bytes.Length > 0) { response.ContentType = "application/json"; }
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        /// <summary>JSON as the framework's JSON-to-XML mapping (objects: elements per member; arrays: item elements).</summary>
        private static XElement ParseJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) { return new XElement("root"); }
            using (var reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json), XmlDictionaryReaderQuotas.Max))
            {
                return XElement.Load(reader);
            }
        }

        private static string Text(XElement element, string name)
        {
            var child = element?.Element(name);
            return child == null || (string)child.Attribute("type") == "null" ? null : child.Value;
        }

        private static string Quote(string value)
        {
            var sb = new StringBuilder("\"");
            foreach (var c in value)
            {
                if (c == '"' || c == '\\') { sb.Append('\\').Append(c); }
                else if (c < ' ') { sb.Append("\\u").Append(((int)c).ToString("x4")); }
                else { sb.Append(c); }
            }
            return sb.Append('"').ToString();
        }
    }
}
