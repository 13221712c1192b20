/*
 * Summarises one received facility-portal message for a list: patient, sub type, urgency,
 * completion state, creation date and unread count. MessageTypeId is a string, while
 * MessageSubTypeId is a Guid.
 */
using System;
using AppService.Core.Models.Attachments;

namespace AppService.Core.Models.FacilityPortal
{
    public class FpMessagesReceivedDto
    {
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// DateCompleted is nullable, and IsCompleted is a separate flag that this type does not
        /// keep in step with it.
        /// </summary>
        public DateTime? DateCompleted { get; set; }
        public string Header { get; set; }
        public bool IsCompleted { get; set; }
        public bool IsDanger { get; set; }
        public Guid MessageId { get; set; }
        public Guid MessageSubTypeId { get; set; }
        public string MessageTypeId { get; set; }
        public string PatientFirstName { get; set; }
        public Guid PatientId { get; set; }
        public string PatientLastName { get; set; }
        public int UnreadMessageCount { get; set; }
        public UrgencyDto Urgency { get; set; }
    }
}
