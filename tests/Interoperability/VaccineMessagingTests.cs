using System;
using System.IO;
using System.Text;
using System.Xml.Linq;
using cyviRix.FrameworkBO.WebServices;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Interoperability
{
    /// <summary>
    /// ConnectiveRx's vaccine messaging: the visit's practitioner, the patient and his shots go as an eCareRequest through
    /// the integration hub (stand-in, the partner's norsaviaTestBaseUrl) and the message for that practitioner comes back.
    /// </summary>
    [Collection("Start")]
    public class VaccineMessagingRecommendationTests
    {
        [Fact]
        public void ThePractitionersVaccineMessageComesBackForThePatientAndHisShots()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var context = new ObjectContext();
                ListIntegrationPartner partner = new ListIntegrationPartnerFactory(context).CreateObject();
                partner.TestMode = true;
                partner.AdditionalOutboundXML = $"<options licenseKey=\"key-1\" partnerId=\"dralano\" norsaviaTestBaseUrl=\"{hub.Url}\" testBaseUrl=\"https://ecare.test/inform\"/>";
                Person doctor = new PersonFactory(context).CreateObject();
                doctor.FirstName = "Greg";
                doctor.LastName = "House";
                Provider provider = new ProviderFactory(context).CreateObject();
                provider.PersonUid = doctor.PersonUid;
                provider.NPI = "1234567893";
                Person person = new PersonFactory(context).CreateObject();
                person.Birthdate = new NeoDate(new DateTime(1950, 6, 1));
                Patient patient = new PatientFactory(context).CreateObject();
                patient.PersonUid = person.PersonUid;
                // Age is stored as a string beside the birthdate. The request carries this stored
                // value, 75.
                patient.Age = "75";
                Visit visit = new VisitFactory(context).CreateObject();
                visit.PatientUid = patient.PatientUid;
                visit.RenderingProviderUid = provider.ProviderUid;
                ListCVXCode cvx = new ListCVXCodeFactory(context).CreateObject();
                cvx.Name = "Influenza, high-dose";
                ListTypeofVaccine vaccine = new ListTypeofVaccineFactory(context).CreateObject();
                vaccine.CVXCode = cvx;
                ImmunizationHistory shot = new ImmunizationHistoryFactory(context).CreateObject();
                // The shot's PatientUid takes the person's id rather than the patient's. It is
                // marked neither refused nor deleted, and the request includes it.
                shot.PatientUid = patient.PersonUid;
                shot.TypeofVaccine = vaccine;
                shot.PatientRefused = false;
                shot.IsDelete = false;
                shot.AdministeredDateTime = new cyviRix.Framework.Types.PrmDateTime(new DateTime(2025, 10, 1));
                context.SaveChanges();
                hub.ConnectiveRxMessages["1234567893"] = "<div>Shingles vaccine due</div>";

                // Result blocks until the asynchronous call completes.
                string message = ConnectiveRxService.GetVaccineRecommendations(context, partner, visit, patient).Result;

                Assert.Equal("<div>Shingles vaccine due</div>", message);
                HubRequest sent = Assert.Single(hub.Requests);
                Assert.Equal("https://ecare.test/inform", sent.Resource);
                // The hub request body is base64 of the UTF-8 XML, decoded here before parsing.
                XElement request = XElement.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(sent.Body)));
                Assert.Equal("RECOMMENDATION_APPLICATION_ID", (string)request.Element("header").Element("applicationId"));
                Assert.Equal("75", (string)request.Element("patient").Element("age"));
                // The immunization's value is the CVX code's name, reached through the vaccine
                // type.
                Assert.Equal("Influenza, high-dose", (string)request.Element("immunizations").Element("immunization").Attribute("value"));
            }
        }
    }
}
