/*
 * Reads and writes the data the send-document services need: attachments and persons by uid,
 * attachment bytes, audit trail entries, and sendable attachment descriptions built from
 * attachment groups linked to a patient. Each lookup creates a new factory on the ObjectContext
 * passed in, and audit entries go through the injected IAuditService.
 */
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Services.SendDocuments.Interfaces;
using cyviRix.FrameworkBO.Services.SendDocuments.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace cyviRix.FrameworkBO.Services.SendDocuments
{
    public class SendDocumentRepository : ISendDocumentRepository
    {
        private readonly IAuditService auditService;

        public SendDocumentRepository(IAuditService auditService)
        {
            this.auditService = auditService;
        }

        public Attachment FindAttachment(ObjectContext context, Guid attachmentUid)
        {
            var af = new AttachmentFactory(context);
            var attachment = af.FindObject(attachmentUid);
            return attachment;
        }

        public Person FindPerson(ObjectContext context, Guid patientUid)
        {
            var personFactory = new PersonFactory(context);
            return personFactory.FindObject(patientUid);
        }

        /// <summary>
        /// The entry gets an empty first argument, the discloser, the attachment's patient uid, the
        /// audit type, a description such as "Document: report.pdf" and the name of the machine
        /// running the code.
        /// </summary>
        public void WriteAuditTrail(
            ObjectContext objectContext,
            SendDocumentSendableAttachment sendableAttachment,
            Guid disclosedByUid,
            string documentName,
            string auditType)
        {
            auditService.WriteAudit(
                objectContext,
                string.Empty,
                disclosedByUid,
                sendableAttachment.PatientUid,
                auditType,
                "Document: " + documentName,
                Environment.MachineName);
        }

        /// <summary>
        /// Picks the source of the bytes in a fixed order. Non-empty ink image data throws
        /// DirectMessageException. A consent form attachment returns its consent data. An
        /// attachment whose stored size is known and zero but which has a file path is read from
        /// that file. Anything else returns the raw stored content.
        /// </summary>
        public byte[] GetAttachmentContents(Attachment attachment)
        {
            if (attachment.RawAttachment.InkImage != null && attachment.RawAttachment.InkImage.Length != 0)
            {
                throw new DirectMessageException(
                    "Attachment not sent - Support for Ink type image not implemented.");
            }

            byte[] attachmentContents;

            if (attachment.ConsentFormUid != Guid.Empty)
            {
                attachmentContents = attachment.GetConsentAttachmentData;
            }
            else if (attachment.AttachmentContentSizeNull != null && attachment.AttachmentContentSize == 0
                                                                  && string.IsNullOrEmpty(attachment.FilePath) == false)
            {
                // The file is opened read-only with FileShare.Read, so other readers may keep it
                // open, and is read with a single Read call into a buffer sized to the file
                // length.
                using (var fileStream = new FileStream(attachment.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var fileSize = new byte[fileStream.Length];

                    fileStream.Read(fileSize, 0, (int)fileStream.Length);
                    attachmentContents = fileSize;
                }
            }
            else
            {
                attachmentContents = attachment.RawAttachment.AttachmentContent;
            }

            return attachmentContents;
        }

        /// <summary>
        /// Group uids that match no RelAttachmentGroup are skipped; each attachment of a found
        /// group becomes one sendable attachment carrying the group's PersonUid as its patient, and
        /// an empty input gives an empty list.
        /// </summary>
        public IList<SendDocumentSendableAttachment> CreateSendableAttachmentsFromRelAttachmentGroup(
            ObjectContext objectContext,
            IEnumerable<Guid> relAttachmentGroups)
        {
            var result = new List<SendDocumentSendableAttachment>();

            foreach (var ragUid in relAttachmentGroups)
            {
                var ragFactory = new RelAttachmentGroupFactory(objectContext);
                var rag = ragFactory.FindObject(ragUid);

                if (rag != null)
                {
                    var attachments = rag.Attachments;
                    result.AddRange(attachments.Cast<Attachment>()
                                               .Select(
                                                   attachment => this.CreateSendableAttachment(
                                                       attachment,
                                                       rag.PersonUid)));
                }
            }

            return result;
        }

        /// <summary>
        /// IsLinked marks an attachment with content size zero and no graphic note, which the fax
        /// action refuses. AttachmentGroup holds the group's name, or an empty string when there is
        /// no group, and the disclosure audit's DocumentName falls back to it when FileName is
        /// null.
        /// </summary>
        private SendDocumentSendableAttachment CreateSendableAttachment(Attachment attachment, Guid patientUid)
        {
            return new SendDocumentSendableAttachment
                   {
                       AttachmentUid = attachment.AttachmentUid,
                       PatientUid = patientUid,
                       FileName = attachment.FileName,
                       FileExtension = attachment.FileExtension,
                       AttachmentGroup = attachment.AttachmentGroup != null
                                             ? attachment.AttachmentGroup.Name
                                             : string.Empty,
                       AttachmentGroupUid = attachment.AttachmentGroupUid,
                       IsLinked = attachment.AttachmentContentSize == 0
                                  && attachment.GraphicNoteUid == Guid.Empty,
                       VisitUid = this.GetVisitUidForAttachment(attachment)
                   };
        }

        /// <summary>
        /// Takes the VisitUid of the first related attachment group; an attachment with no group,
        /// no related group collection or a null first entry gets Guid.Empty.
        /// </summary>
        private Guid GetVisitUidForAttachment(Attachment attachment)
        {
            var visitUid = Guid.Empty;

            if (attachment.AttachmentGroup == null
                || attachment.AttachmentGroup.RelAttachmentGroupAttachmentGroup == null)
            {
                return visitUid;
            }

            var relAttachmentGroup = attachment.AttachmentGroup.RelAttachmentGroupAttachmentGroup[0];

            if (relAttachmentGroup != null)
            {
                visitUid = relAttachmentGroup.VisitUid;
            }

            return visitUid;
        }
    }
}
