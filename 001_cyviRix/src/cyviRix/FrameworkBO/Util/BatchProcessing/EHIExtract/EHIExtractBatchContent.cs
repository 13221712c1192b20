using System;

namespace cyviRix.FrameworkBO.Util.BatchProcessing.EHIExtract
{
    /// <summary>
    /// One patient's EHI export loaded for saving to file: its bytes, the file name and what describes them.
    /// </summary>
    public class EHIExtractBatchContent
    {
        public Guid BatchProcessDetailUid { get; set; }
        public Guid PatientUid { get; set; }
        public string PatientName { get; set; }
        public DateTime CreationTime { get; set; }
        public string FilePath { get; set; }
        public string FullFileName { get; set; }
        public string FileNameExtension { get; set; }
        public byte[] Content { get; set; }
        public Guid AttachmentUid { get; set; }
        public Guid AttachmentGroupUid { get; set; }
        public string AttachmentGroup { get; set; }
    }
}
