using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FacilityPortal
{
    public class CreateFacilityPortalMessageDto
    {
        public List<AppService.Core.Models.Fnd.Attachments.FndAttachmentDto> Attachments { get; set; }
        public string Body { get; set; }
        public DateTime? DueDate { get; set; }
        public Guid MessageSubTypeId { get; set; }
        public Guid PatientId { get; set; }
        public string Subject { get; set; }
        public object ToUserAndUserGroupIds { get; set; }
        public Guid UrgencyId { get; set; }
    }
}
