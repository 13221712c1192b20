/*
 * Carries a reply's body, urgency and optional due date for the message whose id is given as a
 * string.
 */
using System;

namespace AppService.Core.Models.FacilityPortal
{
    public class FacilityPortalReplyMessageDto
    {
        public string Body { get; set; }
        public DateTime? DueDate { get; set; }
        public string MessageId { get; set; }
        public Guid UrgencyId { get; set; }
    }
}
