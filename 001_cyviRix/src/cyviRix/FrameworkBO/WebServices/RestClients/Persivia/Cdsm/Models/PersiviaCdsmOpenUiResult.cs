/*
 * Holds the single token value read from the OpenUi response body.
 */
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models
{
    public class PersiviaCdsmOpenUiResult
    {
        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
