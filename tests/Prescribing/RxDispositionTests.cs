using System;
using System.IO;
using AppService.Core.Models.RXDisposition;
using AppService.Core.Models.Surescripts;
using AppService.Core.Models.Surescripts.PMBC;
using cyviRix.FrameworkBO.WebServices;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Newtonsoft.Json.Linq;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>The prescription disposition the e-prescribing client reports to the copay-offer partner through the integration hub.</summary>
    [Collection("Start")]
    public class RxDispositionTests
    {
        [Fact]
        public void DispositionGoesThroughTheHubToTheTestEnvironmentAndAnUnansweredCallStaysPending()
        {
            using (ServerHost.Start(new StringWriter()))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var context = new ObjectContext();
                var partner = context.CreateObject<ListIntegrationPartner>(SystemGuid.ListIntegrationPartnerConnectiveRxRTPSUid);
                partner.IntegrationPartnerUid = SystemGuid.ListIntegrationPartnerConnectiveRxRTPSUid;
                partner.TestMode = true;
                partner.AdditionalOutboundXML = $"<settings norsaviaTestBaseUrl=\"{hub.Url}\" norsaviaProdBaseUrl=\"http://127.0.0.1:9/\" testBaseUrl=\"https://partner.test/\"/>";
                context.SaveChanges();

                RxDispositionResponseDto response = RxDispositionService.SendRxDisposition(partner, "tx-42", RxDispositionStatus.Complete).Result;

                var request = Assert.Single(hub.Requests);
                Assert.Equal("Rx Disposition", request.Service);
                var body = JObject.Parse(request.Body);
                // Complete goes out as the one-letter code C, and an unset prescribed NDC is sent
                // as an empty string rather than left out.
                Assert.Equal("C", (string)body["disposition"]);
                Assert.Equal("", (string)body["prescribedNDC"]);
                // The transaction id given to the call is carried in the header's relatesToTxId.
                Assert.Equal("tx-42", (string)body["header"]["relatesToTxId"]);
                // With no usable answer from the hub, the call does not fail: the response keeps
                // status code 500 and a Pending status.
                Assert.Equal(StatusEnum.Pending, response.Status);
                Assert.Equal("500", response.statusCode);
            }
        }

        // A copay-assistance lookup after a pricing answer for a patient on file without a gender: that one missing field
        // stops the lookup as an invalid request, and nothing goes to the hub.
        [Fact]
        public void CopayLookupForAPatientWithoutAGenderIsRefusedAndNotSent()
        {
            using (ServerHost.Start(new StringWriter()))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var context = new ObjectContext();
                var partner = context.CreateObject<ListIntegrationPartner>(SystemGuid.ListIntegrationPartnerConnectiveRxRTPSUid);
                partner.IntegrationPartnerUid = SystemGuid.ListIntegrationPartnerConnectiveRxRTPSUid;
                partner.TestMode = true;
                partner.AdditionalOutboundXML = $"<settings norsaviaTestBaseUrl=\"{hub.Url}\" testBaseUrl=\"https://partner.test/\"/>";
                // The person has a birthdate, a state and a zip but no gender, which makes gender
                // the only missing field.
                var person = new PersonFactory(context).CreateObject();
                person.Birthdate = new NeoDate(new DateTime(1980, 3, 2));
                person.Address1.State = "MA";
                person.Address1.Zip = "02139";
                new PatientFactory(context).CreateObject().PersonUid = person.PersonUid;
                context.SaveChanges();
                // The pricing answer's metric carries the person's Uid as the patient id, and that
                // is the patient the lookup checks.
                var pricing = new ResponseDto { Status = StatusEnum.RequestStatusOriginal, Metric = new MetricDto { PatientID = person.PersonUid.ToString() } };

                var response = new ConnectiveRxRTPSService(context, pricing, null, null).getConnectiveRxRTPSCopayReccomendations().Result;

                // The missing gender gives an InvalidSCR status, with the reason in the transmit
                // status's deny text.
                Assert.Equal(StatusEnum.InvalidSCR, response.Status);
                Assert.Equal("Patient Gender is not specified.", response.TransmitStatus.DenyStatus);
                // An empty request list shows the refusal happens before anything is sent to the
                // hub.
                Assert.Empty(hub.Requests);
            }
        }
    }
}
