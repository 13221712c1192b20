/*
 * Holds four Guid identifiers for a message, a patient and two attachment groups; all default to
 * Guid.Empty.
 */
using System;

namespace FrameworkBO.Server.AiDocumentLinking.Models
{
    public class AidMessageMetaData
    {
        public Guid MessageUid { get; set; }
        public Guid PatientUid { get; set; }
        public Guid AttachmentGroupUid { get; set; }
        public Guid RelAttachmentGroupUid { get; set; }
    }
}
