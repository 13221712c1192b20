namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Asks the portal whether the practice user has an active account.
    /// </summary>
    public class CheckUserAccountRequest : VendorIdBase
    {
        public string VendorUserId { get; set; }
    }
}
