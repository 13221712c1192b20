/*
 * Describes one attachment of a retrieved message by ID, file name and MIME type.
 */
namespace FrameworkBO.Util.DirectMail.Nitor
{
    public class ResponseAttachmentInfo
    {
        public string attachmentID { get; set; }
        public string filename { get; set; }
        public string mimeType { get; set; }
    }
}
