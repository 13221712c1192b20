/*
 * Addresses for a secure message send, plus an IsTestActive flag.
 */
namespace cyviRix.FrameworkBO.Services.SendDocuments.Models
{
    public class SecureMessageArguments
    {
        public string ToEmailAddress { get; set; }

        public string FromEmailAddress { get; set; }

        public bool IsTestActive { get; set; }
    }
}
