using System;
using System.IO;
using cyviRix.FrameworkBO.Repositories.Email;
using cyviRix.FrameworkBO.Services.Email;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Email.SendGrid;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using FrameworkBO.Host;
using FrameworkBO.MobileNeo;
using Newtonsoft.Json;
using Xunit;

namespace FrameworkBO.Tests.Part7
{
    /// <summary>
    /// A SendGrid delivery event coming back through the webhook: the processing service reads it, finds the
    /// tracking row a send stored (through the repositories over the start's data store) and routes the status
    /// change to the listener that row names, with the unsubscribe group's send group.
    /// </summary>
    [Collection("Start")]
    public class EmailWebHookTests
    {
        private static SendGridWebHookResponseProcessingService Service(DBContextProvider db)
        {
            return new SendGridWebHookResponseProcessingService(new EmailTrackingService(new EmailTrackingRepository(db)), new EmailUnsubscribeGroupRepository(db));
        }

        [Fact]
        public void DroppedEventIsRoutedToTheTrackedListenerWithItsSendGroup()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                var db = new DBContextProvider();
                var trackingUid = Guid.NewGuid();
                var callbackArgs = new NotificationEventCallbackArgs { Uid1 = Guid.NewGuid() };
                new EmailTrackingRepository(db).CreateEmailTracking(trackingUid, "Listener, Assembly", JsonConvert.SerializeObject(callbackArgs), "Statement", "Body", "{}", "Pat", "pat@example.org");
                new EmailUnsubscribeGroupRepository(db).Create(Guid.NewGuid(), "Statements", "Patient statements", NotificationSendGroup.PatientStatements, "4711");

                var response = Service(db).Process("{\"PrmEmailTrackingUid\":\"" + trackingUid + "\",\"email\":\"pat@example.org\",\"event\":\"dropped\",\"timestamp\":1700000000,\"asm_group_id\":4711,\"reason\":\"Bounced Address\"}");

                Assert.True(response.IsValid, string.Join("; ", response.Errors));
                var change = response.StatusChangeRequest;
                Assert.Equal(EmailStatusEnum.Dropped, change.Status);
                Assert.Equal(trackingUid, change.EmailTrackingUid);
                Assert.Equal("Bounced Address", change.Reason);
                Assert.Equal(NotificationSendGroup.PatientStatements, change.NotificationSendGroup);
                Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1700000000).LocalDateTime, change.ProviderProcessedTime);
                Assert.Equal("Listener, Assembly", change.CallbackDefinition.CallbackAqn);
                Assert.Equal(callbackArgs.Uid1, change.CallbackDefinition.CallbackArgs.Uid1);
            }
        }

        [Fact]
        public void EventsThatCannotBeRoutedAreInvalidWithTheirReasons()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                var service = Service(new DBContextProvider());

                var untracked = service.Process("{\"PrmEmailTrackingUid\":\"" + Guid.NewGuid() + "\",\"email\":\"pat@example.org\",\"event\":\"delivered\"}");
                Assert.False(untracked.IsValid);
                Assert.Equal(new[] { "Email Tracking Record Not Found" }, untracked.Errors);

                var malformed = service.Process("{\"PrmEmailTrackingUid\":\"x\",\"email\":\"not an address\",\"event\":\"nonsense\",\"timestamp\":\"soon\"}");
                Assert.False(malformed.IsValid);
                Assert.Contains("Email does not validate", malformed.Errors);
                Assert.Contains("Status is undenfined", malformed.Errors);
                Assert.Contains("TimeStampObject is not in a valid format", malformed.Errors);
                Assert.Contains(malformed.Errors, e => e.StartsWith("PrmEmailTrackingUid: x"));

                Assert.Equal(new[] { "ResponseString is not in a valid format" }, service.Process("").Errors);
            }
        }
    }
}
