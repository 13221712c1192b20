using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// What downloading a message's attachments gave: how many, the group they were stored in, and
    /// the note text for the message.
    /// </summary>
    public class IcDownloadAttachmentResult
    {
        public int DownloadedAttachmentCount { get; set; }
        public Guid AttachmentGroupUid { get; set; }
        public Guid RelAttachmentGroupUid { get; set; }
        public string MessageNoteText { get; set; }
    }
}
