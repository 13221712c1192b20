using System;

namespace AppService.Core.Models.Fnd.Attachments
{
    public class AttachmentGroupDto
    {
        public Guid AttachmentGroupId { get; set; }
        public object Attachments { get; set; }
        public string Name { get; set; }
    }
}
