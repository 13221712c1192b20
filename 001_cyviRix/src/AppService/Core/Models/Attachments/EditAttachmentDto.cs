/*
 * Names an attachment by Guid and carries its new data as a string.
 */
using System;

namespace AppService.Core.Models.Attachments
{
    public class EditAttachmentDto
    {
        public Guid AttachmentUid { get; set; }
        public string Data { get; set; }
    }
}
