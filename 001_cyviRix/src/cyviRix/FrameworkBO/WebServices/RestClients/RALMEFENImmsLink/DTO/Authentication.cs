/*
 * Json.NET shape for the license key, password and subscriber id sent as the authentication block
 * of a history query.
 */
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink.DTO
{
    public class Authentication
    {
        [JsonProperty("licenseKey")]
        public string licenseKey { get; set; }

        [JsonProperty("password")]
        public string password { get; set; }

        [JsonProperty("subscriberId")]
        public string subscriberId { get; set; }
    }
}
