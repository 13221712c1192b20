/*
 * Records that no medications are known for a person, with its reported date and vendor links.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SavlanleRiationNoKnownDto : VendorIdBase
    {
        public string VendorMedicationId;
        public string ReportedDate;
        public string VendorPersonId;
        public string VendorProviderId;
        public string VendorEncounterId;
        public string VendorModifyDate;
        public string VendorPracticeId;
        /// <summary>
        /// Unlike the encounter DTOs, these patient properties have no JsonIgnore, so they are
        /// serialized.
        /// </summary>
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }
    }
}
