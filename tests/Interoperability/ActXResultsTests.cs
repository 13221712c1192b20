/*
 * Each test stores an HL7Partner row under SystemGuid.ActXPartner. The row's RestTabXML carries
 * the ActX client and partner ids and secrets, the hub address (NorsaviaURL) and the ActX base
 * URL. The tests add patients identified by ExternalID and call ActXService, then inspect the
 * requests the IntegrationHubStandIn recorded. The hub answers with results registered through
 * AddActXResult, keyed by external id and drug.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.FrameworkBO.WebServices;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using RestClients.ActX.JsonResponseObjects;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Interoperability
{
    /// <summary>
    /// ActX pharmacogenomic results: ActXService reads the ActX partner's REST settings and the patient, and
    /// ActXRepository posts the signed ActX call through the integration hub (stand-in) that the settings name.
    /// </summary>
    [Collection("Start")]
    public class ActXResultsTests
    {
        [Fact]
        public void AnEnrolledPatientsMedicationResultComesBackThroughTheHubAndAnUnknownPatientIsNotEnrolled()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var context = new ObjectContext();
                HL7Partner partner = new HL7PartnerFactory(context).CreateObject(SystemGuid.ActXPartner);
                // NorsaviaURL sends the calls to the local hub. The ActXURL host is never
                // contacted directly and only appears as the resource the hub is asked to call.
                partner.RestTabXML = "<Rest><ActXClientID>E-7</ActXClientID><ActXClientSecret>es</ActXClientSecret><ActXPartnerID>P-3</ActXPartnerID>"
                    + "<ActXPartnerSecret>ps</ActXPartnerSecret><NorsaviaURL>" + hub.Url + "</NorsaviaURL><ActXURL>https://actx.invalid</ActXURL></Rest>";
                Guid enrolled = AddPatient(context, "MRN-1");
                // No result is registered for "MRN-2", so this patient serves as the unknown case.
                Guid unknown = AddPatient(context, "MRN-2");
                context.SaveChanges();
                hub.AddActXResult("MRN-1", "clopidogrel", "High", "Poor CYP2C19 metabolizer: consider an alternative.");

                // The service is given the person uid that AddPatient returns. It must reach the
                // patient's ExternalID for the hub's "MRN-1" entry to match.
                ClinicalResults results = ActXService.GetMedicationAlert(new ObjectContext(), "clopidogrel", enrolled);

                ClinicalResultResource result = Assert.Single(results.results);
                Assert.Equal(200, result.return_code);
                Assert.Equal("High", result.seriousness);
                Assert.Equal("Poor CYP2C19 metabolizer: consider an alternative.", result.clinical_summary);
                // The enrolled patient is true because the hub holds a result for its external id,
                // and the unknown patient is false.
                Assert.True(ActXService.GetPatientStatus(new ObjectContext(), enrolled).Result);
                Assert.False(ActXService.GetPatientStatus(new ObjectContext(), unknown).Result);

                // The medication call was made first, so it is the first recorded request.
                HubRequest sent = hub.Requests.First();
                Assert.Equal("ActX", sent.Service);
                // The resource is ActXURL followed by the fixed medication-results path.
                Assert.Equal("https://actx.invalid/clinical-result-service/v1/resultservice/medicationresults", sent.Resource);
                // The entity header carries the ActXClientID value. The signature header is only
                // checked for being present.
                Assert.Equal("E-7", sent.Headers["ActX-Entity"]);
                Assert.False(string.IsNullOrEmpty(sent.Headers["ActX-Authorization"]));
            }
        }

        [Fact]
        public void TheSecretsThatSignTheCallAreNotSentInItsBody()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var context = new ObjectContext();
                HL7Partner partner = new HL7PartnerFactory(context).CreateObject(SystemGuid.ActXPartner);
                // The secrets are distinctive strings, so a plain substring search of the body
                // finds any leak.
                partner.RestTabXML = "<Rest><ActXClientID>E-7</ActXClientID><ActXClientSecret>entity-secret</ActXClientSecret><ActXPartnerID>P-3</ActXPartnerID>"
                    + "<ActXPartnerSecret>partner-secret</ActXPartnerSecret><NorsaviaURL>" + hub.Url + "</NorsaviaURL><ActXURL>https://actx.invalid</ActXURL></Rest>";
                Guid patient = AddPatient(context, "MRN-1");
                context.SaveChanges();

                ActXService.GetMedicationAlert(new ObjectContext(), "clopidogrel", patient);

                string body = hub.Requests.First().Body;
                Assert.DoesNotContain("entity-secret", body);
                Assert.DoesNotContain("partner-secret", body);
            }
        }

        /// <summary>
        /// Creates a Person and a Patient linked by PersonUid without saving, so the caller must
        /// save. It returns the person uid, not the patient uid.
        /// </summary>
        static Guid AddPatient(ObjectContext context, string externalId)
        {
            Person person = new PersonFactory(context).CreateObject();
            person.FirstName = "Ann";
            person.LastName = "Lee";
            person.Birthdate = new NeoDate(new DateTime(1980, 3, 2));
            Patient patient = new PatientFactory(context).CreateObject();
            patient.PersonUid = person.PersonUid;
            patient.ExternalID = externalId;
            return person.PersonUid;
        }
    }
}
