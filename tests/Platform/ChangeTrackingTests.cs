/*
 * Checks that a reported data change is routed by each client profile's JSON filter. Only a
 * profile whose MessageType list holds the changed row's message type is flagged, and that
 * profile's stored table request is marked as well.
 */
using System;
using System.Collections.Generic;
using System.IO;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.EventDrivenData;
using FrameworkBO.EventDrivenData.ClientProfile;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Platform
{
    [Collection("Start")]
    public class ChangeTrackingTests
    {
        // Two API clients watch the Message table, one for task messages, one for telephone calls: a changed task
        // message marks only the first client's data (and its stored request) as changed.
        [Fact]
        public void MessageChangeReachesOnlyTheClientsWhoseFilterItPasses()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                Guid taskClient = Guid.NewGuid();
                Guid callClient = Guid.NewGuid();
                var service = new EDDClientProfileService();
                // The profile filter is JSON that maps a column to its allowed values; this filter
                // lists only the task message type.
                service.AddClientProfile(taskClient, "Message", "{\"MessageType\":[\"" + SystemGuid.TaskMessageType + "\"]}", "server");
                // A random type that no message uses, so this filter cannot match the reported
                // change.
                service.AddClientProfile(callClient, "Message", "{\"MessageType\":[\"" + Guid.NewGuid() + "\"]}", "server");
                EDDTableRequest request = new EDDTableRequestFactory(oc).CreateObject();
                request.ProfileUid = taskClient;
                oc.SaveChanges();
                // Both flags are reset after setup, so any change seen afterwards comes from the
                // report below.
                service.ResetDataChanged(taskClient);
                service.ResetDataChanged(callClient);

                service.ReportDataChange(oc, new EDDChangeEventDetails("Message", new List<EDDEntityDetail>
                {
                    new EDDEntityDetail("MessageTypeUid", SystemGuid.TaskMessageType.ToString()),
                    new EDDEntityDetail("StrikeOut", "False"),
                }));

                Assert.True(service.HasChanges(taskClient));
                Assert.False(service.HasChanges(callClient));
                // A new context reads the request, which shows that ChangeDetected was stored and
                // not only held in memory.
                Assert.True(new EDDTableRequestFactory(new ObjectContext()).FindFirst("ProfileUid = {0}", taskClient).ChangeDetected);
            }
        }
    }
}
