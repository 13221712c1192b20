namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// A refill request a patient sent through the portal, for one of their medications.
    /// </summary>
    public class MedRefillDto
    {
        public string VendorPersonId { get; set; }
        public string VendorPracticeId { get; set; }
        public string VendorProviderId { get; set; }
        public string VendorMedicationId { get; set; }
        public string Sig { get; set; }
        public string BrandName { get; set; }
        public string RefillInstructions { get; set; }
        public string StopReason { get; set; }
    }
}
