/*
 * Json.NET shape for one postal address, used by PatientData and Location. streetAddress2 is typed
 * object, so whatever JSON value arrives, string, number or null, binds without conversion to
 * string.
 */
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink.DTO
{
    public class Address
    {
        [JsonProperty("addressType")]
        public string addressType { get; set; }

        [JsonProperty("city")]
        public string city { get; set; }

        [JsonProperty("country")]
        public string country { get; set; }

        [JsonProperty("state")]
        public string state { get; set; }

        [JsonProperty("streetAddress1")]
        public string streetAddress1 { get; set; }

        [JsonProperty("streetAddress2")]
        public object streetAddress2 { get; set; }

        [JsonProperty("zip")]
        public string zip { get; set; }
    }
}
