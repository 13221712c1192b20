/*
 * Feeds SendGrid webhook JSON into the processing services and reads back what was stored. The
 * first test seeds a tracking row through IEmailTrackingRepository. It posts a one-event array
 * keyed by that row's PrmEmailTrackingUid, then reads statuses and details through
 * IEmailClientEndpoint. The second test calls the single-event Process directly and checks the
 * error strings it returns for an unknown tracking uid, malformed fields and an empty string.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.ClientEndpoints;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.SendGrid.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using FrameworkBO.Host;
using Newtonsoft.Json;
using Xunit;

namespace FrameworkBO.Tests.Messaging
{
    /// <summary>
    /// SendGrid's delivery events coming back through the webhook, to the processing services as a scope of the start's
    /// container builds them: each event is matched to the tracking row a send stored, its raw content is kept with
    /// that send and its status is recorded (a drop for an address the recipient unsubscribed is recorded as that
    /// unsubscribe first); events that can't be matched are refused with their reasons.
    /// </summary>
    [Collection("Start")]
    public class EmailWebHookTests
    {
        [Fact]
        public void DropOfAnUnsubscribedAddressIsKeptWithItsSendAndRecordedAsTheUnsubscribeThenTheDrop()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var trackingUid = Guid.NewGuid();
                // The sixth argument, "{}", is what the endpoint later returns as
                // TrackingRequestContent. The last argument is the address the statuses are read
                // back by.
                scope.GetService<IEmailTrackingRepository>().CreateEmailTracking(trackingUid, "Listener, Assembly", JsonConvert.SerializeObject(new NotificationEventCallbackArgs()), "Statement", "Body", "{}", "Pat", "pat@example.org");
                // A dropped event with an asm_group_id and an "Unsubscribed Address" reason is the
                // case recorded as an unsubscribe as well as a drop. Its timestamp is in Unix
                // seconds.
                var dropped = "{\"PrmEmailTrackingUid\":\"" + trackingUid + "\",\"email\":\"pat@example.org\",\"event\":\"dropped\",\"timestamp\":1700000000,\"asm_group_id\":4711,\"reason\":\"Unsubscribed Address\"}";

                // ProcessResponsePacket takes a JSON array, so the single event is wrapped in
                // brackets.
                scope.GetService<ISendGridEmailResponseProcessingService>().ProcessResponsePacket("[" + dropped + "]");

                var endpoint = scope.GetService<IEmailClientEndpoint>();
                // Sorting by status makes the comparison independent of the order the two rows
                // were stored in.
                var statuses = endpoint.ReadEmailStatusList("pat@example.org").OrderBy(s => s.Status).ToList();
                Assert.Equal(new[] { "Dropped", "URLUnsubscribe" }, statuses.Select(s => s.Status));
                Assert.All(statuses, s => Assert.Equal(trackingUid, s.EmailTrackingUid));
                // Both rows are dated by the event's timestamp, converted to local time, not by
                // when the packet was processed.
                Assert.All(statuses, s => Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1700000000).LocalDateTime, s.CreatedDate));
                var detail = endpoint.ReadEmailTrackingAndResponseDetail(trackingUid);
                Assert.Equal("{}", detail.TrackingRequestContent);
                // The raw event, reason included, is kept as the one response entry of this send.
                Assert.Contains("Unsubscribed Address", Assert.Single(detail.ResponseResponseContent));
            }
        }

        [Fact]
        public void EventsThatCannotBeRoutedAreInvalidWithTheirReasons()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var service = scope.GetService<ISendGridWebHookResponseProcessingService>();

                // Well-formed JSON whose tracking uid has no row gives only the lookup error.
                var untracked = service.Process("{\"PrmEmailTrackingUid\":\"" + Guid.NewGuid() + "\",\"email\":\"pat@example.org\",\"event\":\"delivered\"}");
                Assert.False(untracked.IsValid);
                Assert.Equal(new[] { "Email Tracking Record Not Found" }, untracked.Errors);

                // Every bad field adds its own error: validation collects them all rather than
                // stopping at the first.
                var malformed = service.Process("{\"PrmEmailTrackingUid\":\"x\",\"email\":\"not an address\",\"event\":\"nonsense\",\"timestamp\":\"soon\"}");
                Assert.False(malformed.IsValid);
                Assert.Contains("Email does not validate", malformed.Errors);
                Assert.Contains("Status is undenfined", malformed.Errors);
                Assert.Contains("TimeStampObject is not in a valid format", malformed.Errors);
                Assert.Contains(malformed.Errors, e => e.StartsWith("PrmEmailTrackingUid: x"));

                // An empty string fails before any field is checked, so the format error is the
                // only one.
                Assert.Equal(new[] { "ResponseString is not in a valid format" }, service.Process("").Errors);
            }
        }
    }
}
