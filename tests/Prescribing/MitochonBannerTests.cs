/*
 * Exercises the eligibility and offer calls that a prescribing service makes through an
 * integration hub started by each test. A helper adds a visit joining a patient and a prescriber
 * with a given NPI. The hub is primed with a banner or offer keyed by NPI, and the service, built
 * from the hub's URL and credentials, is called with objects re-read in fresh contexts. The tests
 * check the returned banner or offer and what went out: the service name, the Basic authorization
 * header and fields of the JSON body. They also check that a provider with no state licence gets
 * NotLicensed, and which age band the request DTO carries.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.WebServices;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>
    /// Mitochon's eligibility banner: the visit's prescriber and patient go out through the integration hub (stand-in)
    /// and the banner Mitochon holds for that prescriber comes back decoded; a prescriber with none gets no banner.
    /// Its provider offers: the prescriber's NPI and state licence go out the same way and the offer Mitochon holds for
    /// him comes back; a prescriber without a licence gets none.
    /// </summary>
    [Collection("Start")]
    public class MitochonBannerTests
    {
        [Fact]
        public void TheBannerForTheVisitsPrescriberComesBackDecoded()
        {
            // The server is started only for its data store; its handle is not used.
            using (ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var context = new ObjectContext();
                Guid withOffer = AddVisit(context, "1234567893");
                Guid withoutOffer = AddVisit(context, "1999999984");
                // Both visits are saved before the service is handed copies read through new
                // contexts, so it works from stored rows rather than the objects built here.
                context.SaveChanges();
                // Only the first NPI gets a banner; the second has no entry, and the test expects
                // an empty string for it, not null.
                hub.MitochonBanners["1234567893"] = "<div>Savings card available</div>";

                var service = new MitochonService(hub.Url, "ehr", "secret", "Test");
                string banner = service.CreateEligibilityRequest(new ObjectContext().GetObject<Visit>(withOffer)).Result;
                string none = service.CreateEligibilityRequest(new ObjectContext().GetObject<Visit>(withoutOffer)).Result;

                Assert.Equal("<div>Savings card available</div>", banner);
                Assert.Equal("", none);
                // The first recorded request is the call for the visit with a banner. Its header
                // is "Basic " plus Base64 of the user and password given to the service, joined by
                // a colon. Its body carries the prescriber's first name under "first".
                HubRequest sent = hub.Requests.First();
                Assert.Equal("Mitochon", sent.Service);
                Assert.Equal("Basic " + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("ehr:secret")), sent.Headers["Authorization"]);
                Assert.Contains("\"first\":\"Greg\"", sent.Body);
            }
        }

        [Fact]
        public void ALicensedPrescriberGetsHisOfferAndOneWithoutALicenceNone()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var context = new ObjectContext();
                Provider licensed = new ProviderFactory(context).CreateObject();
                licensed.PersonUid = new PersonFactory(context).CreateObject().PersonUid;
                licensed.NPI = "1234567893";
                ClaimFormatValue licence = new ClaimFormatValueFactory(context).CreateObject();
                // The licence is stored against the licensed provider's PersonUid under the
                // state-licence value type; the unlicensed provider gets no such row.
                licence.ProviderUid = licensed.PersonUid;
                licence.ClaimFormatValueTypeUid = SystemGuid.SurescriptsStateLicenseNumberClaimFormatValueTypeUid;
                licence.Value = "MD-5521";
                Provider unlicensed = new ProviderFactory(context).CreateObject();
                unlicensed.PersonUid = new PersonFactory(context).CreateObject().PersonUid;
                unlicensed.NPI = "1999999984";
                context.SaveChanges();
                // Offers are registered for both NPIs, so the second provider's NotLicensed result
                // comes from his missing licence, not from an empty hub.
                foreach (string npi in new[] { "1234567893", "1999999984" })
                    hub.MitochonOffers[npi] = new MitochonAsyncOffer { OrdersUrl = "https://samples.test/order/" + npi, Details = "Starter kit" };

                var service = new MitochonService(hub.Url, "ehr", "secret", "Test");
                var offer = service.CreateAsyncOfferRequest(new ObjectContext().GetObject<Provider>(licensed.ProviderUid));
                var none = service.CreateAsyncOfferRequest(new ObjectContext().GetObject<Provider>(unlicensed.ProviderUid));

                Assert.Equal(("Offer", "https://samples.test/order/1234567893", "Starter kit"), (offer.Status, offer.OrdersUrl, offer.Details));
                Assert.Equal("NotLicensed", none.Status);
                Assert.Null(none.OrdersUrl);
                // The licensed call ran first, so its request is at index 0, and its body carries
                // the licence value under StateLicenseNumber.
                Assert.Contains("\"StateLicenseNumber\":\"MD-5521\"", hub.Requests[0].Body);
            }
        }

        [Fact]
        public void APatientAgedOnABandsFirstYearGetsThatBand()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                Guid visitUid = AddVisit(context, "1234567893");
                context.SaveChanges();

                // No hub is started and the URL points at port 1 on loopback; this test only
                // builds the request DTO.
                var service = new MitochonService("http://127.0.0.1:1/", "ehr", "secret", "Test");
                Visit visit = new ObjectContext().GetObject<Visit>(visitUid);
                // Select is lazy: each age is written to the same person and the DTO read right
                // after, pair by pair, when ToArray runs below. Ages 4, 11, 16, 17, 21 and 31 give
                // bands 3, 4, 5, 5, 6 and 7, so 16 and 17 share band 5.
                var bands = new[] { 4, 11, 16, 17, 21, 31 }.Select(age => { visit.Patient.Person.AgeInYears = age; return service.CreateEligibilityRequestDTO(visit).K3; });

                Assert.Equal(new[] { 3, 4, 5, 5, 6, 7 }, bands.ToArray());
            }
        }

        /// <summary>
        /// Adds an unsaved patient, a prescriber with the given NPI and a visit rendered by that
        /// prescriber to the context, and returns the visit's uid; the caller saves.
        /// </summary>
        static Guid AddVisit(ObjectContext context, string npi)
        {
            Person patientPerson = new PersonFactory(context).CreateObject();
            patientPerson.FirstName = "Ann";
            patientPerson.LastName = "Lee";
            patientPerson.Birthdate = new NeoDate(new DateTime(1980, 3, 2));
            Patient patient = new PatientFactory(context).CreateObject();
            patient.PersonUid = patientPerson.PersonUid;
            Person doctor = new PersonFactory(context).CreateObject();
            doctor.FirstName = "Greg";
            doctor.LastName = "House";
            Provider provider = new ProviderFactory(context).CreateObject();
            provider.PersonUid = doctor.PersonUid;
            provider.NPI = npi;
            Visit visit = new VisitFactory(context).CreateObject();
            visit.PatientUid = patient.PatientUid;
            visit.RenderingProviderUid = provider.ProviderUid;
            return visit.VisitUid;
        }
    }
}
