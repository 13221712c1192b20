namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Sends a document's content and MIME type to the portal.
    /// </summary>
    public class SaveDocumentDataDto : VendorIdBase
    {
        public string VendorDocumentId { get; set; }
        public byte[] Data { get; set; }
        public string MimeType { get; set; }
    }
}
