using AppService.Caching;
using cyviRix.Framework;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.BatchProcessing;
using cyviRix.FrameworkBO.Util.BatchProcessing.EHIExtract;
using Leadtools;
using Leadtools.Codecs;
using Neo.Core;
using System;
using System.Linq;
using cyviRix.FrameworkBO.Util;
using FrameworkBO.Util.AttachmentOutput;
using PatientDocumentBatch = cyviRix.FrameworkBO.Util.BatchProcessing.PatientDocumentBatch;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.EHIExtract
{
    /// <summary>
    /// Loads one exported patient document per batch detail, fills in its file name and marks the
    /// document saved to file.
    /// </summary>
    public class EHIExtractBatchContentLoader
    {
        readonly IAttachmentOutputMakeReadyService _amrService;

        /// <summary>
        /// The default constructor uses the standard make-ready service; the other overload takes a
        /// substitute.
        /// </summary>
        public EHIExtractBatchContentLoader() : this(new AttachmentOutputMakeReadyService())
        {
        }

        public EHIExtractBatchContentLoader(IAttachmentOutputMakeReadyService amrService)
        {
            _amrService = amrService;
        }


        //#to-source-file-functions

        //## All To Files methods are called by the BatchProcessService to process the rich text documents in batch processes.
        public EHIExtractBatchContent GetEHIExtractForExportSync(IDBContext dbContext, Guid batchProcessDetailUid)
        {
            // The object context lives only for this call and is disposed once the content is
            // returned.
            using (var objectContext = dbContext.GetObjectContext("EHIExtractBatchContentLoader.GetEHIExtractForExport"))
            {
                return GetEHIExtractForExport(objectContext, batchProcessDetailUid);
            }
        }

        /// <summary>
        /// Gets the content of EHIExtract for export.
        /// </summary>
        /// <returns>The EHIExtract for export.</returns>
        /// <param name="objectContext">Object context.</param>
        /// <param name="batchProcessDetailUid">Batch process detail UID.</param>
        public EHIExtractBatchContent GetEHIExtractForExport(ObjectContext objectContext, Guid batchProcessDetailUid)
        {
            // Results always carry the detail uid, so a caller gets an object back even when the
            // detail or its xml is missing.
            EHIExtractBatchContent results = new EHIExtractBatchContent { BatchProcessDetailUid = batchProcessDetailUid };
            EHIExtractBatchGeneratedDocument generatedDocument = GetEHIExtractBatchProcessDocument(objectContext, batchProcessDetailUid);
            if (generatedDocument != null)
            {
                results.PatientName = generatedDocument.PatientName;
                results.CreationTime = generatedDocument.CreationTime;
                results.PatientUid = generatedDocument.PatientUid;
                results.AttachmentUid = generatedDocument.AttachmentUid;
                results.AttachmentGroupUid = generatedDocument.AttachmentGroupUid;
                results.AttachmentGroup = generatedDocument.AttachmentGroup;
                results.FilePath = generatedDocument.FilePath;
                // Content is loaded only when an attachment uid is present; a document without one
                // keeps null content and extension.
                if (results.AttachmentUid != Guid.Empty && results.Content == null)
                {
                    // The attachment is looked up twice, once for its extension and once for its
                    // bytes; a missing attachment gives null for both.
                    Attachment attachment = GetAttachment(objectContext, results.AttachmentUid);
                    results.Content = GetDocumentContentFromAttachment(objectContext, results.AttachmentUid);
                    results.FileNameExtension = attachment?.FileExtension;
                }
            }

            // When no document was found, the file name falls back to the empty patient uid string
            // and a null extension.
            if (string.IsNullOrEmpty(results.FullFileName))
            {
                // The patient name is used when present, otherwise the patient uid text, so the
                // file name is never built from an empty name.
                results.FullFileName = EHIExtractBatchRepository.CreateFileName(
                    !string.IsNullOrEmpty(results.PatientName) ? results.PatientName : results.PatientUid.ToString(),
                    results.CreationTime,
                    results.FileNameExtension,
                    "EHIExtract");
            }

            //update status
            var document = new EHIExtractBatchRepository().SetDocumentStatus(objectContext, batchProcessDetailUid, PatientDocumentBatch.DocumentStatuss.SavedToFile);
            return results;
        }

        //## These private methods are called by the EHIExtractBatchContentLoader to load data and process
        //## the rich text documents in batch processes.

        /// <summary>
        /// Gets the EHIExtract batch process document(s).  This method finds the document from the batch process detail,
        /// and returns a EHIExtractBatchProcessDocument documents object.  This method is only used for BatchProcesses of
        /// BatchProcessType.EHIExtract.
        /// </summary>
        /// <returns>The EHIExtract batch process document.</returns>
        /// <param name="objectContext">a Neo ObjectContext</param>
        /// <param name="batchProcessDetailUid">The Batch Process Detail guid</param>
        private EHIExtractBatchGeneratedDocument GetEHIExtractBatchProcessDocument(ObjectContext objectContext, Guid batchProcessDetailUid)
        {

            //Load the batch process detail, and get the document xml
            BatchProcessDetail batchProcessDetail = EHIExtractBatchRepository.FindBatchProcessDetail(objectContext, batchProcessDetailUid);
            // A missing detail returns null; the caller then builds a name with no document data.
            if (batchProcessDetail == null)
            {
                return null;
            }
            // Detail xml that exists but does not match the generated-document shape is left to
            // the serializer.
            EHIExtractBatchGeneratedDocument generatedDocument = XmlToEHIExtractBatchGeneratedDocument(batchProcessDetail.DetailXml);
            return generatedDocument;
        }
        /// <summary>
        /// Converts the Xml From a BatchProcessDetail Record into an EHIExtractBatchGeneratedDocument.
        /// </summary>
        /// <returns>The Xml To EH Iextract batch process document.</returns>
        /// <param name="xml">Xml.</param>
        private EHIExtractBatchGeneratedDocument XmlToEHIExtractBatchGeneratedDocument(string xml)
        {
            // Null or empty detail xml gives no document instead of a parse failure.
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            EHIExtractBatchGeneratedDocument results = XElementObjectSerializer.FromXmlString<EHIExtractBatchGeneratedDocument>(xml);

            return results;
        }

        /// <summary>
        /// Gets the document content from attachment.
        /// </summary>
        /// <returns>The document content from attachment.</returns>
        /// <param name="objectContext">Object context.</param>
        /// <param name="attachmentUid">Attachment UID.</param>
        private byte[] GetDocumentContentFromAttachment(ObjectContext objectContext, Guid attachmentUid)
        {
            // An empty uid returns null without querying attachments.
            if (attachmentUid == Guid.Empty)
            {
                return null;
            }

            AttachmentFactory factory = new AttachmentFactory(objectContext);
            Attachment attachment = factory.FindObject(attachmentUid);
            if(attachment != null)
            {
                // The attachment's stored bytes are returned as they are, without conversion.
                return attachment.AttachmentData;
            }
            return null;
        }

        /// <summary>
        /// Gets the attachment.
        /// </summary>
        /// <returns>The attachment.</returns>
        /// <param name="objectContext">Object context.</param>
        /// <param name="attachmentUid">Attachment UID.</param>
        private Attachment GetAttachment(ObjectContext objectContext, Guid attachmentUid)
        {
            // An empty uid returns null without querying attachments.
            if (attachmentUid == Guid.Empty)
            {
                return null;
            }

            AttachmentFactory factory = new AttachmentFactory(objectContext);
            Attachment attachment = factory.FindObject(attachmentUid);
            if (attachment != null)
            {
                return attachment;
            }
            return null;
        }
    }
}
