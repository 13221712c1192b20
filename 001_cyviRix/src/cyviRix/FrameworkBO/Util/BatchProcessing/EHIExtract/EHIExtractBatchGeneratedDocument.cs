using System;

namespace cyviRix.FrameworkBO.Util.BatchProcessing.EHIExtract
{
    /// <summary>
    /// The export an EHI extract batch made for one patient, kept as the detail's DetailXml: whom it is for, when it
    /// was made, the folder it goes to, the chart zip attachment and its status.
    /// </summary>
    public class EHIExtractBatchGeneratedDocument
    {
        public DateTime CreationTime { get; set; }
        public Guid PatientUid { get; set; }
        public string PatientName { get; set; }
        public string FilePath { get; set; }
        public string DocumentStatus { get; set; }
        public Guid AttachmentUid { get; set; }
        public Guid AttachmentGroupUid { get; set; }
        public string AttachmentGroup { get; set; }
    }
}
