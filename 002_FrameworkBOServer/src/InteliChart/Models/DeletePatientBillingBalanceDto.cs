namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Removes the billing balance of an account number from the portal.
    /// </summary>
    public class DeletePatientBillingBalanceDto : VendorIdBase
    {
        public string AccountNumber { get; set; }
    }
}
