/*
 * Carries what is needed to create a facility-portal message about one patient: subject, body,
 * optional due date, sub type, urgency, attachments and recipients.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FacilityPortal
{
    public class CreateFacilityPortalMessageDto
    {
        public List<AppService.Core.Models.Attachments.AttachmentContentsDto> Attachments { get; set; }
        public string Body { get; set; }
        public DateTime? DueDate { get; set; }
        public Guid MessageSubTypeId { get; set; }
        public Guid PatientId { get; set; }
        public string Subject { get; set; }
        /// <summary>
        /// One list mixes user ids and user group ids, and nothing here marks which is which.
        /// </summary>
        public IEnumerable<Guid> ToUserAndUserGroupIds { get; set; }
        public Guid UrgencyId { get; set; }
    }
}
