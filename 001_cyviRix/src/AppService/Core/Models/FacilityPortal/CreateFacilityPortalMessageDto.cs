using System;

namespace AppService.Core.Models.FacilityPortal
{
    public class CreateFacilityPortalMessageDto
    {
        public object Attachments { get; set; }
        public string Body { get; set; }
        public string DueDate { get; set; }
        public Guid MessageSubTypeId { get; set; }
        public Guid PatientId { get; set; }
        public string Subject { get; set; }
        public object ToUserAndUserGroupIds { get; set; }
        public Guid UrgencyId { get; set; }
    }
}
