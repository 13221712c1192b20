namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Asks the portal to authenticate a self-registered account as a practice patient; ids go as strings.
    /// </summary>
    public class IcPatientAuthenticationRequestDto : VendorIdBase
    {
        public string VendorPracticeId { get; set; }
        public string VendorPersonId { get; set; }
        public string SelfRegisteredAccountId { get; set; }
        public string ParentAccountId { get; set; }
        public string VendorUserId { get; set; }
    }

    /// <summary>
    /// How an account authentication request went: success, a message for the user and the details.
    /// </summary>
    public class IcPatientAccountAuthenticationResponseDto
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public string ErrorDetails { get; set; }
    }
}
