/*
 * Json.NET shape for an order on a vaccination: an order number, a Provider, and an untyped
 * enteredBy value.
 */
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink.DTO
{
    public class ProviderOrder
    {
        [JsonProperty("enteredBy")]
        public object enteredBy { get; set; }

        [JsonProperty("orderNumber")]
        public string orderNumber { get; set; }

        [JsonProperty("provider")]
        public Provider provider { get; set; }
    }
}
