using System;

namespace FrameworkBO.Util.DirectMail
{
    /// <summary>
    /// A file to send with a Direct message; structured documents (CCD/CDA) travel as they are.
    /// </summary>
    public class DirectMessageOutboundAttachment
    {
        public byte[] Content { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public bool IsStructuredDocument { get; set; }
        public Guid AttachmentUid { get; set; }
        public Guid PatientUid { get; set; }
        public Guid AttachmentTypeUid { get; set; }
    }
}
