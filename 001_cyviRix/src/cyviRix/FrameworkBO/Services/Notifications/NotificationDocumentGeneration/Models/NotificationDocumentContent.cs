/*
 * Plain holder for a generated document's content as a string or bytes, plus its type and a
 * success flag with summary and details.
 */
namespace cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Models
{
    public class NotificationDocumentContent
    {
        public string ContentType { get; set; }
        public string ContentAsString { get; set; }
        public byte[] ContentAsByteArray { get; set; }
        public bool IsSuccess { get; set; }
        public string Summary { get; set; }
        public string Details { get; set; }
    }
}
