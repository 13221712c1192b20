/*
 * Gives VendorIdBase a callback URL and credentials under the BasicAuthentication name.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class UnsubscribeDocumentRequestDto : VendorIdBase
    {
        public string CallbackUrl { get; set; }
        public AuthenticationCredentials BasicAuthentication { get; set; }
    }
}
