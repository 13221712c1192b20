/*
 * Holds one run's document-linking counters: tokens used, documents and pages processed, messages
 * created, and a tally for each failure reason, plus licensing and enablement flags.
 */
namespace FrameworkBO.Server.AiDocumentLinking.Models
{
    public class AidlDocumentStatsDto
    {
        /// <summary>
        /// Created with the object, so callers can add token counts without checking for null.
        /// </summary>
        public AidlTokenStats TokenStats { get; set; } = new();
        public int AttachmentGroupCreationFailed { get; set; }
        public int ConfidenceLevelTooLow { get; set; }
        public int LinkingFailures { get; set; }
        public int NoCategory { get; set; }
        public int NoPatient { get; set; }
        /// <summary>
        /// AidlRecipientService increments this when the recipient named in the AI summary does not
        /// match exactly one user. It does this before falling back to the patient's provider.
        /// </summary>
        public int NoRecipientFromAI { get; set; }
        public int NoRecipientAtAll { get; set; }
        public int NoSummary { get; set; }
        public int ProcessingTime { get; set; }
        public int PageCount { get; set; }
        public int MessagesCreated { get; set; }
        public int DocumentsProcessed { get; set; }
        public bool NotLicensed { get; set; }
        public int TooManyRequests { get; set; }
        public bool NotEnabled { get; set; }
    }
}
