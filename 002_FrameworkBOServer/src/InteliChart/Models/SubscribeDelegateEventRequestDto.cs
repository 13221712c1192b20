/*
 * Gives VendorIdBase a callback URL and basic authentication settings.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SubscribeDelegateEventRequestDto : VendorIdBase
    {
        public string CallbackUrl { get; set; }
        public BasicAuthenticationSecurity BasicAuthentication { get; set; }
    }
}
