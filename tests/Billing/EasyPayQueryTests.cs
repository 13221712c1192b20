/*
 * Checks how a general-consent query request is turned into a filter when it runs through
 * CreditCardUtilities' ClientRequest method as a sync task. The test stores the EasyPay settings
 * first, then sends the serialized request, then reads the outcome from the CreditCardErrorLog row
 * saved for the call.
 */
using System.IO;
using System.Xml.Serialization;
using cyviRix.Framework.Context;
using cyviRix.Framework.Service;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.CreditCard;
using Neo.Core;
using Stubs.CardProcessor;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    [Collection("Start")]
    public class EasyPayQueryTests
    {
        // General consents are asked for by the account holder's name: a quote in the name stays inside the filter's
        // literal the processor is sent (the stand-in offers no general-consent query, so the call is read back from
        // the error log's arguments).
        [Fact]
        public void GeneralConsentQueryByHolderNameKeepsAQuoteInsideTheFilterLiteral()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var processor = new CardProcessorStandIn("ACCT-1", "TOKEN-1"))
            {
                // The sync task call below is handed PRMServerContext.Current, so this context
                // must be set before the call runs.
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                var context = new ObjectContext();
                // These three settings point the EasyPay calls at the local processor, using the
                // account code and token the processor was built with; SaveChanges makes them
                // visible to the server-side call.
                CardBackOfficeTests.Setting(context, "EasyPay AuthenticateApiCredentialsUri", processor.Url);
                CardBackOfficeTests.Setting(context, "EasyPay AuthenticateAccountCode", "ACCT-1");
                CardBackOfficeTests.Setting(context, "EasyPay AuthenticateToken", "TOKEN-1");
                context.SaveChanges();

                var request = new ClientRequestType { ActionName = "GetConsentGeneralQuery", InputArguments = new InputArgumentsType {
                    GetConsentGeneralQuery = new GetConsentGeneralQueryRequestType { AccountHolderLastName = "O'N", ConsentType = "ALL", DisplayCancelled = true, DisplayExpired = true } } };
                var writer = new StringWriter();
                // The request reaches ClientRequest as XML text, produced by XmlSerializer for
                // ClientRequestType.
                new XmlSerializer(typeof(ClientRequestType)).Serialize(writer, request);
                SyncTaskManagerClient.StartSyncTaskWithMethod<string>(PRMServerContext.Current, typeof(CreditCardUtilities), "ClientRequest", writer.ToString());
                CreditCardErrorLog row = new CreditCardErrorLogFactory(new ObjectContext()).FindFirst("ServiceMethodCall = {0}", "GetConsentGeneralQuery");

                Assert.Equal("ConsentGeneral_Query", row.LastServiceEndPointName);
                // The last name O'N appears as 'O''N%'. The apostrophe is doubled, so it stays
                // inside the quoted literal, and the trailing % makes the LIKE a prefix match.
                Assert.Equal("(A=-1)&&(D LIKE 'O''N%')&&(G=-1)", row.ModuleInArgs);
            }
        }
    }
}
