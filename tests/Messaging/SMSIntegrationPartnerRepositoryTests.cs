/*
 * Saves Twilio's partner row with site credentials as XML, then checks that the SMS partner
 * repository from an initialized scope returns each value.
 */
using System.IO;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.SMSMessaging.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Messaging
{
    /// <summary>The text-message site settings as a scope of the start's container reads them from Twilio's partner row.</summary>
    [Collection("Start")]
    public class SMSIntegrationPartnerRepositoryTests
    {
        [Fact]
        public void AccountIdAndPhoneNumberComeFromTheirOwnSiteSettings()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                var context = new ObjectContext();
                // Both values sit under Credentials/Site in the partner row's
                // AdditionalOutboundXML, with PhoneNumber before AccountID.
                context.CreateObject<ListIntegrationPartner>(SystemGuid.ListIntegrationPartnerTwilioUid).AdditionalOutboundXML =
                    "<Credentials><Site><PhoneNumber>+15550100</PhoneNumber><AccountID>AC-7</AccountID></Site></Credentials>";
                context.SaveChanges();
                // The scope is initialized only after the row is saved, so the repository it
                // builds can find the partner row.
                scope.Initialize(host.RuntimeContext.DBConnection);

                var repository = scope.GetService<ISMSIntegrationPartnerRepository>();

                // Each property reads its own element, whatever the order of the elements in the
                // XML.
                Assert.Equal("AC-7", repository.AccountID);
                Assert.Equal("+15550100", repository.PhoneNumber);
            }
        }
    }
}
