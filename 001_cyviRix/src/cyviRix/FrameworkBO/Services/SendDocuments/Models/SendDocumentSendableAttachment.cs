/*
 * One attachment offered for sending, with its patient, visit, file name and extension, attachment
 * group, referral, and IsLinked and WasSent flags.
 */
using System;

namespace cyviRix.FrameworkBO.Services.SendDocuments.Models
{
    public class SendDocumentSendableAttachment
    {
        public Guid AttachmentUid { get; set; }

        public Guid PatientUid { get; set; }

        public Guid VisitUid { get; set; }

        public string FileName { get; set; }

        public string FileExtension { get; set; }

        public string AttachmentGroup { get; set; }

        public Guid AttachmentGroupUid { get; set; }

        public bool IsLinked { get; set; }

        public Guid PatientReferralUid { get; set; }

        public bool WasSent { get; set; }
    }
}
