namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Asks the portal whether the person has an account at the practice.
    /// </summary>
    public class CheckPersonPracticeAccountRequest : VendorIdBase
    {
        public string VendorPracticeId { get; set; }
        public string VendorPersonId { get; set; }
    }
}
