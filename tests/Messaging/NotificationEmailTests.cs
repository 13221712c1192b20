/*
 * Tests that drive the notification e-mail sender against a local integration hub, which records
 * each mail/send request it receives. Each test first saves a SENDGRID transmission configuration
 * pointing at the hub's URL and an authorization product parameter; the sender reads them from the
 * database. The last argument of SendNewMessageAsync chooses the mode: false sends one combined
 * mail for the whole batch, and true sends one mail per person. In both modes, people without an
 * address or content are skipped and the send still succeeds.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.FrameworkBO.Util.NotificationService;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.NotificationService;
using NotificationEmailService = cyviRix.FrameworkBO.Util.NotificationService.EmailService;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Messaging
{
    /// <summary>
    /// Notification e-mails as the notification senders hand them to EmailService (IEmailService, as a scope of the start's
    /// container gives it): one SendGrid mail/send through the integration hub (its stand-in on 127.0.0.1, reached through
    /// the SENDGRID transmission configuration).
    /// </summary>
    [Collection("Start")]
    public class NotificationEmailTests
    {
        static Notification To(string first, string last, string email1, string email2)
        {
            return new Notification
            {
                PersonFName = first, PersonLName = last, Email1 = email1, Email2 = email2, Subject = "New message in your portal",
                PlainTextContent = "You have a new message.",
                ServiceSite = new ServiceSite { DefaultFromEmail = "clinic@example.org", DefaultFromName = "Main Clinic" }
            };
        }

        [Fact]
        public void OneChunkGoesAsOneMailWithOneCopyPerDistinctAddress()
        {
            // This test resolves IEmailService through the scope. The other two construct the
            // sender directly and get the same behaviour without the container.
            using (var server = ServerHost.Start(new StringWriter()))
            using (var scope = new AppServerCompositionRoot())
            using (var hub = new IntegrationHubStandIn().Start())
            using (var oc = new ObjectContext())
            {
                TransmissionConfiguration configuration = new TransmissionConfigurationFactory(oc).CreateObject();
                configuration.TransmissionType = "SENDGRID";
                configuration.DralanoVaultURL = hub.Url;
                ListProductParameter.SetParameterValue(oc, SystemGuid.ProductParameterSendGridAuthorization, "Bearer key-7");
                ListProductParameter.SetParameterValue(oc, SystemGuid.ProductParameterSendGridContentType, "application/json");
                oc.SaveChanges();
                // The scope is initialized only after the configuration rows are saved.
                scope.Initialize(server.RuntimeContext.DBConnection);

                // Blocks on the task with Result. The first person's two slots hold the same
                // address and the second person's second slot is null. The expected recipients
                // have each address once and no empty entry.
                bool sent = scope.GetService<IEmailService>().SendNewMessageAsync(oc, new[]
                {
                    To("Ann", "Lee", "ann@example.org", "ann@example.org"),
                    To("Bob", "Ray", "bob@example.org", null)
                }, false).Result;

                Assert.True(sent);
                HubSentMessage mail = Assert.Single(hub.SentMessages);
                Assert.Equal("New message in your portal", mail.Subject);
                Assert.Equal("clinic@example.org", mail.From);
                // Recipients are sorted before comparing because their order is not part of what
                // is checked.
                Assert.Equal(new[] { "ann@example.org", "bob@example.org" }, mail.To.OrderBy(t => t));
                // The hub records the service name, the resource and the headers of each request
                // separately. The Authorization header carries the seeded parameter value
                // unchanged.
                Assert.Equal("SENDGRID", hub.Requests[0].Service);
                Assert.Equal("mail/send", hub.Requests[0].Resource);
                Assert.Equal("Bearer key-7", hub.Requests[0].Headers["Authorization"]);
            }
        }

        [Fact]
        public void AChunkWhoseFirstPersonHasNoAddressStillGoesToTheOthers()
        {
            using (ServerHost.Start(new StringWriter()))
            using (var hub = new IntegrationHubStandIn().Start())
            using (var oc = new ObjectContext())
            {
                TransmissionConfiguration configuration = new TransmissionConfigurationFactory(oc).CreateObject();
                configuration.TransmissionType = "SENDGRID";
                configuration.DralanoVaultURL = hub.Url;
                ListProductParameter.SetParameterValue(oc, SystemGuid.ProductParameterSendGridAuthorization, "Bearer key-7");
                oc.SaveChanges();

                // The first notification has neither address. The combined mail is still built and
                // goes out to the remaining person only.
                bool sent = new NotificationEmailService().SendNewMessageAsync(oc, new[] { To("Bob", "Ray", null, null), To("Ann", "Lee", "ann@example.org", null) }, false).Result;

                Assert.True(sent);
                Assert.Equal(new[] { "ann@example.org" }, Assert.Single(hub.SentMessages).To);
            }
        }

        [Fact]
        public void AsAListEachPersonGetsAMailOfHisOwnAndPeopleWithoutAddressOrContentAreLeftOut()
        {
            using (ServerHost.Start(new StringWriter()))
            using (var hub = new IntegrationHubStandIn().Start())
            using (var oc = new ObjectContext())
            {
                TransmissionConfiguration configuration = new TransmissionConfigurationFactory(oc).CreateObject();
                configuration.TransmissionType = "SENDGRID";
                configuration.DralanoVaultURL = hub.Url;
                ListProductParameter.SetParameterValue(oc, SystemGuid.ProductParameterSendGridAuthorization, "Bearer key-7");
                oc.SaveChanges();
                Notification noContent = To("Cy", "Dee", "cy@example.org", null);
                noContent.PlainTextContent = null;

                // Four notifications are sent in per-person mode. One has no address and one has
                // no plain-text content, so only two mails are expected.
                bool sent = new NotificationEmailService().SendNewMessageAsync(oc, new[] { To("Ann", "Lee", "ann@example.org", null), To("Bob", "Ray", null, null), noContent, To("Dan", "Fox", "dan@example.org", null) }, true).Result;

                Assert.True(sent);
                // Assert.Single inside the projection checks that each mail has exactly one
                // recipient. The expected sequence also fixes the mails to follow input order.
                Assert.Equal(new[] { "ann@example.org", "dan@example.org" }, hub.SentMessages.Select(m => Assert.Single(m.To)));
            }
        }
    }
}
