using System;
using System.IO;
using cyviRix.Framework.Audit;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Part1
{
    [Collection("Start")]
    public class AuditTrailTests
    {
        // A denied chart access is written to the audit trail as a "security-denied" event; the event is configured to
        // alert, so the user its routing names gets a security-alert task message with the event in its note.
        [Fact]
        public void DeniedAccessIsAuditedAndAlertsTheRoutedUser()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                ListAuditEventConfiguration configuration = new ListAuditEventConfigurationFactory(context).CreateObject();
                configuration.Name = "security-denied";
                configuration.SendAlertMessage = true;
                AuditEventMessageRoutingGroup routing = new AuditEventMessageRoutingGroupFactory(context).CreateObject();
                routing.AuditEventConfigurationUid = configuration.AuditEventConfigurationUid;
                Guid securityOfficer = Guid.NewGuid();
                routing.UserUid = securityOfficer;
                context.SaveChanges();
                Auditing.ResetAuditMessageRouting();
                Guid user = Guid.NewGuid();

                Auditing.SecurityAudit(new DBContext("127.0.0.1", "cyviRix"), user, "Access denied to the chart of patient 42", "WS-7");

                var after = new ObjectContext();
                Audit audit = new AuditFactory(after).FindFirst("UserUid = {0}", user);
                Assert.Equal("security-denied", audit.Type);
                Assert.Equal("WS-7", audit.Workstation);
                MessageUser recipient = new MessageUserFactory(after).FindFirst("UserUid = {0}", securityOfficer);
                Message message = new MessageFactory(after).FindObject(recipient.MessageUid);
                Assert.Equal(SystemGuid.SecurityAlertMessageSubType, message.MessageSubTypeUid);
                Assert.Equal(user, message.CreatedByUid);
                Assert.Contains("Access denied to the chart of patient 42", new MessageTaskFactory(after).FindObject(message.MessageUid).Note);
            }
        }
    }
}
