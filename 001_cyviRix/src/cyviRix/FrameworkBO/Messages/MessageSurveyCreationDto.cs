/*
 * Plain data holder for creating a message for a person: sender, type and subtype, reason text,
 * urgency, an external id, a parent message and XML content.
 */
using System;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Messages
{
    public class MessageSurveyCreationDto
    {
        public Guid PersonUid { get; set; }

        public string SenderName { get; set; }

        public Guid SenderUid { get; set; }

        public Guid MessageSubTypeUid { get; set; }

        public Guid MessageTypeUid { get; set; }

        public String PatientReason { get; set; }

        /// <summary>
        /// Urgency starts as the Routine system value, so callers that never set it get Routine.
        /// </summary>
        public Guid MessageUrgencyUid { get; set; } = SystemGuid.MessageUrgency_Routine;

        public string ExternalMessageId { get; set; }

        public Guid ParentMessageUid { get; set; }

        public string ContentAsXml { get; set; }
    }
}
