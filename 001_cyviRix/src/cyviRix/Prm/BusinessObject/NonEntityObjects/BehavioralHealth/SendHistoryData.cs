using System;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth
{
    /// <summary>One send of a message to a patient, as kept in the batch detail.</summary>
    public class SendHistoryData
    {
        public DateTime SendTime { get; set; }
        public FormattingTemplateId FormattingTemplateId { get; set; }
        public string DestinationType { get; set; }
        public bool SentAsEmail { get; set; }
        public bool SentAsText { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
        public string Status { get; set; }
        public bool IsSendingEnabled { get; set; }
        public string Subject { get; set; }
    }
}
