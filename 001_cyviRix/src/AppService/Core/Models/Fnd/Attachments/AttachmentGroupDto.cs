/*
 * Names an attachment group and lists its attachments under one Guid.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.Fnd.Attachments
{
    public class AttachmentGroupDto
    {
        public Guid AttachmentGroupId { get; set; }
        public List<FndAttachmentDto> Attachments { get; set; }
        public string Name { get; set; }
    }
}
