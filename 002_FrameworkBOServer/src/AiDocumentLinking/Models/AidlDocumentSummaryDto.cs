/*
 * Structured result of a document summary: a category with a confidence score, the patients
 * involved, recipient and sender, free text and flags. Recipient and Sender have the same four
 * fields but stay separate types.
 */
namespace FrameworkBO.Server.AiDocumentLinking.Models
{
    public class AidlDocumentSummaryDto
    {
        public string Category { get; set; }
        public int Confidence { get; set; }

        /// <summary>
        /// The arrays are not initialised and stay null unless filled.
        /// </summary>
        public Patient[] Patients { get; set; }
        public Recipient Recipient { get; set; }
        public Sender Sender { get; set; }

        public string SummaryText { get; set; }
        public bool HasMultiplePatients { get; set; }
        public bool HasMultipleDocuments { get; set; }
        public string[] AccessionNumbers { get; set; }
    }

    public class Recipient
    {
        public string Organization { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
    }

    public class Sender
    {
        public string Organization { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
    }

    public class Patient
    {
        public string MedicalRecordNumber { get; set; }
        /// <summary>
        /// Kept as a string, so no date format is enforced on the value.
        /// </summary>
        public string DateOfBirth { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Gender { get; set; }
    }
}
