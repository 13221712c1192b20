/*
 * Plain settable properties with no checks. Content holds the document's bytes; FullFileName,
 * FileNameExtension and ContentType describe them. The Guids link the document to its batch
 * detail, patient, visit, rule measure and attachment. Unset Guids stay Guid.Empty and Content
 * stays null. VisitDate is a NeoDate, while CreationTime is a DateTime.
 */
using System;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.BatchProcessing.PatientDocumentBatch
{
    /// <summary>
    /// A generated patient document loaded for export, printing, sending or viewing: its bytes and what
    /// describes them.
    /// </summary>
    public class PatientDocumentBatchContent
    {
        public Guid BatchProcessDetailUid { get; set; }
        public Guid PatientUid { get; set; }
        public string PatientName { get; set; }
        public Guid VisitUid { get; set; }
        public NeoDate VisitDate { get; set; }
        public DateTime CreationTime { get; set; }
        public string FullFileName { get; set; }
        public string FileNameExtension { get; set; }
        public string ContentType { get; set; }
        public byte[] Content { get; set; }
        public bool IsClinicalDocument { get; set; }
        public bool QualifiesAsClinicalSummary { get; set; }
        public bool PatientHeaderIncluded { get; set; }
        public Guid RuleMeasureUid { get; set; }
        public Guid AttachmentUid { get; set; }
        public Guid AttachmentGroupUid { get; set; }
        public string AttachmentGroup { get; set; }
    }
}
