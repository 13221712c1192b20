using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// What an attachment approval message is created from: patient, type and subtype, the
    /// attachment group and the note text.
    /// </summary>
    public class AttachmentApprovalMessageCreationDto
    {
        public Guid PersonUid { get; set; }
        public Guid MessageTypeUid { get; set; }
        public Guid MessageSubTypeUid { get; set; }
        public Guid MessageUrgencyUid { get; set; }
        public Guid RelAttachmentGroupUid { get; set; }
        public string ExternalMessageId { get; set; }
        public string Content { get; set; }
        public string MessageNoteText { get; set; }
    }
}
