/*
 * One attachment: its Guid, its display name and its file name.
 */
using System;

namespace AppService.Core.Models.Fnd.Attachments
{
    public class FndAttachmentDto
    {
        public Guid AttachmentId { get; set; }
        public string FileName { get; set; }
        public string Name { get; set; }
    }
}
