/*
 * Adds attachments, body parts, state and description to the header fields inherited from
 * ResponseMessages.
 */
using System.Collections.Generic;

namespace FrameworkBO.Util.DirectMail.Nitor
{
    public class ResponseMessageBody : ResponseMessages
    {
        public List<ResponseAttachmentInfo> attachment { get; set; }
        public List<ResponseBodyContent> body { get; set; }
        public string description { get; set; }
        public string state { get; set; }
    }
}
