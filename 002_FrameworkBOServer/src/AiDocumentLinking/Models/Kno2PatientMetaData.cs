/*
 * Holds the name, MRN and id of the patient resolved for a message, with a flag for whether that
 * patient is valid.
 */
namespace FrameworkBO.Server.AiDocumentLinking.Models
{
    public class Kno2PatientMetaData
    {
        public string? PatientFirstName { get; set; }
        public string? PatientLastName { get; set; }
        public string? PatientMRN { get; set; }
        public Guid PatientUid { get; set; }
        public bool IsValidPatient { get; set; }
    }
}
