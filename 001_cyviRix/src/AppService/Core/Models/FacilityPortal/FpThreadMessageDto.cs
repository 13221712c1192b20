/*
 * Flattens one message of a thread into display strings: sender, assignee, patient, program,
 * provider, site, subject, body, and urgency name and colour, with a read flag and send time.
 * Subtype is typed object.
 */
using System;

namespace AppService.Core.Models.FacilityPortal
{
    public class FpThreadMessageDto
    {
        public string Assigned { get; set; }
        public string Attachment { get; set; }
        public string Body { get; set; }
        public string From { get; set; }
        public bool IsRead { get; set; }
        /// <summary>
        /// An int thread id, the same type as FacilityPortalMessage.MessageThreadId.
        /// </summary>
        public int MessageThreadId { get; set; }
        public string Patient { get; set; }
        public string PracticeProvider { get; set; }
        public string Program { get; set; }
        public DateTime? SendDateTime { get; set; }
        public string ServiceSite { get; set; }
        public string Subject { get; set; }
        public object Subtype { get; set; }
        public string Urgency { get; set; }
        public string UrgencyHtmlColor { get; set; }
    }
}
