namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Sends a practice message to patients through the portal, as a reply when ReplyMessageId is set.
    /// </summary>
    public class SendMessageToPatientRequest : VendorIdBase
    {
        public string VendorPracticeId { get; set; }
        public string VendorMessageId { get; set; }
        public string VendorUserId { get; set; }
        public string[] ToVendorPersonIdList { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool IsViewableByPatientOnly { get; set; }
        public bool IsClinicallyRelevant { get; set; }
        public IcSendMessageToPatientRequestReplyMessageId ReplyMessageId { get; set; }
    }

    /// <summary>
    /// The portal id of the message replied to, in its encrypted form.
    /// </summary>
    public class IcSendMessageToPatientRequestReplyMessageId
    {
        public string EncryptedValue { get; set; }
    }
}
