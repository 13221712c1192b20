/*
 * Medication payload. It holds vendor links to person, provider, encounter and practice, with NDC,
 * RxNorm and route codes. Prescription details such as sig, dosage, quantity and refills are all
 * strings, along with brand and generic names.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SavlanleRiationDto : VendorIdBase
    {
        public string VendorMedicationId { get; set; }
        public string VendorPersonId { get; set; }
        public string VendorProviderId { get; set; }
        public string VendorEncounterId { get; set; }
        public string VendorPracticeId { get; set; }

        public string NDCCode { get; set; }
        public string StartDate { get; set; }
        public string StopDate { get; set; } // nullable

        public string Sig { get; set; }
        public string Dosage { get; set; }
        public string Quantity { get; set; }
        public string Refills { get; set; }
        public string RefillInstructions { get; set; }

        public string BrandName { get; set; }
        public string GenericName { get; set; }
        /// <summary>
        /// Plain bool, so it is false when not set; the same applies to IsPrescribedElsewhere.
        /// </summary>
        public bool CanBeGeneric { get; set; }

        public string PrescribedBy { get; set; }
        public string RxNormCode { get; set; }
        public string NCIRouteCode { get; set; }

        /// <summary>
        /// MedicationType value, taking the enum's default when not set.
        /// </summary>
        public MedicationType Type { get; set; }

        public bool IsPrescribedElsewhere { get; set; }

        public string VendorModifyDate { get; set; }
    }
}
