using System;
using System.IO;
using cyviRix.Framework.Audit;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Security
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

        // Audit changes where a lab message is inserted after another table's row: the lab message's raw and XML
        // payloads are stripped before the audit is stored, its other values kept.
        [Fact]
        public void InsertedLabMessagePayloadIsStrippedAfterAnotherTablesRow()
        {
            string changes = "<audit><Patient><inserted PatientUid=\"1\" /></Patient>" +
                "<HL7Message><inserted HL7MessageUid=\"2\" RawMessage=\"MSH|^~\\&amp;|LAB\" XmlMessage=\"&lt;ORU/&gt;\" /></HL7Message></audit>";

            string stored = Auditing.RemoveHL7RawMessage("write", changes);

            Assert.DoesNotContain("RawMessage", stored);
            Assert.DoesNotContain("XmlMessage", stored);
            Assert.Contains("HL7MessageUid=\"2\"", stored);
            Assert.Contains("PatientUid=\"1\"", stored);
        }

        // An audit written with its own save keeps the workstation it was given.
        [Fact]
        public void AnAuditSavedOnItsOwnKeepsItsWorkstation()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                Guid user = Guid.NewGuid();

                new cyviRix.FrameworkBO.Audit.AuditService().WriteAuditWithSave(new ObjectContext(), null, user, Guid.NewGuid(), "chart-print", "Printed the chart", "WS-9");

                Audit audit = new AuditFactory(new ObjectContext()).FindFirst("UserUid = {0}", user);
                Assert.Equal("chart-print", audit.Type);
                Assert.Equal("WS-9", audit.Workstation);
            }
        }
    }
}
