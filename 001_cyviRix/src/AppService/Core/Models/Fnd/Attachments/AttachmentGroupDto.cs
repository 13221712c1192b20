using System.Collections.Generic;

namespace AppService.Core.Models.Fnd.Attachments
{
    public class AttachmentGroupDto
    {
        public string AttachmentGroupId { get; set; }
        public List<Kno2Attachment> Attachments { get; set; }
        public string Name { get; set; }
    }
}
