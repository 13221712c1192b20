/*
 * Runs the message linking, attachment approval and patient orders services from the container
 * against rows seeded in the start's database. Two helpers seed, next to each real row, the view
 * row the services read. Order pairs an ObservationOrder with a ViewOutstandingOrders row; Rag
 * pairs a RelAttachmentGroup with a ViewLinkedIdsByRelAttachmentGroup row carrying the same order
 * and referral uids. Each test saves the seed, runs the service on a second context, saves that,
 * and reads the outcome through a third.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppService.Core.Models.Lists;
using AppService.Core.Models.Messages;
using AppService.Core.Models.Messages.Commands;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.FrameworkBO.Messages;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Messaging
{
    /// <summary>
    /// A message's attachment group linked to a patient's outstanding orders and referrals, and an attachment approval,
    /// through the start's container in a scope over its database (the links are read through the linked-orders view).
    /// </summary>
    [Collection("Start")]
    public class MessageLinkingTests
    {
        /// <summary>
        /// Creates an order for the patient plus its outstanding-orders view row under the same
        /// uid, with ForeignKeyIndex 1. The referral row in the linking test uses 2 instead.
        /// </summary>
        static ObservationOrder Order(ObjectContext context, Guid patient)
        {
            var order = new ObservationOrderFactory(context).CreateObject();
            order.PatientUid = patient;
            var outstanding = new ViewOutstandingOrdersFactory(context).CreateObject(order.ObservationOrderUid);
            outstanding.Uid = order.ObservationOrderUid;
            outstanding.ForeignKeyIndex = 1;
            return order;
        }

        /// <summary>
        /// Order and referral default to Guid.Empty, so a rag links only what is passed. The view
        /// row copies the rag's uids; change the two together, or the services will see links the
        /// rag does not have.
        /// </summary>
        static RelAttachmentGroup Rag(ObjectContext context, Guid attachmentGroup, Guid person, Guid order = default(Guid), Guid referral = default(Guid))
        {
            var rag = new RelAttachmentGroupFactory(context).CreateObject();
            rag.AttachmentGroupUid = attachmentGroup;
            rag.PersonUid = person;
            rag.ObservationOrderUid = order;
            rag.PatientReferralUid = referral;
            var linked = context.CreateObject<ViewLinkedIdsByRelAttachmentGroup>();
            linked.RelAttachmentGroupUid = rag.RelAttachmentGroupUid;
            linked.AttachmentGroupUid = attachmentGroup;
            linked.ObservationOrderUid = order;
            linked.PatientReferralUid = referral;
            return rag;
        }

        [Fact]
        public void UnwantedLinksAreRemovedKeepingTheMessagesOwnRagAndNewOrdersAndReferralsAreLinked()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                Guid patient = Guid.NewGuid(), group = Guid.NewGuid(), attachmentType = Guid.NewGuid(), kept = Guid.NewGuid();
                var context = new ObjectContext();
                // Three orders of one patient. The message's rag starts on dropped, wanted is to
                // be linked, and other sits on a second rag of the group, which must go.
                var (dropped, wanted, other) = (Order(context, patient), Order(context, patient), Order(context, patient));
                var referral = new PatientReferralFactory(context).CreateObject();
                referral.PatientProviderRelationshipUid = Guid.NewGuid();
                var outstandingReferral = new ViewOutstandingOrdersFactory(context).CreateObject(referral.PatientReferralUid);
                outstandingReferral.Uid = referral.PatientReferralUid;
                outstandingReferral.ForeignKeyIndex = 2;
                // A list row with this fixed uid; once linked, the referral's
                // ReferralTrackingStatusUid is expected to be this uid.
                new ListReferralTrackingStatusFactory(context).CreateObject(new Guid("5FBC0ABF-8F0C-4A5A-AB8C-2A4BBBDF1DA6"));
                var messageRag = Rag(context, group, patient, dropped.ObservationOrderUid);
                var otherRag = Rag(context, group, patient, other.ObservationOrderUid);
                // This rag's referral uid, kept, has no referral row behind it; it survives
                // because kept is in the list to link.
                var keptRag = Rag(context, group, patient, referral: kept);
                // A rag of another attachment group linking other; the group count later shows it
                // is left alone.
                Rag(context, Guid.NewGuid(), patient, other.ObservationOrderUid);
                context.SaveChanges();

                var linking = scope.GetService<IMessageLinkingService>();
                var work = new ObjectContext();
                var rag = new RelAttachmentGroupFactory(work).FindObject(messageRag.RelAttachmentGroupUid);
                var toLink = new List<Guid> { wanted.ObservationOrderUid, referral.PatientReferralUid, kept };
                // A null list changes nothing: the message's rag still points at the dropped
                // order.
                linking.UnlinkNoLongerLinkedItems(work, rag, null);
                Assert.Equal(dropped.ObservationOrderUid, rag.ObservationOrderUid);
                // otherRag is removed because its order is not in the list. keptRag stays because
                // its referral is. The message's own rag is never removed, though its order is not
                // in the list.
                linking.UnlinkNoLongerLinkedItems(work, rag, toLink);
                // Only wanted and the referral are passed, since kept is already linked. wanted
                // goes onto the message's own rag and the referral gets a new rag, leaving the
                // group with 3 rags.
                linking.LinkUnlinkedItems(work, attachmentType, rag, toLink.Take(2).ToList());
                work.SaveChanges();

                var reader = new ObjectContext();
                var rags = new RelAttachmentGroupFactory(reader).Find("AttachmentGroupUid = {0}", group);
                Assert.Equal(3, rags.Count);
                Assert.Null(new RelAttachmentGroupFactory(reader).FindObject(otherRag.RelAttachmentGroupUid));
                Assert.Equal(kept, new RelAttachmentGroupFactory(reader).FindObject(keptRag.RelAttachmentGroupUid).PatientReferralUid);
                Assert.Equal(wanted.ObservationOrderUid, new RelAttachmentGroupFactory(reader).FindObject(messageRag.RelAttachmentGroupUid).ObservationOrderUid);
                var referralRag = rags.Single(r => r.PatientReferralUid == referral.PatientReferralUid);
                // The new referral rag takes PatientProviderRelationshipUid from the referral and
                // PersonUid from the message's rag.
                Assert.Equal(referral.PatientProviderRelationshipUid, referralRag.PatientProviderRelationshipUid);
                Assert.Equal(patient, referralRag.PersonUid);
                var linkedOrder = new ObservationOrderFactory(reader).FindObject(wanted.ObservationOrderUid);
                // Linking sets the order's ResultStatusID to 7 and its AttachmentTypeUid to the
                // one passed in.
                Assert.Equal(7, linkedOrder.ResultStatusID);
                Assert.Equal(attachmentType, linkedOrder.AttachmentTypeUid);
                Assert.Equal(new Guid("5FBC0ABF-8F0C-4A5A-AB8C-2A4BBBDF1DA6"), new PatientReferralFactory(reader).FindObject(referral.PatientReferralUid).ReferralTrackingStatusUid);
            }
        }

        [Fact]
        public void ApprovingAnAttachmentMessageLinksItsOrderRenamesItsDocumentAndLogsTheApproval()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                Guid patient = Guid.NewGuid(), provider = Guid.NewGuid(), attachmentType = Guid.NewGuid();
                var context = new ObjectContext();
                var order = Order(context, patient);
                var group = new AttachmentGroupFactory(context).CreateObject();
                var attachment = new AttachmentFactory(context).CreateObject();
                attachment.AttachmentGroupUid = group.AttachmentGroupUid;
                // The saved FileName is the AttachmentInfos name plus this extension: "Lipid
                // panel" + ".pdf" gives "Lipid panel.pdf".
                attachment.FileExtension = ".pdf";
                // The rag starts with no order; the approval links the command's order onto it.
                var rag = Rag(context, group.AttachmentGroupUid, patient);
                var message = new MessageFactory(context).CreateObject();
                message.PersonUid = patient;
                // MessageAA ties the message to the rag the approval works on.
                var messageAA = new MessageAAFactory(context).CreateObject();
                messageAA.MessageUid = message.MessageUid;
                messageAA.RelAttachmentGroupUid = rag.RelAttachmentGroupUid;
                context.SaveChanges();

                var service = scope.GetService<IAttachmentApprovalMesageService>();
                var result = service.UpdateMessageAA(new ObjectContext(), new UpdateAAMessageCommandDto
                {
                    Id = message.MessageUid,
                    Approved = true,
                    ApproveProviderUid = provider,
                    AssignedUsers = new List<UserGroupUserDto>(),
                    AttachmentTypeUid = attachmentType,
                    AttachmentInfos = new List<AttachmentInfoDto> { new AttachmentInfoDto { AttachmentUid = attachment.AttachmentUid, FileName = "Lipid panel" } },
                    DocumentName = "Lab result",
                    Notes = "Reviewed\nnormal",
                    ObservationOrders = new[] { order.ObservationOrderUid },
                    Status = MessageStatus.Complete
                }, new CurrentUserDto { UserUid = provider, Login = "drsmith" });

                // GetErrorDescription supplies the failure text if the update did not succeed.
                Assert.True(result.IsSuccess, result.GetErrorDescription());
                var reader = new ObjectContext();
                var approval = new MessageAAFactory(reader).FindObject(messageAA.MessageAAUid);
                Assert.True(approval.Approved);
                // provider is both ApproveProviderUid and the current user's uid, so these checks
                // don't show which one the service stores.
                Assert.Equal(provider, approval.LastModifiedByUid);
                // The approval adds a note to the message with this fixed text.
                Assert.Equal("The attachment was approved.", new MessageNoteFactory(reader).FindFirst("MessageUid = {0}", message.MessageUid).Note);
                Assert.Equal(provider, new MessageFactory(reader).FindObject(message.MessageUid).CompletedByUid);
                Assert.Equal(order.ObservationOrderUid, new RelAttachmentGroupFactory(reader).FindObject(rag.RelAttachmentGroupUid).ObservationOrderUid);
                Assert.Equal(7, new ObservationOrderFactory(reader).FindObject(order.ObservationOrderUid).ResultStatusID);
                var savedGroup = new AttachmentGroupFactory(reader).FindObject(group.AttachmentGroupUid);
                Assert.Equal("Lab result", savedGroup.Name);
                // The single "\n" in Notes is saved as "\r\n".
                Assert.Equal("Reviewed\r\nnormal", savedGroup.Notes);
                var savedAttachment = new AttachmentFactory(reader).FindObject(attachment.AttachmentUid);
                Assert.Equal("Lipid panel.pdf", savedAttachment.FileName);
                Assert.Equal(attachmentType, savedAttachment.AttachmentTypeUid);
            }
        }

        /// <summary>
        /// Leaves AssignedUsers, orders and attachment infos unset to show the approval saves
        /// without them.
        /// </summary>
        [Fact]
        public void AnApprovalWithoutAssignedUsersOrOrdersIsSavedAndAnApprovedAttachmentIsNotRejectedAfter()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                Guid patient = Guid.NewGuid(), provider = Guid.NewGuid();
                var context = new ObjectContext();
                var group = new AttachmentGroupFactory(context).CreateObject();
                var attachment = new AttachmentFactory(context).CreateObject();
                attachment.AttachmentGroupUid = group.AttachmentGroupUid;
                var rag = Rag(context, group.AttachmentGroupUid, patient);
                var message = new MessageFactory(context).CreateObject();
                message.PersonUid = patient;
                var messageAA = new MessageAAFactory(context).CreateObject();
                messageAA.MessageUid = message.MessageUid;
                messageAA.RelAttachmentGroupUid = rag.RelAttachmentGroupUid;
                context.SaveChanges();
                var service = scope.GetService<IAttachmentApprovalMesageService>();
                var user = new CurrentUserDto { UserUid = provider, Login = "drsmith" };

                // Each call gets a fresh context; the reject comes after the approval has been
                // saved.
                var approved = service.UpdateMessageAA(new ObjectContext(), new UpdateAAMessageCommandDto { Id = message.MessageUid, Approved = true, ApproveProviderUid = provider }, user);
                var rejected = service.UpdateMessageAA(new ObjectContext(), new UpdateAAMessageCommandDto { Id = message.MessageUid, Rejected = true, ApproveProviderUid = provider }, user);

                Assert.True(approved.IsSuccess, approved.GetErrorDescription());
                // The reject still reports success, yet the saved record stays approved and not
                // rejected.
                Assert.True(rejected.IsSuccess, rejected.GetErrorDescription());
                var approval = new MessageAAFactory(new ObjectContext()).FindObject(messageAA.MessageAAUid);
                Assert.True(approval.Approved);
                Assert.False(approval.Rejected);
            }
        }

        [Fact]
        public void OutstandingOrdersAreOrdersDueByTodayAndInboundReferrals()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                Guid patient = Guid.NewGuid();
                var context = new ObjectContext();
                // Index 1 dated tomorrow, and indexes 3 and 4 dated today, make no outstanding
                // order for the patient.
                foreach (var (index, date) in new[] { (1, DateTime.Today.AddDays(1)), (3, DateTime.Today), (4, DateTime.Today) })
                {
                    var outstanding = new ViewOutstandingOrdersFactory(context).CreateObject(Guid.NewGuid());
                    outstanding.PatientUid = patient;
                    outstanding.ForeignKeyIndex = index;
                    outstanding.OrderDate = date;
                }
                context.SaveChanges();
                var orders = scope.GetService<IPatientOrdersService>();

                Assert.False(orders.HasOutstandingOrders(new ObjectContext(), patient));
                // The seeding context is reused; a row with index 2 and no OrderDate is enough to
                // make the patient's check true.
                var inbound = new ViewOutstandingOrdersFactory(context).CreateObject(Guid.NewGuid());
                inbound.PatientUid = patient;
                inbound.ForeignKeyIndex = 2;
                context.SaveChanges();
                Assert.True(orders.HasOutstandingOrders(new ObjectContext(), patient));
                // Guid.Empty matches none of the seeded rows, so the check is false.
                Assert.False(orders.HasOutstandingOrders(new ObjectContext(), Guid.Empty));
            }
        }
    }
}
