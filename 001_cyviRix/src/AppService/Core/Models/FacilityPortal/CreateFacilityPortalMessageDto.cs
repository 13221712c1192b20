using System;
using System.Collections.Generic;
using AppService.Core.Models.Fnd.Attachments;

namespace AppService.Core.Models.FacilityPortal
{
    public class CreateFacilityPortalMessageDto
    {
        public List<FndAttachmentDto> Attachments { get; set; }
        public string Body { get; set; }
        public DateTime? DueDate { get; set; }
        public Guid MessageSubTypeId { get; set; }
        public Guid PatientId { get; set; }
        public string Subject { get; set; }
        public object ToUserAndUserGroupIds { get; set; }
        public Guid UrgencyId { get; set; }
    }
}
