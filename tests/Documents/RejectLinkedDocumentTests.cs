/*
 * Runs MoveAttachmentToRejectedServer.MoveAttachmentToRejected on a started server. Each test
 * saves its setup rows in one ObjectContext, calls the reject in a second context and saves that.
 * It then reads the outcome through a third context, so only persisted state is asserted. The two
 * helpers at the end build an attachment inside a group and an order tied to that group by a
 * RelAttachmentGroup row. The reject reports through its out reason string, which is empty when it
 * succeeds. When it refuses, the work context is left with no changes.
 */
using System;
using System.IO;
using cyviRix.FrameworkBO.Util.DocumentLinking;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Documents
{
    /// <summary>
    /// Rejecting a linked document (the attachment approval's reject step): the whole group goes to the rejected folder,
    /// its resulted orders go back to unresulted and the emptied group is deleted; approved documents and groups with an
    /// unresulted order are refused untouched.
    /// </summary>
    [Collection("Start")]
    public class RejectLinkedDocumentTests
    {
        [Fact]
        public void RejectingMovesTheGroupToTheRejectedFolderAndReopensItsResultedOrder()
        {
            // The server lives for the whole test and is disposed when the using block ends.
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // No user row is made for this uid; the test only checks that the reject copies it
                // into RejectedByUid.
                Guid userUid = Guid.NewGuid();
                var group = new AttachmentGroupFactory(context).CreateObject();
                var first = Attachment(context, group, "scan.pdf");
                var second = Attachment(context, group, "scan-2.pdf");
                // Status 7 is one the reject accepts. Order also gives the order a non-empty
                // ApproveProviderUid, which the reject later clears.
                var order = Order(context, group, 7);
                order.VisitUid = Guid.NewGuid();
                context.SaveChanges();

                // The reject gets its own context and doesn't commit. Its changes reach the
                // database only through the work.SaveChanges call after it.
                var work = new ObjectContext();
                string reason;
                // Only the first attachment is named, yet the asserts expect both to be rejected,
                // because the reject acts on the whole group of the given attachment.
                MoveAttachmentToRejectedServer.MoveAttachmentToRejected(work, userUid, first.AttachmentUid, out reason);
                work.SaveChanges();

                Assert.Equal("", reason);
                var check = new ObjectContext();
                // For each attachment of the group there must be an UnlinkedDocument in the
                // rejected folder carrying the rejecting user. Each attachment's
                // AttachmentGroupUid must also be cleared to Guid.Empty.
                foreach (var attachment in new[] { first, second })
                {
                    var rejected = new UnlinkedDocumentFactory(check).FindFirst("AttachmentUid = {0}", attachment.AttachmentUid);
                    Assert.Equal(SystemGuid.DocumentLinkingRejectedFolder, rejected.DocumentLinkingFolderTypeUid);
                    Assert.Equal(userUid, rejected.RejectedByUid);
                    Assert.Equal(Guid.Empty, new AttachmentFactory(check).FindObject(attachment.AttachmentUid).AttachmentGroupUid);
                }
                var reopened = new ObservationOrderFactory(check).FindObject(order.ObservationOrderUid);
                // The order saved with status 7 reads back as 2, and its approving provider is
                // cleared.
                Assert.Equal(2, reopened.ResultStatusID);
                Assert.Equal(Guid.Empty, reopened.ApproveProviderUid);
                // Once the group has no attachments left, the reject deletes it.
                Assert.Null(new AttachmentGroupFactory(check).FindObject(group.AttachmentGroupUid));

                // A second reject of the same file is refused with a message that names it. This
                // runs in the check context, which is never saved.
                MoveAttachmentToRejectedServer.MoveAttachmentToRejected(check, userUid, first.AttachmentUid, out reason);
                Assert.Equal("The file \"scan.pdf\" has already been moved to the \"Rejected\" folder.", reason);
            }
        }

        [Fact]
        public void RejectingClearsTheGroupFromItsOrderActionsAndDisclosureAudits()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var group = new AttachmentGroupFactory(context).CreateObject();
                var scan = Attachment(context, group, "scan.pdf");
                Order(context, group, 7).VisitUid = Guid.NewGuid();
                var audit = new RecordDisclosureAuditFactory(context).CreateObject();
                audit.AttachmentGroupUid = group.AttachmentGroupUid;
                // The order action refers to the group only indirectly, through the
                // RelAttachmentGroup row that Order created, so that link is looked up by the
                // group's uid.
                var orderAction = new VisitProcedureFactory(context).CreateObject();
                orderAction.RelAttachmentGroupUid = new RelAttachmentGroupFactory(context).FindFirst("AttachmentGroupUid = {0}", group.AttachmentGroupUid).RelAttachmentGroupUid;
                context.SaveChanges();

                var work = new ObjectContext();
                string reason;
                MoveAttachmentToRejectedServer.MoveAttachmentToRejected(work, Guid.NewGuid(), scan.AttachmentUid, out reason);
                work.SaveChanges();

                Assert.Equal("", reason);
                Assert.Equal(Guid.Empty, new RecordDisclosureAuditFactory(new ObjectContext()).FindObject(audit.RecordDisclosureAuditUid).AttachmentGroupUid);
                // Both references to the deleted group, the audit's and the order action's, come
                // back as Guid.Empty.
                Assert.Equal(Guid.Empty, new VisitProcedureFactory(new ObjectContext()).FindObject(orderAction.VisitProcedureUid).RelAttachmentGroupUid);
            }
        }

        [Fact]
        public void ApprovedDocumentsAndGroupsWithAnUnresultedOrderAreRefused()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // The group has no orders, so the Approved flag alone is what gets this file
                // refused.
                var approved = Attachment(context, new AttachmentGroupFactory(context).CreateObject(), "approved.pdf");
                approved.Approved = true;
                var pendingGroup = new AttachmentGroupFactory(context).CreateObject();
                var pending = Attachment(context, pendingGroup, "pending.pdf");
                // An order at status 2 makes its group one the reject refuses.
                var order = Order(context, pendingGroup, 2);
                order.VisitUid = Guid.NewGuid();
                context.SaveChanges();

                var work = new ObjectContext();
                string reason;
                MoveAttachmentToRejectedServer.MoveAttachmentToRejected(work, Guid.NewGuid(), approved.AttachmentUid, out reason);
                Assert.Equal("The file \"approved.pdf\" could not be rejected.  It has been \"Approved\"; however it may be \"Struck Out\".", reason);
                MoveAttachmentToRejectedServer.MoveAttachmentToRejected(work, Guid.NewGuid(), pending.AttachmentUid, out reason);
                Assert.Equal("Cannot reject attachment.  At least one associated service order has been approved or is not resulted.", reason);
                // An unknown attachment uid is refused with its own message.
                MoveAttachmentToRejectedServer.MoveAttachmentToRejected(work, Guid.NewGuid(), Guid.NewGuid(), out reason);
                Assert.Equal("Attachment does not exists.", reason);
                // None of the three refusals changed the work context, and the pending attachment
                // is still in its group.
                Assert.False(work.HasChanges);
                Assert.Equal(pendingGroup.AttachmentGroupUid, new AttachmentFactory(work).FindObject(pending.AttachmentUid).AttachmentGroupUid);
            }
        }

        /// <summary>
        /// Creates an unsaved attachment in the given context and puts it in the group. The caller
        /// saves it.
        /// </summary>
        static Attachment Attachment(ObjectContext context, AttachmentGroup group, string fileName)
        {
            var attachment = new AttachmentFactory(context).CreateObject();
            attachment.AttachmentGroupUid = group.AttachmentGroupUid;
            attachment.FileName = fileName;
            return attachment;
        }

        /// <summary>
        /// Creates an unsaved order with the given result status and a random approving provider,
        /// plus a RelAttachmentGroup row linking it to the group. Only the order is returned; tests
        /// reach the link by querying on the group's uid.
        /// </summary>
        static ObservationOrder Order(ObjectContext context, AttachmentGroup group, int resultStatus)
        {
            var order = new ObservationOrderFactory(context).CreateObject();
            order.ResultStatusID = resultStatus;
            order.ApproveProviderUid = Guid.NewGuid();
            var link = new RelAttachmentGroupFactory(context).CreateObject();
            link.AttachmentGroupUid = group.AttachmentGroupUid;
            link.ObservationOrderUid = order.ObservationOrderUid;
            return order;
        }
    }
}
