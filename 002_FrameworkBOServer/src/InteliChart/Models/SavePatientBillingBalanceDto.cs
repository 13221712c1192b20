namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Sends an account's current balance, its facility and account names and the practice's merchant codes to the portal.
    /// </summary>
    public class SavePatientBillingBalanceDto : VendorIdBase
    {
        public string VendorPersonId { get; set; }
        public string VendorPracticeId { get; set; }
        public string AccountNumber { get; set; }
        public decimal CurrentBalance { get; set; }
        public string CurrentBalanceDate { get; set; }
        public string MerchantCode1 { get; set; }
        public string MerchantCode3 { get; set; }
        public string FacilityBillingName { get; set; }
        public string AccountDescription { get; set; }
        public string AccountType { get; set; }
    }
}
