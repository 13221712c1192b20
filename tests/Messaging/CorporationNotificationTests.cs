/*
 * Sends a notification to a corporation through the container's notification endpoint, then checks
 * what lands in the outbound transmission table. Each test first seeds the corporation, the
 * SendGrid integration partner and the transmission configuration in one ObjectContext. The
 * partner and configuration are created under fixed SystemGuid uids. It calls SaveChanges before
 * scope.Initialize, so the rows are in the database before any of the scope's services run. The
 * first test then rebuilds the queued message and dispatches it to a local hub, which refuses it.
 * The second leaves the content empty, so the body comes from an RTF formatting template.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Types;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.Interfaces.ClientEndpoints;
using cyviRix.FrameworkBO.Repositories.Interfaces;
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
    /// A notification to a corporation (an account's responsible party that is a company) sent through the
    /// notification endpoint as a scope of the start's container builds it: the corporation sender finds the
    /// corporation's email address, and the email is queued as an outbound transmission for SendGrid; the outbound
    /// dispatcher then hands the queued message to SendGrid behind the integration hub's stand-in, which refuses it
    /// without the licence's API key.
    /// </summary>
    [Collection("Start")]
    public class CorporationNotificationTests
    {
        /// <summary>
        /// Follows the whole path from request to sender to queued TransmissionOutbound row to
        /// dispatch. The using blocks dispose in reverse order, so the hub stops first, then the
        /// scope, then the host.
        /// </summary>
        [Fact]
        public void CorporationEmailIsBuiltQueuedAndItsDeliveryRefusedWithoutTheEmailLicence()
        {
            // TextWriter.Null discards the host's output; the host is kept for
            // RuntimeContext.DBConnection, which initializes the scope.
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var context = new ObjectContext();
                var corporation = new CorporationFactory(context).CreateObject();
                corporation.Name = "Acme Works";
                corporation.Email1 = "billing@acme.example";
                var partner = context.CreateObject<ListIntegrationPartner>(SystemGuid.ListIntegrationPartnerSendGridUid);
                // The site sender address in this XML is what the test later expects to find in
                // the queued row's TransmissionControlXML, next to the recipient.
                partner.AdditionalOutboundXML = "<Credentials><Site><EmailAddress>clinic@example.org</EmailAddress><EmailAddressName>Clinic</EmailAddressName></Site></Credentials>";
                var configuration = new TransmissionConfigurationFactory(context).CreateObject(SystemGuid.TransmissionConfigurationSendGridUid);
                // This TransmissionType must match the "NotificationEmail" filter used to read the
                // queued row back. DralanoVaultSyncURL is set to hub.Url, and the hub later
                // records the refused mail/send request.
                configuration.TransmissionType = "NotificationEmail";
                configuration.MaxSendAttempts = 3;
                configuration.DralanoVaultSyncURL = hub.Url;
                configuration.NorsaviaClientID = "N-7";
                configuration.NorsaviaUsername = "clinic";
                configuration.NorsaviaPassword = "secret";
                // Saved before Initialize so the sender finds these rows when the request is
                // handled.
                context.SaveChanges();
                scope.Initialize(host.RuntimeContext.DBConnection);

                var request = new NotificationRequest();
                // The outer identifier's Guid is freshly random, so only the wrapped Corporation
                // base identifier ties the request to the seeded corporation and its Email1.
                request.Details.NotificationRecipientIdentifier = new PrmEntityIdentifier(Guid.NewGuid(), PrmEntityIdentifierType.AccountResponsibleParty,
                    new PrmEntityBaseIdentifier(corporation.CorporationUid, PrmEntityBaseIdentifierType.Corporation));
                request.Details.SendGroup = NotificationSendGroup.PatientMarketing;
                request.Content.Subject = "Spring check-ups";
                request.Content.HtmlContent = "<p>Book your check-up.</p>";
                // With this permission set and the SendGrid configuration present, the test
                // expects exactly one send status: the email.
                request.Permissions.SendEmailIfConfigured = true;

                var status = scope.GetService<INotificationClientEndpoint>().SendNotificationRequest(request);

                // One status, successful, addressed only to the corporation's Email1.
                var sent = Assert.Single(status.SendStatues);
                Assert.True(sent.IsSuccess);
                Assert.Equal("billing@acme.example", Assert.Single(sent.ToEmailAddresses).Email);
                // A fresh ObjectContext reads the row from the database rather than from the
                // objects of the seeding context; Assert.Single also proves only one row was
                // queued.
                var queued = Assert.Single(new TransmissionOutboundFactory(new ObjectContext()).Find("TransmissionType = {0}", "NotificationEmail").Cast<TransmissionOutbound>());
                Assert.Equal(sent.Result.TransmissionOutboundUid, queued.TransmissionOutboundUid);
                // The row the send result names is still in the New outgoing status: queueing the
                // email did not send it.
                Assert.Equal(TransmissionOutbound.Statuss.TransmissionOutput_OutGoing_New, queued.Status);
                Assert.Contains("billing@acme.example", queued.TransmissionControlXML);
                Assert.Contains("clinic@example.org", queued.TransmissionControlXML);

                // The repository rebuilds the dispatchable message from the queued row's uid
                // alone.
                var message = scope.GetService<INotificationsTransmissionOutboundRepository>().GetNotificationMessage(queued.TransmissionOutboundUid);
                // The tracked e-mail's SendGrid key is the EMAILNOTIFICATION licence's: with no licence SendGrid refuses it.
                var failed = Assert.Throws<NotificationServiceException>(() => scope.GetService<IOutboundNotificationDispatcher>().SendNotification(message));
                // The refusal surfaces as a NotificationServiceException whose message carries the
                // hub's "Unauthorized".
                Assert.Contains("Unauthorized", failed.Message);
                Assert.Empty(hub.SentMessages);
                // Exactly one request reached mail/send and the hub answered 401; nothing was
                // counted as sent.
                var refused = Assert.Single(hub.Requests, r => r.Resource == "mail/send");
                Assert.Equal(401, refused.StatusCode);
                // The Authorization header carries only the "Bearer " prefix, and the body already
                // holds the recipient, so the message was fully built before it was refused.
                Assert.Equal("Bearer ", refused.Headers["Authorization"]);
                Assert.Contains("billing@acme.example", refused.Body);
            }
        }

        /// <summary>
        /// No hub is started here: this test only queues, and never dispatches.
        /// </summary>
        [Fact]
        public void CorporationEmailWithoutContentIsRenderedFromItsFormattingTemplate()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                var context = new ObjectContext();
                var corporation = new CorporationFactory(context).CreateObject();
                corporation.Email1 = "billing@acme.example";
                context.CreateObject<ListIntegrationPartner>(SystemGuid.ListIntegrationPartnerSendGridUid).AdditionalOutboundXML = "<Credentials><Site><EmailAddress>clinic@example.org</EmailAddress></Site></Credentials>";
                var configuration = new TransmissionConfigurationFactory(context).CreateObject(SystemGuid.TransmissionConfigurationSendGridUid);
                configuration.TransmissionType = "NotificationEmail";
                var template = new ListFormattingTemplateFactory(context).CreateObject();
                template.Name = "Check-up reminder";
                // The test expects the queued XML to hold this template's text but not the "rtf1"
                // control word, so the RTF is turned into text before queueing.
                template.Template = @"{\rtf1\ansi Time for your yearly check-up.\par }";
                context.SaveChanges();
                scope.Initialize(host.RuntimeContext.DBConnection);

                var request = new NotificationRequest();
                request.Details.NotificationRecipientIdentifier = new PrmEntityIdentifier(Guid.NewGuid(), PrmEntityIdentifierType.AccountResponsibleParty,
                    new PrmEntityBaseIdentifier(corporation.CorporationUid, PrmEntityBaseIdentifierType.Corporation));
                request.Details.SendGroup = NotificationSendGroup.PatientMarketing;
                // No HtmlContent is set; the body comes from this template, rendered with the
                // corporation as its root object.
                request.Details.DocumentGenerationDetails.RtfFormattingTemplateId = new FormattingTemplateIdentifier { FormattingTemplateUid = template.FormattingTemplateUid, RootObjectUid = corporation.CorporationUid };
                request.Content.Subject = "Check-up";
                request.Permissions.SendEmailIfConfigured = true;

                var status = scope.GetService<INotificationClientEndpoint>().SendNotificationRequest(request);

                // The single status must still succeed when the content comes only from the
                // template.
                Assert.True(Assert.Single(status.SendStatues).IsSuccess);
                var queued = Assert.Single(new TransmissionOutboundFactory(new ObjectContext()).Find("TransmissionType = {0}", "NotificationEmail").Cast<TransmissionOutbound>());
                Assert.Contains("Time for your yearly check-up.", queued.TransmissionControlXML);
                Assert.DoesNotContain("rtf1", queued.TransmissionControlXML);
            }
        }
    }
}
