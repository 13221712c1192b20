/*
 * Turns selected batch process detail records into stored attachments for their generated patient
 * documents. CreateAttachments rejects a null or empty selection and sets up logging, then
 * CreateAttachmentsForSelectedPatientDocuments handles each uid in its own child context. For each
 * one it loads the detail and reads its DetailXml as a generated document. It then creates linked
 * Attachment, AttachmentGroup and RelAttachmentGroup objects, writes the new attachment and group
 * ids back into the document, serializes it into DetailXml and saves. Details that are missing,
 * unreadable or already attached are skipped without any message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Neo.Core;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.NeoWrapper;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.FrameworkBO.Util.BatchProcessing.PatientDocumentBatch;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.BatchProcessHandlers.PatientDocuments
{
    public class PatientDocumentActions
    {
        /// <summary>
        /// A null or empty selection returns a failed result before any logging is set up; any
        /// other input returns whatever the inner method returns. The logger is configured here,
        /// before the first BatchProcessLogger.Current call in this class.
        /// </summary>
        public ActionResult CreateAttachments(ObjectContext objectContext, ICollection<Guid> batchProcessDetailUids )
        {
            if (batchProcessDetailUids == null || !batchProcessDetailUids.Any() )
            {
                return new ActionResult()
                {
                    IsSuccess = false,
                    ResultMessage = "Unable to create statement attachments - No valid BatchProcessDetail selected."
                };
            }

            Log4NetBatchProcessLogger.CreateWithLoggingLevel(objectContext, "BatchProcessLogging");
            BatchProcessLogger.Current.Info("PatientDocumentActions: CreateAttachments - begin");
            var result = CreateAttachmentsForSelectedPatientDocuments(objectContext, batchProcessDetailUids);
            BatchProcessLogger.Current.Info("StatementAction: CreateAttachments - done");
            return result;
        }


        /// <summary>
        /// An empty collection returns success without logging. Otherwise the result is always
        /// success, even when every detail was skipped.
        /// </summary>
        private ActionResult CreateAttachmentsForSelectedPatientDocuments(ObjectContext objectContext, ICollection<Guid> batchProcessDetailUids)
        {
            if (!batchProcessDetailUids.Any())
            {
                return new ActionResult() {IsSuccess = true};
            }

            BatchProcessLogger.Current.Info("PatientDocumentActions: CreateAttachmentsForSelectedPatientDocuments for batch - begin");
            foreach (var batchProcessDetailUid in batchProcessDetailUids)
            {
                // Each detail gets its own child context, disposed at the end of the iteration, so
                // each detail's new objects and updated DetailXml are saved by that iteration's
                // own SaveChanges call.
                using (var dbContext = ObjectContextFactory.CreateChildContext(objectContext, "BatchProcessActionResult.CreateAttachments"))
                {
                    var batchProcessDetail = FindBatchProcessDetail(dbContext, batchProcessDetailUid);
                    // An unknown uid, or Guid.Empty (which FindBatchProcessDetail turns into
                    // null), is skipped silently.
                    if (batchProcessDetail == null)
                    {
                        continue;
                    }
                    var generatedDocument = PatientDocumentBatchRepository.XmlToPatientDocumentBatchGeneratedDocument(batchProcessDetail.DetailXml);
                    // A non-empty AttachmentUid means an attachment was already made for this
                    // detail, so running the action again does not create a second one.
                    if (generatedDocument == null || generatedDocument.AttachmentUid != Guid.Empty)
                    {
                        continue;
                    }
                    //Create Attachment
                    CreateAttachmentForPatientDocument(dbContext, generatedDocument, batchProcessDetail);
                    // CreateAttachmentForPatientDocument copies the new attachment's uid into the
                    // document, and this check guards the status change on that uid.
                    if (generatedDocument.AttachmentUid != Guid.Empty)
                    {
                        generatedDocument.DocumentStatus = DocumentStatuss.AttachmentCreated.ToString();
                        // Non-clinical documents have their embedded document cleared once it
                        // lives in the attachment, which keeps DetailXml smaller. Clinical
                        // documents keep theirs.
                        if (!generatedDocument.IsClinicalDocument)
                        {
                            generatedDocument.ClearDocumentOnAttachmentCreation();
                        }
                    }

                    //Update bpd.DetailXml
                    var detailXml = generatedDocument.ToXElement();
                    // If serialization yields null, DetailXml keeps its old value, but SaveChanges
                    // below still saves the new attachment objects.
                    if (detailXml != null)
                    {
                        batchProcessDetail.DetailXml = detailXml.ToString();
                    }
                    //Save Attachment
                    dbContext.SaveChanges();
                }
            }

            BatchProcessLogger.Current.Info("PatientDocumentActions: CreateAttachmentsForSelectedPatientDocuments for batch - done");
            return new ActionResult() {IsSuccess = true};
        }

        /// <summary>
        /// The attachment is created first because CreateAttachmentGroup writes the group's uid
        /// onto it. The document then records the attachment uid, the group name and the group uid.
        /// </summary>
        private void CreateAttachmentForPatientDocument(ObjectContext objectContext, PatientDocumentBatchGeneratedDocument document, BatchProcessDetail bpd)
        {
            var attachment = CreateAttachment(objectContext, document, bpd);
            var relAttachmentGroup = CreateAttachmentGroup(objectContext, document, attachment);
            document.AttachmentUid = attachment.AttachmentUid;
            document.AttachmentGroup = relAttachmentGroup.AttachmentGroup.Name;
            document.AttachmentGroupUid = relAttachmentGroup.AttachmentGroupUid;
        }

        #region Attachments Creation
        /// <summary>
        /// Builds an attachment of the generated-document type, dated with the document's creation
        /// time, from an object created by the factory in the given context.
        /// </summary>
        private Attachment CreateAttachment(ObjectContext objectContext, PatientDocumentBatchGeneratedDocument document, BatchProcessDetail bpd)
        {
            var attachmentFactory = new AttachmentFactory(objectContext);
            var att = attachmentFactory.CreateObject();
            att.AttachmentTypeUid = SystemGuid.AttachmentTypeGeneratedDocument;
            att.FileDate = document.CreationTime;

            // Clinical documents are stored as the UTF-8 bytes of the detail's IntermediateXml,
            // and other documents as the bytes from DocumentAsBase64.
            var content = document.IsClinicalDocument ? Encoding.UTF8.GetBytes(bpd.IntermediateXml) : document.DocumentAsBase64();
            att.AttachmentContentSize = content.Length;
            att.RawAttachment.AttachmentContent = content;
            att.FileName = document.FullFileName;
            // Path.GetExtension gives, for example, ".pdf" for "report.pdf", and an empty string
            // when the name has no extension.
            att.FileExtension = System.IO.Path.GetExtension(document.FullFileName);
            att.AttachmentContentType = document.ContentType;

            // A non-empty FormattingModelUid goes to FormattingTemplateUid for ordinary documents
            // and to CDASectionUid for clinical ones. An empty one sets neither.
            if (document.FormattingModelUid != Guid.Empty && (!document.IsClinicalDocument)) //template associated
            {
                att.FormattingTemplateUid = document.FormattingModelUid;
            }
            if (document.FormattingModelUid != Guid.Empty && (document.IsClinicalDocument)) //section "template" associated
            {
                att.CDASectionUid = document.FormattingModelUid;
            }

            return att;
        }

        /// <summary>
        /// Creates an active group named after the document's DocumentName, then points the
        /// attachment at it by reading the group uid straight after CreateObject.
        /// </summary>
        private RelAttachmentGroup CreateAttachmentGroup(ObjectContext objectContext, PatientDocumentBatchGeneratedDocument document, Attachment attachment)
        {
            //Attachment Group
            var agFactory = new AttachmentGroupFactory(objectContext);
            var ag = agFactory.CreateObject();
            ag.Inactive = false;
            ag.Name = document.DocumentName;  //"CCDA", "GeneratedDocument"
            ag.AttachmentTypeUid = SystemGuid.AttachmentTypeGeneratedDocument;
            attachment.AttachmentGroupUid = ag.AttachmentGroupUid;
            //RelAttachmentGroup
            var rag = CreateRelAttachmentGroup(objectContext, document, ag);
            return rag;
        }

        /// <summary>
        /// The relation ties the new group to the patient through PersonUid.
        /// </summary>
        private RelAttachmentGroup CreateRelAttachmentGroup(ObjectContext objectContext, PatientDocumentBatchGeneratedDocument document, AttachmentGroup ag)
        {
            var ragFactory = new RelAttachmentGroupFactory(objectContext);
            var rag = ragFactory.CreateObject();
            rag.AttachmentGroupUid = ag.AttachmentGroupUid;
            rag.PersonUid = document.PatientUid;
            return rag;
        }

        /// <summary>
        /// Guid.Empty returns null without a lookup. Otherwise the result is whatever the factory
        /// finds, which may also be null.
        /// </summary>
        private BatchProcessDetail FindBatchProcessDetail(ObjectContext objectContext, Guid batchProcessDetailUid)
        {
            if (batchProcessDetailUid == Guid.Empty)
            {
                return null;
            }
            var bpdFactory = new BatchProcessDetailFactory(objectContext);         //BatchProcessDetail
            return bpdFactory.FindObject(batchProcessDetailUid);
        }


        #endregion Attachments Creation
    }
}
