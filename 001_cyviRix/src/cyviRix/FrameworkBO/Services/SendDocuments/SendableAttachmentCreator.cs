/*
 * Builds a SendDocumentSendableAttachment for one attachment uid from its Attachment record and
 * the RelAttachmentGroup row of its group. It also writes the group's visit and referral back into
 * the shared setup data. Lookups that find nothing throw ArgumentException, which Create turns
 * into a failed CommandResult carrying the message; other exceptions propagate.
 * AddDataFromAttachment must run first, because the group lookup uses the AttachmentGroupUid it
 * sets.
 */
using System;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Interfaces.SendDocuments;
using cyviRix.FrameworkBO.Services.SendDocuments.Interfaces;
using cyviRix.FrameworkBO.Services.SendDocuments.Models;
using AppService.Frameworks.Validation;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.SendDocuments
{
    public class SendableAttachmentCreator : ISendableAttachmentCreator
    {
        public CommandResult<SendDocumentSendableAttachment> Create(ObjectContext objectContext, Guid attachmentUid, SendDocumentSetupData setupData)
        {
            try
            {
                // The setup data's visit is only a starting value, and the group's VisitUid
                // replaces it afterwards.
                var sendableAttachment = new SendDocumentSendableAttachment
                {
                    VisitUid = setupData.VisitUid
                };

                AddDataFromAttachment(objectContext, attachmentUid, sendableAttachment);
                AddDataFromRelAttachmentGroup(objectContext, attachmentUid, setupData, sendableAttachment);
                return CommandResult.Success(sendableAttachment);
            }
            catch (ArgumentException ex)
            {
                return CommandResult.Failure<SendDocumentSendableAttachment>(ex.Message);
            }
        }

        private void AddDataFromAttachment(ObjectContext objectContext, Guid attachmentUid, SendDocumentSendableAttachment sendableAttachment)
        {
            var attachment = GetAttachment(objectContext, attachmentUid);
            sendableAttachment.AttachmentUid = attachment.AttachmentUid;
            sendableAttachment.FileName = attachment.FileName;
            sendableAttachment.FileExtension = attachment.FileExtension;
            // A missing group gives an empty name rather than null.
            sendableAttachment.AttachmentGroup = attachment.AttachmentGroup != null ? attachment.AttachmentGroup.Name : String.Empty;
            sendableAttachment.AttachmentGroupUid = attachment.AttachmentGroupUid;
            // An attachment counts as linked when it has no stored content and no graphic note.
            // Size 0 with an empty GraphicNoteUid is linked, while size 0 with a graphic note is
            // not.
            sendableAttachment.IsLinked = attachment.AttachmentContentSize == 0 && attachment.GraphicNoteUid == Guid.Empty;
            sendableAttachment.AttachmentGroupUid = attachment.AttachmentGroupUid;
        }

        private void AddDataFromRelAttachmentGroup(ObjectContext objectContext, Guid attachmentUid, SendDocumentSetupData setupData, SendDocumentSendableAttachment sendableAttachment)
        {
            var relAttachmentGroup = GetRelAttachmentGroup(objectContext, attachmentUid, sendableAttachment.AttachmentGroupUid);
            sendableAttachment.PatientUid = relAttachmentGroup.PersonUid;
            sendableAttachment.PatientReferralUid = relAttachmentGroup.PatientReferralUid;
            sendableAttachment.VisitUid = relAttachmentGroup.VisitUid;

            // setupData keeps its previous visit when the group has none. PatientReferralUid is
            // copied back even when empty, so setupData ends up holding the referral of the last
            // group processed.
            if (relAttachmentGroup.VisitUid != Guid.Empty)
            {
                setupData.VisitUid = relAttachmentGroup.VisitUid;
            }
            setupData.PatientReferralUid = relAttachmentGroup.PatientReferralUid;
        }

        private Attachment GetAttachment(ObjectContext objectContext, Guid attachmentUid)
        {
            var factory = new AttachmentFactory(objectContext);
            var attachment = factory.FindObject(attachmentUid);
            if (attachment != null)
            {
                return attachment;
            }
            throw new ArgumentException("SendDocument failed: Unable to Find Attachment for AttachmentUid " + attachmentUid);
        }

        private RelAttachmentGroup GetRelAttachmentGroup(ObjectContext objectContext, Guid attachmentUid, Guid attachmentGroupUid)
        {
            var factory = new RelAttachmentGroupFactory(objectContext);
            // The row is found by group uid only, taking the first match; attachmentUid appears
            // only in the error message.
            var relAttachmentGroup = factory.FindFirst("AttachmentGroupUid = {0}", new object[] { attachmentGroupUid });
            if (relAttachmentGroup != null)
            {
                return relAttachmentGroup;
            }
            throw new ArgumentException("Send Document failed: Unable to Find RelAttachmentGroup " + attachmentGroupUid + " for AttachmentUid " + attachmentUid);
        }
    }
}
