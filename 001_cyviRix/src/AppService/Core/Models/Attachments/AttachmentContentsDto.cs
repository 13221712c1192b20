/*
 * Raw attachment bytes with the file name, extension and MIME type describing them.
 */
namespace AppService.Core.Models.Attachments
{
    public class AttachmentContentsDto
    {
        public byte[] Data { get; set; }
        public string Extension { get; set; }
        public string FileName { get; set; }
        public string MimeType { get; set; }
    }
}
