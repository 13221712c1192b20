namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Tells the portal the date an intake payment was applied, and the visit it was applied to.
    /// </summary>
    public class SaveIntakeVendorPaymentAppliedDto : VendorIdBase
    {
        public string IntakeVendorPaymentId { get; set; }
        public string VendorEncounterId { get; set; }
        public System.DateTime AppliedDate { get; set; }
    }
}
