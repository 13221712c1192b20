/*
 * Json.NET shape for a named place with an id and an Address, used by patients and vaccinations.
 */
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink.DTO
{
    public class Location
    {
        [JsonProperty("address")]
        public Address address { get; set; }

        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }
    }
}
