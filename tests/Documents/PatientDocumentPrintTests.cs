/*
 * Checks two uses of a batch-made C-CDA kept on a BatchProcessDetail. Printing goes through
 * PatientDocumentBatchContentLoader, which returns PDF content and writes it back into the
 * detail's DetailXml. Attaching goes through PatientDocumentActions.CreateAttachments, which turns
 * the selected details into generated-document attachments and updates their DetailXml. Both read
 * the C-CDA from IntermediateXml and the description from a serialized
 * PatientDocumentBatchGeneratedDocument.
 */
using System;
using System.IO;
using System.Text;
using cyviRix.Framework.Context;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Util.BatchProcessing.PatientDocumentBatch;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.BatchProcessHandlers.PatientDocuments;
using FrameworkBO.FormattingTemplates;
using FrameworkBO.Host;
using Neo.Core;
using TXTextControl;
using Xunit;

namespace FrameworkBO.Tests.Documents
{
    [Collection("Start")]
    public class PatientDocumentPrintTests
    {
        // A C-CDA made by the batch is printed as a PDF: the document type's style sheet (the C-CDA rule measure's
        // Cat1_Xsl) turns it into HTML, the text control saves that as PDF, and the PDF is kept in the detail.
        [Fact]
        public void MadeClinicalDocumentIsPrintedThroughItsStyleSheetAndThePdfKept()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // The rule measure is created under the fixed C-CDA document type uid. Its style
                // sheet copies only the document title into a paragraph, so finding that title in
                // the PDF shows the sheet was applied.
                new ListRuleMeasureFactory(context).CreateObject(SystemGuid.ListRuleMeasureCcdaCcdDocumentTypeUid).Cat1_Xsl =
                    "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\" xmlns:cda=\"urn:hl7-org:v3\">" +
                    "<xsl:template match=\"/\"><html><body><p><xsl:value-of select=\"cda:ClinicalDocument/cda:title\"/></p></body></html></xsl:template>" +
                    "</xsl:stylesheet>";
                BatchProcessDetail detail = new BatchProcessDetailFactory(context).CreateObject();
                detail.IntermediateXml = "<ClinicalDocument xmlns=\"urn:hl7-org:v3\"><title>Summary of care for Ada Lovelace</title></ClinicalDocument>";
                // Only the patient name and the clinical-document flag are set in the description.
                detail.DetailXml = new PatientDocumentBatchGeneratedDocument { PatientName = "Lovelace, Ada", IsClinicalDocument = true }.ToXElement().ToString();
                context.SaveChanges();

                PatientDocumentBatchContent content = new PatientDocumentBatchContentLoader()
                    .GetPatientDocumentForPrintingSync(new DBContext("127.0.0.1", "cyviRix"), detail.BatchProcessDetailUid);

                // ContentType is the string PDF.
                Assert.Equal("PDF", content.ContentType);
                using (var pdf = new PrmServerTextControl())
                {
                    // The PDF is loaded back into a text control so its text can be searched.
                    pdf.Load(content.Content, BinaryStreamType.AdobePDF);
                    Assert.Contains("Summary of care for Ada Lovelace", pdf.Text);
                }
                // A new context reads the detail as it was stored after printing.
                string kept = new BatchProcessDetailFactory(new ObjectContext()).FindObject(detail.BatchProcessDetailUid).DetailXml;
                // DocumentAsBase64 on the deserialized description yields the same bytes as the
                // returned content.
                Assert.Equal(content.Content, kept.FromXmlString<PatientDocumentBatchGeneratedDocument>().DocumentAsBase64());
            }
        }

        // Attaching made C-CDAs (the batch page's action): each selected detail's C-CDA becomes a generated-document
        // attachment in a group of the patient's, the detail records it, and attaching again makes no second one.
        [Fact]
        public void MadeClinicalDocumentIsAttachedToThePatientOnce()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                const string ccda = "<ClinicalDocument xmlns=\"urn:hl7-org:v3\"><title>Summary of care</title></ClinicalDocument>";
                Guid patient = Guid.NewGuid();
                BatchProcessDetail detail = new BatchProcessDetailFactory(context).CreateObject();
                detail.IntermediateXml = ccda;
                // DocumentName and FullFileName feed the attachment group name and the
                // attachment's extension checked below.
                detail.DetailXml = new PatientDocumentBatchGeneratedDocument { PatientUid = patient, PatientName = "Lovelace, Ada", DocumentName = "CCDA", FullFileName = "Lovelace, Ada_CCDA.xml", IsClinicalDocument = true }.ToXElement().ToString();
                context.SaveChanges();
                var actions = new PatientDocumentActions();

                // Two passes, each in its own saved context; the second pass checks that a detail
                // already attached makes no new attachment.
                for (int run = 0; run < 2; run++)
                {
                    var work = new ObjectContext();
                    Assert.True(actions.CreateAttachments(work, new[] { detail.BatchProcessDetailUid }).IsSuccess);
                    work.SaveChanges();
                }

                var after = new ObjectContext();
                var made = new BatchProcessDetailFactory(after).FindObject(detail.BatchProcessDetailUid).DetailXml.FromXmlString<PatientDocumentBatchGeneratedDocument>();
                // The detail's status records that its attachment exists.
                Assert.Equal(DocumentStatuss.AttachmentCreated.ToString(), made.DocumentStatus);
                // Exactly one generated-document attachment exists after both passes, and the
                // detail holds its uid.
                Attachment attachment = Assert.Single(new AttachmentFactory(after).Find("AttachmentTypeUid = {0}", SystemGuid.AttachmentTypeGeneratedDocument));
                Assert.Equal(made.AttachmentUid, attachment.AttachmentUid);
                Assert.Equal(ccda, Encoding.ASCII.GetString(attachment.RawAttachment.AttachmentContent));
                Assert.Equal(".xml", attachment.FileExtension);
                // The patient uid from the description becomes the group relation's PersonUid.
                Assert.Equal(patient, new RelAttachmentGroupFactory(after).FindFirst("AttachmentGroupUid = {0}", attachment.AttachmentGroupUid).PersonUid);
                Assert.Equal("CCDA", made.AttachmentGroup);
            }
        }
    }
}
