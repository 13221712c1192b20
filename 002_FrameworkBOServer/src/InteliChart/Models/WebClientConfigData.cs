/*
 * Holds the authentication address, base URL, DralanoClientId and vendor id, plus a flag for
 * whether the configuration has been loaded.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class WebClientConfigData
    {
        public string AuthenticationAddress { get; set; }
        public string BaseUrl { get; set; }
        public string DralanoClientId { get; set; }
        public bool ConfigLoaded { get; set; }
        public string VendorId { get; set; }
    }
}
