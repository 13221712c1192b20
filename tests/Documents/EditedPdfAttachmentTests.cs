/*
 * Checks AttachmentService.SaveAttachment, which takes an attachment uid and base64 data in an
 * EditAttachmentDto and reports the outcome through IsSuccess. The first test builds an attachment
 * group tied to a message through a RelAttachmentGroup, plus a MessageAA row for that message. It
 * checks that saving replaces the stored bytes, sets the extension to .pdf and writes the group
 * uid into the message XML. The failing cases are an unknown attachment uid, data that is not
 * base64, a group whose message row is missing, and a fresh uid passed to GetAttachmentHandlerAQN.
 */
using System;
using System.IO;
using AppService.Core.Models.Attachments;
using cyviRix.FrameworkBO.TestingAttachmentName;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Documents
{
    [Collection("Start")]
    public class EditedPdfAttachmentTests
    {
        [Fact]
        public void EditedPdfReplacesTheStoredContentAndUnknownAttachmentsAreRefused()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                var context = new ObjectContext();
                var group = new AttachmentGroupFactory(context).CreateObject();
                var message = new MessageFactory(context).CreateObject();
                var rel = new RelAttachmentGroupFactory(context).CreateObject();
                rel.AttachmentGroupUid = group.AttachmentGroupUid;
                rel.MessageUid = message.MessageUid;
                var messageAA = new MessageAAFactory(context).CreateObject();
                messageAA.MessageUid = message.MessageUid;
                var attachment = new AttachmentFactory(context).CreateObject();
                attachment.AttachmentGroupUid = group.AttachmentGroupUid;
                // The stored extension and the two content bytes both differ from what is saved
                // below, so both changes can be seen.
                attachment.FileExtension = ".tif";
                var raw = new RawAttachmentFactory(context).CreateObject();
                raw.Attachment = attachment;
                raw.AttachmentContent = new byte[] { 1, 2 };
                context.SaveChanges();

                // The new content; its base64 form is the Data sent.
                byte[] pdf = { 37, 80, 68, 70, 45, 49 };
                // SaveAttachment runs in a sibling context of the one that created the rows.
                var work = context.CreateSiblingContext();
                var result = new AttachmentService().SaveAttachment(work, new EditAttachmentDto { AttachmentUid = attachment.AttachmentUid, Data = Convert.ToBase64String(pdf) });
                Assert.True(result.IsSuccess);

                // The result is read back through another sibling context, not from the objects
                // built above.
                var saved = new AttachmentFactory(context.CreateSiblingContext()).FindObject(attachment.AttachmentUid);
                Assert.Equal(pdf, saved.RawAttachment.AttachmentContent);
                Assert.Equal(".pdf", saved.FileExtension);
                Assert.Contains(group.AttachmentGroupUid.ToString(), new MessageFactory(context.CreateSiblingContext()).FindObject(message.MessageUid).MessageXML);

                // A fresh uid names no stored attachment.
                Assert.False(new AttachmentService().SaveAttachment(context.CreateSiblingContext(), new EditAttachmentDto { AttachmentUid = Guid.NewGuid(), Data = "" }).IsSuccess);
                // A known attachment still fails when Data cannot be base64-decoded.
                Assert.False(new AttachmentService().SaveAttachment(context.CreateSiblingContext(), new EditAttachmentDto { AttachmentUid = attachment.AttachmentUid, Data = "not base64!" }).IsSuccess);
            }
        }

        [Fact]
        public void AttachmentWithoutItsMessageRowAndAnUnknownAttachmentsViewerAreRefused()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                var context = new ObjectContext();
                var group = new AttachmentGroupFactory(context).CreateObject();
                var rel = new RelAttachmentGroupFactory(context).CreateObject();
                rel.AttachmentGroupUid = group.AttachmentGroupUid;
                // The relation points at a message uid with no Message row, and no MessageAA row
                // or RawAttachment is made.
                rel.MessageUid = Guid.NewGuid();
                var attachment = new AttachmentFactory(context).CreateObject();
                attachment.AttachmentGroupUid = group.AttachmentGroupUid;
                context.SaveChanges();

                // Data is valid base64 here, unlike the second failing case above; what differs
                // from the first test is the missing message rows and raw content.
                Assert.False(new AttachmentService().SaveAttachment(context.CreateSiblingContext(), new EditAttachmentDto { AttachmentUid = attachment.AttachmentUid, Data = "JVBERi0x" }).IsSuccess);
                // GetAttachmentHandlerAQN also fails for a fresh uid.
                Assert.False(new AttachmentService().GetAttachmentHandlerAQN(context.CreateSiblingContext(), Guid.NewGuid()).IsSuccess);
            }
        }
    }
}
