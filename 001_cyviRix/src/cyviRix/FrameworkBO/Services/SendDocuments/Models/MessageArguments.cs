/*
 * Carries a send's subject and message text, both starting as empty strings rather than null.
 */
namespace cyviRix.FrameworkBO.Services.SendDocuments.Models {
    public class MessageArguments {
        public MessageArguments () {
            Subject = string.Empty;
            Message = string.Empty;
        }

        public string Subject { get; set; }
        public string Message { get; set; }
    }
}
