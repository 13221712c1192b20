/*
 * Assembles a PatientDocumentBatchContent for one batch process detail, shaped for export,
 * printing, viewing or sending. Each public method loads the detail, deserializes its DetailXml
 * into a generated document and copies the patient, visit and attachment metadata. It then picks a
 * content source: the embedded document, the detail's IntermediateXml, a PDF converted from that
 * XML, or the stored attachment. The Sync overloads open an ObjectContext from an IDBContext and
 * dispose it after the call. Printing and viewing a clinical document with no embedded PDF
 * converts the XML and writes the PDF back into DetailXml with SaveChanges. Viewing also passes
 * the bytes through the injected make-ready service.
 */
using System;
using System.Text;
using cyviRix.Framework.Extensions;
using Neo.Core;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using FrameworkBO.Util.AttachmentOutput;
using cyviRix.FrameworkBO.Util.BatchProcessing.PatientDocumentBatch;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging;
using System.Diagnostics;

namespace FrameworkBO.BatchProcessHandlers.PatientDocuments
{
    public class PatientDocumentBatchContentLoader
    {
        /// <summary>
        /// Make-ready service used only by GetPatientDocumentForViewing to turn the document bytes
        /// into their final viewable form.
        /// </summary>
        private readonly IAttachmentOutputMakeReadyService _amrService;

        #region Constructors

        /// <summary>
        /// Default constructor that supplies a new AttachmentOutputMakeReadyService. The other
        /// overload lets a caller inject a different implementation.
        /// </summary>
        public PatientDocumentBatchContentLoader()
            : this(new AttachmentOutputMakeReadyService())
        {
        }

        public PatientDocumentBatchContentLoader(IAttachmentOutputMakeReadyService amrService)
        {
            _amrService = amrService;
        }

        #endregion Constructors

        #region Public

        /// <summary>
        /// Each Sync wrapper opens a named ObjectContext, delegates to the ObjectContext overload
        /// and disposes the context after the call returns.
        /// </summary>
        public PatientDocumentBatchContent GetPatientDocumentForExportSync(IDBContext dbContext, Guid batchProcessDetailUid)
        {
            using (var objectContext = dbContext.GetObjectContext("PatientDocumentBatchContentLoader.GetPatientDocumentForExport"))
            {
                return GetPatientDocumentForExport(objectContext, batchProcessDetailUid);
            }
        }

        public PatientDocumentBatchContent GetPatientDocumentForPrintingSync(IDBContext dbContext, Guid batchProcessDetailUid)
        {
            using (var objectContext = dbContext.GetObjectContext("PatientDocumentBatchContentLoader.GetPatientDocumentForPrinting"))
            {
                return GetPatientDocumentForPrinting(objectContext, batchProcessDetailUid);
            }
        }

        public PatientDocumentBatchContent GetPatientDocumentForSendDocumentsSync(IDBContext dbContext, Guid batchProcessDetailUid)
        {
            using (var objectContext = dbContext.GetObjectContext("PatientDocumentBatchContentLoader.GetPatientDocumentForSendDocumentsSync"))
            {
                return GetPatientDocumentForSendDocuments(objectContext, batchProcessDetailUid);
            }
        }

        /// <summary>
        /// Export keeps clinical documents as XML and everything else in its stored form. If the
        /// detail or its DetailXml is missing, only BatchProcessDetailUid and a fallback ".pdf"
        /// file name are set, and Content stays null.
        /// </summary>
        public PatientDocumentBatchContent GetPatientDocumentForExport(ObjectContext objectContext, Guid batchProcessDetailUid)
        {
            var pdbContent = new PatientDocumentBatchContent() { BatchProcessDetailUid = batchProcessDetailUid };
            var generatedDocument = GetPatientDocumentBatchProcessDocument(objectContext, batchProcessDetailUid);
            if (generatedDocument != null)
            {
                pdbContent.PatientName = generatedDocument.PatientName;
                pdbContent.CreationTime = generatedDocument.CreationTime;
                pdbContent.PatientUid = generatedDocument.PatientUid;
                pdbContent.VisitUid = generatedDocument.VisitUid.HasValue ? generatedDocument.VisitUid.Value : Guid.Empty;
                pdbContent.VisitDate = generatedDocument.VisitDate;
                pdbContent.IsClinicalDocument = generatedDocument.IsClinicalDocument;
                pdbContent.QualifiesAsClinicalSummary = generatedDocument.QualifiesAsClinicalSummary;
                pdbContent.ContentType = generatedDocument.ContentType;
                pdbContent.AttachmentUid = generatedDocument.AttachmentUid;
                pdbContent.AttachmentGroupUid = generatedDocument.AttachmentGroupUid;
                pdbContent.AttachmentGroup = generatedDocument.AttachmentGroup;

                if (pdbContent.IsClinicalDocument)
                {
                    pdbContent.RuleMeasureUid = SystemGuid.ListRuleMeasureCcdaCcdDocumentTypeUid;
                    // Clinical content comes from IntermediateXml as UTF-8 bytes, or else from the
                    // attachment. The file name is rebuilt with ".xml" and "CCDA", using the
                    // patient uid when the name is empty.
                    pdbContent.Content = GetDocumentAsXml(objectContext, batchProcessDetailUid, generatedDocument.AttachmentUid);
                    pdbContent.FullFileName = PatientDocumentBatchRepository.CreateFileName(!string.IsNullOrEmpty(pdbContent.PatientName) ? pdbContent.PatientName : generatedDocument.PatientUid.ToString(), pdbContent.CreationTime, ".xml", "CCDA");
                }
                else
                {
                    pdbContent.Content = GetDocumentAsBase64Pdf(generatedDocument);
                    pdbContent.FullFileName = generatedDocument.FullFileName;
                }

                // For clinical documents GetDocumentAsXml has already tried the attachment, so
                // this retry chiefly serves non-clinical documents with no embedded content.
                if (pdbContent.AttachmentUid != Guid.Empty && pdbContent.Content == null)       //Try to get the attachment, in case the content is not found with the above
                {
                    pdbContent.Content = GetDocumentContentFromAttachment(objectContext, pdbContent.AttachmentUid);
                }
            }

            // Any path that leaves the file name empty gets a ".pdf" "GeneratedDocument" name
            // built from the patient name, or from PatientUid when that is empty.
            if (string.IsNullOrEmpty(pdbContent.FullFileName))
            {
                pdbContent.FullFileName = PatientDocumentBatchRepository.CreateFileName(!string.IsNullOrEmpty(pdbContent.PatientName) ? pdbContent.PatientName : pdbContent.PatientUid.ToString(), pdbContent.CreationTime, ".pdf", "GeneratedDocument");
            }

            return pdbContent;
        }

        /// <summary>
        /// Printing always labels the content "PDF". A clinical document without an embedded PDF is
        /// converted from its XML and saved back. A non-clinical one falls back to its attachment.
        /// A clinical document never falls back to the attachment.
        /// </summary>
        public PatientDocumentBatchContent GetPatientDocumentForPrinting(ObjectContext objectContext, Guid batchProcessDetailUid)
        {
            var pdbContent = new PatientDocumentBatchContent()
            {
                BatchProcessDetailUid = batchProcessDetailUid
            };
            var generatedDocument = GetPatientDocumentBatchProcessDocument(objectContext, batchProcessDetailUid);
            if (generatedDocument != null)
            {
                pdbContent.ContentType = "PDF";
                pdbContent.FullFileName = generatedDocument.FullFileName;
                pdbContent.PatientName = generatedDocument.PatientName;
                pdbContent.CreationTime = generatedDocument.CreationTime;
                pdbContent.PatientUid = generatedDocument.PatientUid;
                pdbContent.VisitUid = generatedDocument.VisitUid.HasValue ? generatedDocument.VisitUid.Value : Guid.Empty;
                pdbContent.VisitDate = generatedDocument.VisitDate;
                pdbContent.IsClinicalDocument = generatedDocument.IsClinicalDocument;
                pdbContent.QualifiesAsClinicalSummary = generatedDocument.QualifiesAsClinicalSummary;
                pdbContent.AttachmentUid = generatedDocument.AttachmentUid;
                pdbContent.AttachmentGroupUid = generatedDocument.AttachmentGroupUid;
                pdbContent.AttachmentGroup = generatedDocument.AttachmentGroup;

                pdbContent.Content = GetDocumentAsBase64Pdf(generatedDocument);
                if (pdbContent.IsClinicalDocument)
                {
                    if (pdbContent.Content == null)                 //For clinicaldocuments, the xml needs to be transformed to pdf, if pdf is not already inside the detailxml
                    {
                        pdbContent.Content = GetClinicalDocumentAsBase64Pdf(objectContext, generatedDocument, batchProcessDetailUid);
                        // This writes the new PDF and the conversion timing into DetailXml and
                        // calls SaveChanges, so printing changes stored data the first time it
                        // converts a document.
                        SaveClinicalDocumentAsPdf(objectContext, pdbContent.Content, generatedDocument, batchProcessDetailUid);
                    }
                }
                else if (pdbContent.AttachmentUid != Guid.Empty && pdbContent.Content == null)       //Try to get the attachment, in case the content is not found with the above
                {
                    pdbContent.Content = GetDocumentContentFromAttachment(objectContext, pdbContent.AttachmentUid);
                }
            }

            if (string.IsNullOrEmpty(pdbContent.FullFileName))
            {
                pdbContent.FullFileName = PatientDocumentBatchRepository.CreateFileName(
                    !string.IsNullOrEmpty(pdbContent.PatientName) ? pdbContent. PatientName : pdbContent.PatientUid.ToString(), pdbContent.CreationTime, ".pdf", "GeneratedDocument");
            }

            return pdbContent;
        }

        /// <summary>
        /// Same content selection as printing, followed by the make-ready step. Unlike export and
        /// printing, no fallback file name is built, so an unknown detail returns content with only
        /// BatchProcessDetailUid set.
        /// </summary>
        public PatientDocumentBatchContent GetPatientDocumentForViewing(ObjectContext objectContext, Guid batchProcessDetailUid, string userName)
        {
            string documentFilename = null;
            var pdbContent = new PatientDocumentBatchContent()
            {
                BatchProcessDetailUid = batchProcessDetailUid
            };

            var generatedDocument = GetPatientDocumentBatchProcessDocument(objectContext, batchProcessDetailUid);
            if (generatedDocument != null)
            {
                documentFilename = generatedDocument.FullFileName;
                pdbContent.ContentType = "PDF";
                pdbContent.FullFileName = generatedDocument.FullFileName;
                pdbContent.PatientName = generatedDocument.PatientName;
                pdbContent.CreationTime = generatedDocument.CreationTime;
                pdbContent.PatientUid = generatedDocument.PatientUid;
                pdbContent.VisitUid = generatedDocument.VisitUid.HasValue ? generatedDocument.VisitUid.Value : Guid.Empty;
                pdbContent.VisitDate = generatedDocument.VisitDate;
                pdbContent.IsClinicalDocument = generatedDocument.IsClinicalDocument;
                pdbContent.QualifiesAsClinicalSummary = generatedDocument.QualifiesAsClinicalSummary;
                pdbContent.AttachmentUid = generatedDocument.AttachmentUid;
                pdbContent.AttachmentGroupUid = generatedDocument.AttachmentGroupUid;
                pdbContent.AttachmentGroup = generatedDocument.AttachmentGroup;

                pdbContent.Content = GetDocumentAsBase64Pdf(generatedDocument);
                if (pdbContent.IsClinicalDocument)
                {
                    if (pdbContent.Content == null)                 //For clinicaldocuments, the xml needs to be transformed to pdf, if pdf is not already inside the detailxml
                    {
                        pdbContent.Content = GetClinicalDocumentAsBase64Pdf(objectContext, generatedDocument, batchProcessDetailUid);
                        SaveClinicalDocumentAsPdf(objectContext, pdbContent.Content, generatedDocument, batchProcessDetailUid);
                    }
                    // For example "summary.xml" becomes "summary.pdf". Only the name passed to
                    // MakeReady changes; pdbContent.FullFileName keeps the original.
                    documentFilename = System.IO.Path.ChangeExtension(generatedDocument.FullFileName, ".pdf");      //The file name need to be have .pdf if it will be a singlepdf
                }
                else if (pdbContent.AttachmentUid != Guid.Empty && pdbContent.Content == null)       //Try to get the attachment, in case the content is not found with the above
                {
                    pdbContent.Content = GetDocumentContentFromAttachment(objectContext, pdbContent.AttachmentUid);
                }

                // Make-ready runs only when some content was found, and PatientHeaderIncluded is
                // set only in that case.
                if (pdbContent.Content != null)
                {
                    // The service gets the patient, the adjusted file name, the raw bytes, the
                    // viewing user and the visit date. Its AttachmentBytes replace the content.
                    var attachmentMerged = _amrService.MakeReady(objectContext, pdbContent.PatientUid, documentFilename, pdbContent.Content, userName, pdbContent.VisitDate);
                    pdbContent.Content = attachmentMerged.AttachmentBytes;
                    pdbContent.PatientHeaderIncluded = true;
                }
            }
            return pdbContent;
        }

        /// <summary>
        /// Sending copies metadata only, including FileNameExtension, which the other methods leave
        /// unset. Content is never loaded, and clinical documents are tagged with the CCDA rule
        /// measure.
        /// </summary>
        public PatientDocumentBatchContent GetPatientDocumentForSendDocuments(ObjectContext objectContext, Guid batchProcessDetailUid)
        {
            var pdbContent = new PatientDocumentBatchContent() { BatchProcessDetailUid = batchProcessDetailUid };
            var generatedDocument = GetPatientDocumentBatchProcessDocument(objectContext, batchProcessDetailUid);
            if (generatedDocument != null)
            {
                pdbContent.AttachmentUid = generatedDocument.AttachmentUid;
                pdbContent.AttachmentGroup = generatedDocument.AttachmentGroup;
                pdbContent.AttachmentGroupUid = generatedDocument.AttachmentGroupUid;
                pdbContent.PatientName = generatedDocument.PatientName;
                pdbContent.CreationTime = generatedDocument.CreationTime;
                pdbContent.PatientUid = generatedDocument.PatientUid;
                pdbContent.VisitUid = generatedDocument.VisitUid.HasValue ? generatedDocument.VisitUid.Value : Guid.Empty;
                pdbContent.VisitDate = generatedDocument.VisitDate;
                pdbContent.IsClinicalDocument = generatedDocument.IsClinicalDocument;
                pdbContent.QualifiesAsClinicalSummary = generatedDocument.QualifiesAsClinicalSummary;
                pdbContent.FullFileName = generatedDocument.FullFileName;
                pdbContent.FileNameExtension = generatedDocument.FileNameExtension;
                pdbContent.ContentType = generatedDocument.ContentType;

                if (pdbContent.IsClinicalDocument)
                {
                    pdbContent.RuleMeasureUid = SystemGuid.ListRuleMeasureCcdaCcdDocumentTypeUid;
                }
            }
            return pdbContent;
        }

        public PatientDocumentBatchContent GetPatientDocumentForViewer(ObjectContext objectContext, Guid batchProcessDetailUid)
        {
            throw new NotImplementedException("GetPatientDocumentForViewer not implemented.");
        }

        public PatientDocumentBatchContent GetPatientDocumentForViewerSync(IDBContext dbContext, Guid batchProcessDetailUid)
        {
            using (var objectContext = dbContext.GetObjectContext("PatientDocumentBatchContentLoader.GetPatientDocumentForViewer"))
            {
                return GetPatientDocumentForViewer(objectContext, batchProcessDetailUid);
            }
        }
        #endregion Public

        #region Private
        /// <summary>
        /// Prefers the detail's IntermediateXml as UTF-8 bytes. If that is empty it reads the
        /// attachment, and it returns null when the attachment uid is Guid.Empty.
        /// </summary>
        private byte[] GetDocumentAsXml(ObjectContext objectContext, Guid batchProcessDetailUid, Guid attachmentUid)
        {
            var tmpBpd = PatientDocumentBatchRepository.FindBatchProcessDetail(objectContext, batchProcessDetailUid);
            var xml = tmpBpd.IntermediateXml;

            if (!string.IsNullOrEmpty(xml))
            {
                return Encoding.UTF8.GetBytes(xml);
            }
            if (attachmentUid == Guid.Empty)
            {
                return null;
            }
            return GetDocumentContentFromAttachment(objectContext, attachmentUid);
        }

        /// <summary>
        /// Returns IntermediateXml unchanged, which may be null or empty. It is the input to the
        /// PDF conversion.
        /// </summary>
        private string GetDocumentAsXmlString(ObjectContext objectContext, Guid batchProcessDetailUid)
        {
            var tmpBpd = PatientDocumentBatchRepository.FindBatchProcessDetail(objectContext, batchProcessDetailUid);
            var xml = tmpBpd.IntermediateXml;
            return xml;
        }

        /// <summary>
        /// Returns null when the detail is not found or its DetailXml is empty.
        /// </summary>
        private PatientDocumentBatchGeneratedDocument GetPatientDocumentBatchProcessDocument(ObjectContext objectContext, Guid batchProcessDetailUid)
        {
            var bpd = PatientDocumentBatchRepository.FindBatchProcessDetail(objectContext, batchProcessDetailUid);
            if (bpd == null)
            {
                return null;
            }

            var pdbgd= XmlToPatientDocumentBatchGeneratedDocument(bpd.DetailXml);
            return pdbgd;
        }

        /// <summary>
        /// Returns the document bytes embedded in DetailXml, which callers treat as missing when
        /// null.
        /// </summary>
        private byte[] GetDocumentAsBase64Pdf(PatientDocumentBatchGeneratedDocument generatedDocument)
        {
            return generatedDocument.DocumentAsBase64();
        }

        /// <summary>
        /// Null or empty XML returns null instead of reaching FromXmlString.
        /// </summary>
        private PatientDocumentBatchGeneratedDocument XmlToPatientDocumentBatchGeneratedDocument(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            var document= xml.FromXmlString<PatientDocumentBatchGeneratedDocument>();
            return document;
        }

        /// <summary>
        /// Times the XML-to-PDF conversion and records the elapsed TimeSpan text on the document's
        /// Debug data, for example "00:00:01.2500000". SaveClinicalDocumentAsPdf then saves that
        /// text along with the PDF.
        /// </summary>
        private byte[] GetClinicalDocumentAsBase64Pdf(ObjectContext objectContext, PatientDocumentBatchGeneratedDocument pdbgd, Guid batchProcessDetailUid)
        {
            var sw = new Stopwatch();
            sw.Start();
            var xml = GetDocumentAsXmlString(objectContext, batchProcessDetailUid);
            var pdfContent = new ClinicalDocumentPdfConverter().ConvertToPdf(objectContext, xml);
            sw.Stop();
            pdbgd.Debug.PdfCreationTimeElapsed = sw.Elapsed.ToString();
            return pdfContent;
        }

        /// <summary>
        /// Returns the stored bytes of the attachment, or null for Guid.Empty or an attachment that
        /// does not exist.
        /// </summary>
        private byte[] GetDocumentContentFromAttachment(ObjectContext objectContext, Guid attachmentUid)
        {
            if (attachmentUid == Guid.Empty)
            {
                return null;
            }

            var attachmentFactory = new AttachmentFactory(objectContext);
            var attachment = attachmentFactory.FindObject(attachmentUid);
            if (attachment != null)
            {
                return attachment.AttachmentData;
            }
            return null;
        }

        /// <summary>
        /// Places the converted PDF bytes into the document through the DocumentAsBase64 overload
        /// that takes bytes, then persists the document into DetailXml.
        /// </summary>
        private void SaveClinicalDocumentAsPdf(ObjectContext objectContext, byte[] base64Pdf, PatientDocumentBatchGeneratedDocument pdbgd, Guid batchProcessDetailUid)
        {
            pdbgd.DocumentAsBase64(base64Pdf);
            SaveGeneratedDocumentAsDetailXml(objectContext, batchProcessDetailUid, pdbgd);
        }

        /// <summary>
        /// Null serialization saves nothing. Otherwise the detail is loaded again in the same
        /// context, DetailXml is replaced and every pending change in that context is saved.
        /// </summary>
        private void SaveGeneratedDocumentAsDetailXml(ObjectContext objectContext, Guid batchProcessDetailUid, PatientDocumentBatchGeneratedDocument generatedDocument)
        {
            //re-save the file xml with the pdf in it
            var detailXml = generatedDocument.ToXElement();
            if (detailXml == null)
            {
                return;
            }

            BatchProcessDetail bpd = PatientDocumentBatchRepository.FindBatchProcessDetail(objectContext, batchProcessDetailUid);
            bpd.DetailXml = detailXml.ToString();
            objectContext.SaveChanges();
        }

        #endregion Private
    }
}
