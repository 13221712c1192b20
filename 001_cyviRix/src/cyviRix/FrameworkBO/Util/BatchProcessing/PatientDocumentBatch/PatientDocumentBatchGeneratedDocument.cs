using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using cyviRix.Framework.Xml;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.BatchProcessing.PatientDocumentBatch
{
    /// <summary>
    /// One document a patient-document batch generated, kept as the detail's DetailXml: what it is, whom it is
    /// for, its file name, its content (base64, until the attachment is made) and where it was attached.
    /// </summary>
    public class PatientDocumentBatchGeneratedDocument
    {
        public DateTime CreationTime { get; set; }
        public string DocumentName { get; set; }
        public Guid FormattingModelUid { get; set; }
        public string FormattingModelName { get; set; }
        public string FormattingModelRootObjectType { get; set; }
        public Guid PatientUid { get; set; }
        public string PatientName { get; set; }
        [XmlIgnore] public NeoDate VisitDate { get { return VisitDateValue; } set { VisitDateValue = value; } }
        [XmlElement("VisitDate")] public DateTime? VisitDateValue { get; set; }
        public Guid? VisitUid { get; set; }
        public bool IsVisitDocument { get; set; }
        public string FullFileName { get; set; }
        public string FileNameExtension { get; set; }
        public string ContentType { get; set; }
        public string MimeType { get; set; }
        public bool IsClinicalDocument { get; set; }
        public bool QualifiesAsClinicalSummary { get; set; }
        public string DocumentStatus { get; set; }
        public Guid AttachmentUid { get; set; }
        public Guid AttachmentGroupUid { get; set; }
        public string AttachmentGroup { get; set; }
        public string Document { get; set; }
        public PatientDocumentBatchDebugInformation Debug { get; set; } = new PatientDocumentBatchDebugInformation();

        /// <summary>The content as bytes (null when none is held).</summary>
        public byte[] DocumentAsBase64() { return string.IsNullOrEmpty(Document) ? null : Convert.FromBase64String(Document); }

        /// <summary>Holds the content, base64-encoded.</summary>
        public void DocumentAsBase64(byte[] content) { Document = content == null ? null : Convert.ToBase64String(content); }

        /// <summary>Once the attachment holds the content, the detail keeps only the reference.</summary>
        public void ClearDocumentOnAttachmentCreation() { Document = null; }

        public XElement ToXElement() { return XElementObjectSerializer.ToXElementWithoutNamespaces(this); }
    }

    /// <summary>How long the steps of making the document took.</summary>
    public class PatientDocumentBatchDebugInformation
    {
        public string ClincialDocumentCreationTimeElapsed { get; set; }
        public string PatientDocumentCreationTimeElapsed { get; set; }
        public string PdfCreationTimeElapsed { get; set; }
        public string TotalCreationTimeElapsed { get; set; }
    }
}
