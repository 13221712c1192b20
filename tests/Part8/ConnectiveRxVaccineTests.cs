using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using cyviRix.FrameworkBO.WebServices;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Part8
{
    /// <summary>
    /// Vaccine messages from the copay-offer partner: the patient's given vaccines (CVX codes, refused and deleted ones
    /// left out) and the patient's provider go to the partner through the integration hub, and its brief HTML comes back;
    /// a patient with neither visit nor provider is not sent.
    /// </summary>
    [Collection("Start")]
    public class ConnectiveRxVaccineTests
    {
        [Fact]
        public void ThePatientsVaccineHistoryGoesOutAndThePartnersMessageComesBack()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                hub.ConnectiveRxMessages["1467503292"] = "<p>Shingrix offer available</p>";
                var context = new ObjectContext();
                var partner = new ListIntegrationPartnerFactory(context).CreateObject();
                partner.TestMode = true;
                partner.AdditionalOutboundXML = $"<settings licenseKey=\"lk-1\" partnerId=\"p-9\" norsaviaTestBaseUrl=\"{hub.Url}\" testBaseUrl=\"https://ecare.test/\"/>";
                var doctor = new PersonFactory(context).CreateObject();
                doctor.FirstName = "Ada";
                doctor.LastName = "Reyes";
                var provider = new ProviderFactory(context).CreateObject();
                provider.PersonUid = doctor.PersonUid;
                provider.NPI = "1467503292";
                Patient patient = Patient(context, provider.ProviderUid);
                Patient alone = Patient(context, Guid.Empty);
                Given(context, patient, "141", false);
                Given(context, patient, "33", true);
                context.SaveChanges();

                string html = ConnectiveRxService.GetVaccineRecommendations(context, partner, null, patient).Result;
                string none = ConnectiveRxService.GetVaccineRecommendations(context, partner, null, alone).Result;

                Assert.Equal("<p>Shingrix offer available</p>", html);
                Assert.Equal("", none);
                var request = Assert.Single(hub.Requests);
                var eCare = XElement.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(request.Body)));
                Assert.Equal(new[] { "141" }, eCare.Element("immunizations").Elements().Select(i => (string)i.Attribute("value")));
                Assert.Equal("lk-1", eCare.Element("header").Element("licenseKey").Value);
                Assert.Equal("Reyes", eCare.Element("practitioner").Element("lastName").Value);
            }
        }

        static Patient Patient(ObjectContext context, Guid providerUid)
        {
            var person = new PersonFactory(context).CreateObject();
            person.Birthdate = new NeoDate(new DateTime(1958, 3, 14));
            var patient = new PatientFactory(context).CreateObject();
            patient.PersonUid = person.PersonUid;
            patient.ProviderUid = providerUid;
            return patient;
        }

        static void Given(ObjectContext context, Patient patient, string cvx, bool refused)
        {
            var code = new ListCVXCodeFactory(context).CreateObject();
            code.Name = cvx;
            var vaccine = new ListTypeofVaccineFactory(context).CreateObject();
            vaccine.CVXCode = code;
            var shot = new ImmunizationHistoryFactory(context).CreateObject();
            shot.PatientUid = patient.PersonUid;
            shot.TypeofVaccineUid = vaccine.TypeofVaccineUid;
            shot.AdministeredDateTime = new cyviRix.Framework.Types.PrmDateTime(DateTime.Today.AddYears(-1));
            shot.PatientRefused = refused;
        }
    }
}
