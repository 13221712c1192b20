using System;

namespace AppService.Core.Models.FND.Documents
{
    public class UDFAttachmentGroup
    {
        public Guid AttachmentGroupUid { get; set; }
        public Guid AttachmentTypeUid { get; set; }
    }
}
