using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Asks the portal for one attachment of a message, for the person it belongs to.
    /// </summary>
    public class IcGetAttachmentDataRequest
    {
        public string MessageId { get; set; }
        public string AttachmentId { get; set; }
        public Guid PersonId { get; set; }
    }

    /// <summary>
    /// The request's ids and what the portal answered; AttachmentDataResponse is there from the start.
    /// </summary>
    public class IcGetAttachmentDataResponse
    {
        public string MessageId { get; set; }
        public string AttachmentId { get; set; }
        public Guid PersonId { get; set; }
        public string ErrorDetails { get; set; }
        public AttachmentDataResponse AttachmentDataResponse { get; set; } = new AttachmentDataResponse();
    }

    /// <summary>
    /// Asks the portal for an attachment's data by message and attachment id.
    /// </summary>
    public class EmrAttachmentDataRequest : VendorIdBase
    {
        public SecureId MessageId { get; set; }
        public SecureId AttachmentId { get; set; }
    }
}
