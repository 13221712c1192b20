/*
 * Saves a generated statement document as an attachment of the statement attachment type and
 * places it in a new active attachment group named after the statement. It then links that group
 * to the document's account responsible party. All three objects are created through factories on
 * the caller's ObjectContext; nothing here saves them.
 */
using System;
using System.IO;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.StatementBatch;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;
using Neo.Core;

namespace FrameworkBO.BatchProcessHandlers.Statements
{
    public class StatementAttachmentCreator
    {
        /// <summary>
        /// Returns the new attachment's id. The attachment is created before the group so that the
        /// group step can point the attachment at it.
        /// </summary>
        public Guid CreateAttachmentForDocument(ObjectContext objectContext,
            StatementBatchProcessDocument document)
        {
            var attachment = CreateAttachment(objectContext, document);
            CreateAttachmentGroup(objectContext, document, attachment);

            return attachment.AttachmentUid;
        }

        private Attachment CreateAttachment(ObjectContext objectContext, StatementBatchProcessDocument document)
        {
            var attachmentFactory = new AttachmentFactory(objectContext);
            var attachment = attachmentFactory.CreateObject();
            attachment.AttachmentTypeUid = SystemGuid.AttachmentTypeStatement;
            attachment.FileDate = document.CreationTime;
            // The stored content and AttachmentContentSize both come from the same
            // DocumentAsBase64 array, so the size counts exactly those bytes.
            var documentAsArray = document.DocumentAsBase64();
            attachment.AttachmentContentSize = documentAsArray.Length;
            attachment.RawAttachment.AttachmentContent = documentAsArray;
            attachment.FileName = document.FullFileName;
            // Path.GetExtension returns the extension with its leading dot, or an empty string
            // when the file name has none.
            attachment.FileExtension = System.IO.Path.GetExtension(document.FullFileName);
            attachment.AttachmentContentType = document.ContentType;

            return attachment;
        }

        private void CreateAttachmentGroup(ObjectContext objectContext, StatementBatchProcessDocument document, Attachment attachment)
        {
            var attachmentGroupFactory = new AttachmentGroupFactory(objectContext);
            var attachmentGroup = attachmentGroupFactory.CreateObject();
            attachmentGroup.Inactive = false;
            attachmentGroup.Name = document.StatementName;
            attachmentGroup.AttachmentTypeUid = SystemGuid.AttachmentTypeStatement;
            // Links the attachment to its group by copying the group's id onto it.
            attachment.AttachmentGroupUid = attachmentGroup.AttachmentGroupUid;

            var attachmentGroupRelation = CreateRelAttachmentGroup(objectContext, document, attachmentGroup);
        }

        /// <summary>
        /// Creates the relation row that ties the group to the document's account responsible
        /// party.
        /// </summary>
        private RelAttachmentGroup CreateRelAttachmentGroup(ObjectContext objectContext, StatementBatchProcessDocument document, AttachmentGroup ag)
        {
            var relAttachmentGroupFactory = new RelAttachmentGroupFactory(objectContext);
            var ra = relAttachmentGroupFactory.CreateObject();
            ra.AttachmentGroupUid = ag.AttachmentGroupUid;
            ra.AccountResponsiblePartyUid = document.AccountResponsiblePartyUid;
            return ra;
        }

    }
}
