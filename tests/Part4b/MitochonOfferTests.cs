using System.IO;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.WebServices;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Part4b
{
    /// <summary>
    /// Mitochon's provider offers: the prescriber's NPI and state licence go out through the integration hub (stand-in)
    /// and the offer Mitochon holds for him comes back; a prescriber without a licence gets none.
    /// </summary>
    [Collection("Start")]
    public class MitochonOfferTests
    {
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
                licence.ProviderUid = licensed.PersonUid;
                licence.ClaimFormatValueTypeUid = SystemGuid.SurescriptsStateLicenseNumberClaimFormatValueTypeUid;
                licence.Value = "MD-5521";
                Provider unlicensed = new ProviderFactory(context).CreateObject();
                unlicensed.PersonUid = new PersonFactory(context).CreateObject().PersonUid;
                unlicensed.NPI = "1999999984";
                context.SaveChanges();
                foreach (string npi in new[] { "1234567893", "1999999984" })
                    hub.MitochonOffers[npi] = new MitochonAsyncOffer { OrdersUrl = "https://samples.test/order/" + npi, Details = "Starter kit" };

                var service = new MitochonService(hub.Url, "ehr", "secret", "Test");
                var offer = service.CreateAsyncOfferRequest(new ObjectContext().GetObject<Provider>(licensed.ProviderUid));
                var none = service.CreateAsyncOfferRequest(new ObjectContext().GetObject<Provider>(unlicensed.ProviderUid));

                Assert.Equal(("Offer", "https://samples.test/order/1234567893", "Starter kit"), (offer.Status, offer.OrdersUrl, offer.Details));
                Assert.Equal("NotLicensed", none.Status);
                Assert.Null(none.OrdersUrl);
                Assert.Contains("\"StateLicenseNumber\":\"MD-5521\"", hub.Requests[0].Body);
            }
        }
    }
}
