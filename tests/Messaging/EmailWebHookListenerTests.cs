using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.SendGrid.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using FrameworkBO.Host;
using Newtonsoft.Json;
using Xunit;

namespace FrameworkBO.Tests.Messaging
{
    /// <summary>
    /// A SendGrid webhook event, through the processing service as a scope of the start's container builds it, handed
    /// by the server's notification event dispatch to the listener its tracked send names.
    /// </summary>
    [Collection("Start")]
    public class EmailWebHookListenerTests
    {
        /// <summary>The listener a tracked send names; it keeps the addresses it is told unsubscribed.</summary>
        public class EmailWebHookListenerTestsListener : NotificationEventCallbackHandlerBase
        {
            public static readonly List<string> Unsubscribes = new List<string>();

            public override void Unsubscribed(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime)
            {
                Unsubscribes.AddRange(recipients.EmailAddresses.Select(a => a.Email));
            }
        }

        [Fact]
        public void WebhookUnsubscribeReachesTheTrackedSendsListener()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var trackingUid = Guid.NewGuid();
                scope.GetService<IEmailTrackingRepository>().CreateEmailTracking(trackingUid, typeof(EmailWebHookListenerTestsListener).AssemblyQualifiedName,
                    JsonConvert.SerializeObject(new NotificationEventCallbackArgs()), "Statement", "Body", "{}", "Pat", "pat@example.org");
                var unsubscribe = "{\"PrmEmailTrackingUid\":\"" + trackingUid + "\",\"email\":\"pat@example.org\",\"event\":\"unsubscribe\",\"timestamp\":1700000000,\"asm_group_id\":4711}";

                scope.GetService<ISendGridEmailResponseProcessingService>().ProcessResponsePacket("[" + unsubscribe + "]");

                Assert.Equal(new[] { "pat@example.org" }, EmailWebHookListenerTestsListener.Unsubscribes);
            }
        }
    }
}
