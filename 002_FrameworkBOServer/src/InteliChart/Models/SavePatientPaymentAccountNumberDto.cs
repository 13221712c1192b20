namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Sends a patient's payment account number to the portal.
    /// </summary>
    public class SavePatientPaymentAccountNumberDto : VendorIdBase
    {
        public string VendorPersonId { get; set; }
        public string AccountNumber { get; set; }
        public string VendorPracticeId { get; set; }
    }
}
