namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// The portal's answer to an attachment data request: file name, MIME type and content.
    /// </summary>
    public class AttachmentDataResponse : PollBaseResponse
    {
        public string Name { get; set; }
        public string MimeType { get; set; }
        public byte[] Data { get; set; }
    }
}
