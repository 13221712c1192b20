using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Types;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Messaging
{
    /// <summary>
    /// A text notification queued for Twilio (as the enqueuer queues it once its TEXTING licence check has passed), handed
    /// by the outbound dispatcher of a scope of the start's container to the Twilio sender: the message goes to the
    /// integration engine at the Twilio transmission's address, here the hub's stand-in, and Twilio's answer is written
    /// to the send history. Twilio's credentials are the TEXTING licence's key; with no licence Twilio refuses the send.
    /// </summary>
    [Collection("Start")]
    public class SmsNotificationSendTests
    {
        [Fact]
        public void QueuedTextGoesToTwilioThroughTheConfiguredHubAndItsAnswerIsWrittenToTheSendHistory()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var context = new ObjectContext();
                context.CreateObject<ListIntegrationPartner>(SystemGuid.ListIntegrationPartnerTwilioUid);
                var configuration = new TransmissionConfigurationFactory(context).CreateObject(SystemGuid.TransmissionConfigurationTwilioUid);
                configuration.TransmissionType = "NotificationSmsMessage";
                configuration.DralanoVaultSyncURL = hub.Url;
                configuration.NorsaviaClientID = "N-7";
                context.SaveChanges();
                scope.Initialize(host.RuntimeContext.DBConnection);
                var message = new OutboundNotificationMessage { Identifier = { TransmissionConfigurationUid = SystemGuid.TransmissionConfigurationTwilioUid, IntegrationPartnerUid = SystemGuid.ListIntegrationPartnerTwilioUid } };
                var details = new NotificationDetails { NotificationRecipientIdentifier = new PrmEntityIdentifier(Guid.NewGuid(), PrmEntityIdentifierType.Patient) };
                message.AddPayload(new SmsMessageNotification { SendingPhoneNumber = "5559876543", ToPhoneNumber = "5551234567", PlainTextContent = "Your visit is tomorrow.", Details = details });
                var repository = scope.GetService<INotificationsTransmissionOutboundRepository>();
                var queued = repository.Create(message);

                var refused = Assert.Throws<NotificationServiceException>(() => scope.GetService<IOutboundNotificationDispatcher>().SendNotification(repository.GetNotificationMessage(queued.TransmissionOutboundUid)));

                Assert.Contains("Authenticate", refused.Message);
                var sent = Assert.Single(hub.Requests);
                Assert.Equal("TWILIO", sent.Service);
                Assert.Equal(401, sent.StatusCode);
                Assert.Contains("Body=Your+visit+is+tomorrow.", sent.Body);
                var history = Assert.Single(new SMSSendHistoryFactory(new ObjectContext()).FindAllObjects().Cast<SMSSendHistory>());
                Assert.Equal("20003", history.error_code);
                Assert.Equal("Authenticate", history.error_message);
            }
        }
    }
}
