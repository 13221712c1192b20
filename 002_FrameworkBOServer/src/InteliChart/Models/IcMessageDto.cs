using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// A secure message as the portal exchanges it: ids, sender and recipients, subject, body and
    /// attachments.
    /// </summary>
    public class IcMessageDto
    {
        public IcMessageIdDto Id { get; set; }
        public IcMessageIdDto ReplyMessageId { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public DateTime? CreateDate { get; set; }
        public string PracticeOfInterestVendorId { get; set; }
        public string[] ToVendorUserList { get; set; }
        public string FromVendorPersonId { get; set; }
        public string OnBehalfOfVendorPersonId { get; set; }
        public string FromSenderName { get; set; }
        public bool IsOnlyViewableByPatient { get; set; }
        public IcMessageAttachment[] Attachments { get; set; } = Array.Empty<IcMessageAttachment>();
    }

    /// <summary>
    /// A portal message id, kept encrypted as the portal sends it.
    /// </summary>
    public class IcMessageIdDto
    {
        public string EncryptedValue { get; set; }
    }

    /// <summary>
    /// One attachment of a portal message, named by its encrypted id.
    /// </summary>
    public class IcMessageAttachment
    {
        public string EncryptedValue { get; set; }
    }
}
