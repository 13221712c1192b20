using System;
using System.Collections.Generic;
using System.IO;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.ApplicationEvents;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.SMSMessaging.Interfaces;
using cyviRix.FrameworkBO.Util.SMSServices;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Newtonsoft.Json;
using Xunit;

namespace FrameworkBO.Tests.Messaging
{
    /// <summary>
    /// A text-message reply coming back from Twilio, taken by the SMS reply history repository as a scope of the
    /// start's container builds it: the reply is kept in the history, and a STOP is routed as an unsubscribe to the
    /// listener of the last message sent to the replying number.
    /// </summary>
    [Collection("Start")]
    public class SmsReplyHistoryTests
    {
        /// <summary>The listener a sent message names; it keeps the unsubscribes it is told of.</summary>
        public class SmsReplyHistoryTestsListener : NotificationEventCallbackHandlerBase
        {
            public static readonly List<Guid> Unsubscribes = new List<Guid>();

            public override void Unsubscribed(NotificationEventCallbackArgs callbackArgs, NotificationRecipients recipients, DateTime processedTime)
            {
                Assert.Equal(new[] { "+15551234567" }, recipients.PhoneNumbers);
                Unsubscribes.Add(callbackArgs.Uid1);
            }
        }

        [Fact]
        public void StopReplyIsKeptAndRoutedToTheLastSentMessagesListener()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                Guid older = Guid.NewGuid(), latest = Guid.NewGuid();
                var context = new ObjectContext();
                Sent(context, older, DateTime.Now.AddDays(-2));
                Sent(context, latest, DateTime.Now.AddHours(-1));
                context.SaveChanges();
                scope.Initialize(host.RuntimeContext.DBConnection);
                var repository = scope.GetService<ISMSReplyHistoryRepository>();

                repository.ConsumeSMSReply(new SMSReplyResponse("SmsSid=SM-reply&From=%2B15551234567&To=%2B15559876543&Body=%20Stop%20&NumSegments=1"));
                Guid? uid = repository.CreateSMSReplyHistory();

                var reply = new SMSReplyHistoryFactory(new ObjectContext()).FindObject(uid.Value);
                Assert.Equal("+15551234567", reply.FromNumber);
                Assert.Equal(" Stop ", reply.Body);
                Assert.Equal(new[] { latest }, SmsReplyHistoryTestsListener.Unsubscribes);
            }
        }

        private static void Sent(ObjectContext context, Guid uid1, DateTime created)
        {
            var sent = new SMSSendHistoryFactory(context).CreateObject();
            sent.sid = "SM-" + uid1;
            sent.ToNumber = "+15551234567";
            sent.date_created = created;
            sent.ListenerAqn = typeof(SmsReplyHistoryTestsListener).AssemblyQualifiedName;
            sent.ListenerArgs = JsonConvert.SerializeObject(new NotificationEventCallbackArgs { Uid1 = uid1 });
        }
    }
}
