// The prescribing partners behind the integration hub (see IntegrationHubStandIn.cs for the hub itself).
// The clearinghouse's benefit checks (a hub request form whose action is the patient medication benefit check or the
// representative formulary request, from an open mailbox) answer a SCRIPT benefit response for the requested NDC
// (MedicationSIG_NDC of the request's options): the drug, the pricing and coverage a test stored for it per pharmacy
// (AddBenefit) and, as the representative formulary coverage, the first one's formulary status; an NDC with none stored
// is answered with the drug alone. Specialty enrollment (resource
// SPOmsg/api/v0/initiate-enrollment, an SPO initiation request) is acknowledged (status 010) when its pharmacy's NCPDP
// id is a specialty pharmacy a test enrolled (SpecialtyPharmacies), else answered with error 900. Chiron (service
// "Chiron", the telemedicine partner's REST call relayed as is) gives a bearer token for the client id and secret a
// test registered (ChironClients) and lists, to a caller with a token, the payments a test stored for an appointment
// identifier (AddChironPayment); anything else is 401 or 404.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Stubs.IntegrationHub
{
    /// <summary>What a payer covers of one drug at one pharmacy.</summary>
    public class HubBenefit
    {
        public string Ndc { get; set; }
        public string DrugDescription { get; set; }
        public string PharmacyNcpdpId { get; set; }
        public string PharmacyName { get; set; }
        public string PatientPayAmount { get; set; }
        public string FormularyStatus { get; set; }
        public bool PriorAuthRequired { get; set; }
    }

    public partial class IntegrationHubStandIn
    {
        private static readonly XNamespace PmbcTransport = "http://transport.services.pmbc.com";
        private static readonly XNamespace PmbcScript = "http://script.services.pmbc.com";
        private static readonly XNamespace PmbcStructures = "http://structures.services.pmbc.com";
        private static readonly XNamespace PmbcDatatypes = "http://datatypes.services.pmbc.com";
        private readonly List<string[]> _chironPayments = new List<string[]>();
        private readonly HashSet<string> _chironTokens = new HashSet<string>();

        public List<HubBenefit> Benefits { get; } = new List<HubBenefit>();

        /// <summary>NCPDP ids of the pharmacies enrolled for specialty onboarding.</summary>
        public HashSet<string> SpecialtyPharmacies { get; } = new HashSet<string>();

        /// <summary>Chiron's API clients: secret by client id.</summary>
        public Dictionary<string, string> ChironClients { get; } = new Dictionary<string, string>();

        /// <summary>Stores what the payer covers of the drug at the pharmacy.</summary>
        public void AddBenefit(HubBenefit benefit)
        {
            lock (_lock) { Benefits.Add(benefit); }
        }

        /// <summary>Stores a payment Chiron took for the appointment (amount in cents).</summary>
        public void AddChironPayment(string appointmentIdentifier, string amountInCents)
        {
            lock (_lock) { _chironPayments.Add(new[] { appointmentIdentifier, amountInCents, Guid.NewGuid().ToString() }); }
        }

        /// <summary>Answers a request for a partner this file serves; false for any other.</summary>
        private bool Prescribing(HubRequest request, out string answer, out int status)
        {
            answer = null;
            status = 200;
            if (string.Equals(request.Service, "Chiron", StringComparison.OrdinalIgnoreCase))
            {
                status = Chiron(request, out answer);
                return true;
            }
            if (request.Resource == "SPOmsg/api/v0/initiate-enrollment")
            {
                answer = SpecialtyEnrollment(XElement.Parse(request.Body));
                return true;
            }
            XElement form = (request.Body ?? string.Empty).TrimStart().StartsWith("<request") ? XElement.Parse(request.Body) : null;
            string action = (string)form?.Element("action");
            if (action != "ePatientMedicationBenefitCheckRequestV2.eRxService" && action != "eRepresentativeFormularyServiceRequest.eRxService")
                return false;
            if (!_mailboxes.Contains(request.NorsaviaClientId))
            {
                status = 401;
                answer = "<response><status>error</status><message>Unknown mailbox</message></response>";
                return true;
            }
            XElement options = form.Element("contents")?.Elements().FirstOrDefault();
            string ndc = (string)options?.Element("MedicationSIG_NDC") ?? string.Empty;
            answer = new XElement("response", new XElement("status", "success"), new XElement("RequestId", (string)form.Element("RequestId")),
                new XElement("contents", BenefitResponse(ndc, (string)options?.Element("MedicationSIG_Name")))).ToString();
            return true;
        }

        /// <summary>The SCRIPT message answering a benefit request for the NDC.</summary>
        private XElement BenefitResponse(string ndc, string requestedName)
        {
            var covered = Benefits.Where(b => b.Ndc == ndc).ToList();
            var requested = new XElement(PmbcScript + "MedicationRequested",
                new XElement(PmbcStructures + "DrugDescription", covered.Select(b => b.DrugDescription).FirstOrDefault() ?? requestedName),
                new XElement(PmbcStructures + "DrugCoded", new XElement(PmbcStructures + "ProductCode",
                    new XElement(PmbcDatatypes + "Code", ndc), new XElement(PmbcDatatypes + "Qualifier", "ND"))));
            var information = new XElement(PmbcScript + "MedicationRequestedInformation", requested,
                covered.Select(b => new XElement(PmbcScript + "PatientSpecificPricingCoverages",
                    new XElement(PmbcScript + "Pharmacy",
                        new XElement(PmbcStructures + "Identification", new XElement(PmbcDatatypes + "NCPDPID", b.PharmacyNcpdpId)),
                        new XElement(PmbcStructures + "BusinessName", b.PharmacyName)),
                    new XElement(PmbcScript + "PricingCoverage",
                        new XElement(PmbcStructures + "EstimatedPatientPayAmount", b.PatientPayAmount),
                        new XElement(PmbcStructures + "FormularyStatus", b.FormularyStatus),
                        new XElement(PmbcStructures + "PriorAuthRequired", b.PriorAuthRequired ? "Y" : "N")))),
                covered.Take(1).Select(b => new XElement(PmbcScript + "RepresentativeFormularyCoverage",
                    new XElement(PmbcScript + "FormularyAndCoverage", new XElement(PmbcStructures + "FormularyStatus", b.FormularyStatus)))));
            return new XElement(PmbcTransport + "Message",
                new XElement(PmbcTransport + "Header", new XElement(PmbcTransport + "MessageID", Guid.NewGuid().ToString("N"))),
                new XElement(PmbcTransport + "Body", new XElement("{http://transport.services.lorvebex.com}BenefitResponse", information)));
        }

        /// <summary>The SPO status (010, accepted) for an enrolled specialty pharmacy, else an SPO error (900).</summary>
        private string SpecialtyEnrollment(XElement message)
        {
            XNamespace spo = "http://www.surescripts.com/messaging";
            string ncpdpId = message.Descendants(spo + "Pharmacy").Descendants().Where(e => e.Name.LocalName == "NCPDPID").Select(e => e.Value).FirstOrDefault();
            string messageId = message.Descendants().Where(e => e.Name.LocalName == "MessageID").Select(e => e.Value).FirstOrDefault();
            XElement answer = ncpdpId != null && SpecialtyPharmacies.Contains(ncpdpId)
                ? new XElement(spo + "Status", new XElement(spo + "Code", "010"))
                : new XElement(spo + "Error", new XElement(spo + "Code", "900"), new XElement(spo + "Description", "Pharmacy is not enrolled"));
            return new XElement(spo + "SPOMessage", new XElement(spo + "Header", new XElement(spo + "RelatesToMessageID", messageId)),
                new XElement(spo + "Body", answer)).ToString();
        }

        /// <summary>Chiron's answer to the relayed call: its status, its JSON body.</summary>
        private int Chiron(HubRequest request, out string answer)
        {
            string authorization;
            request.Headers.TryGetValue("Authorization", out authorization);
            authorization = authorization ?? string.Empty;
            if (request.Resource == "v1/oauth2/token" && request.Method == "POST")
            {
                string[] client = authorization.StartsWith("Basic ")
                    ? Encoding.ASCII.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(new[] { ':' }, 2)
                    : new string[0];
                string secret;
                if (client.Length != 2 || !ChironClients.TryGetValue(client[0], out secret) || secret != client[1])
                {
                    answer = "{\"errors\":[{\"type\":\"authentication_error\",\"message\":\"Invalid client credentials\"}]}";
                    return 401;
                }
                string token = Guid.NewGuid().ToString("N");
                _chironTokens.Add(token);
                answer = "{\"access_token\":" + Quote(token) + ",\"token_type\":\"Bearer\",\"expires_in\":3600}";
                return 200;
            }
            if (!authorization.StartsWith("Bearer ") || !_chironTokens.Contains(authorization.Substring(7)))
            {
                answer = "{\"errors\":[{\"type\":\"authentication_error\",\"message\":\"Invalid access token\"}]}";
                return 401;
            }
            if (request.Resource.StartsWith("v1/payments?") && request.Method == "GET")
            {
                var query = request.Resource.Substring(request.Resource.IndexOf('?') + 1).Split('&').Select(p => p.Split(new[] { '=' }, 2))
                    .Where(p => p.Length == 2).GroupBy(p => p[0]).ToDictionary(g => g.Key, g => Uri.UnescapeDataString(g.Last()[1]));
                string appointment;
                query.TryGetValue("appointment_identifier", out appointment);
                var payments = _chironPayments.Where(p => appointment == null || p[0] == appointment).Select(p =>
                    "{\"uuid\":" + Quote(p[2]) + ",\"status\":\"succeeded\",\"service_fee_amount\":\"0\",\"amount\":" + Quote(p[1]) + "}");
                answer = "{\"payments\":[" + string.Join(",", payments) + "]}";
                return 200;
            }
            answer = "{\"errors\":[{\"type\":\"invalid_request_error\",\"message\":\"Not found\"}]}";
            return 404;
        }
    }
}
