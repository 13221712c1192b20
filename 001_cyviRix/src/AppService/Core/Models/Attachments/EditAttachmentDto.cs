using System;

namespace AppService.Core.Models.Attachments
{
    public class EditAttachmentDto
    {
        public Guid AttachmentUid { get; set; }
        public object Data { get; set; }
    }
}
