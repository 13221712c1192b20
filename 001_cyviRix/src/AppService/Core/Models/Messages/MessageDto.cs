/*
 * One message as listed for a user: header, type, subtype, status, urgency, due date and the
 * patient it concerns.
 */
using System;

namespace AppService.Core.Models.Messages
{
    public class MessageDto
    {
        public DateTime CreatedDateTime { get; set; }
        public DateTime DueDate { get; set; }
        public string EDDResultStatus { get; set; }
        public string Header { get; set; }
        /// <summary>
        /// Id, TypeId, SubTypeId and UrgencyId are strings, while PatientId, Urgency and
        /// LastReadByUid are Guids.
        /// </summary>
        public string Id { get; set; }
        public bool IsCompleted { get; set; }
        /// <summary>
        /// Stored as given; nothing here computes it from DueDate.
        /// </summary>
        public bool IsOverDue { get; set; }
        public bool IsStrikeOut { get; set; }
        public Guid LastReadByUid { get; set; }
        public string MRN { get; set; }
        public DateTime? PatientBirthDate { get; set; }
        public string PatientGenderANSICode { get; set; }
        public Guid PatientId { get; set; }
        public string PatientName { get; set; }
        public string Result { get; set; }
        public string Status { get; set; }
        public string SubType { get; set; }
        public string SubTypeId { get; set; }
        public string Type { get; set; }
        public string TypeId { get; set; }
        public Guid Urgency { get; set; }
        /// <summary>
        /// Typed object, so any value serializes through it.
        /// </summary>
        public object UrgencyColor { get; set; }
        public string UrgencyId { get; set; }
    }
}
