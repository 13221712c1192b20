/*
 * Json.NET shape for an ordering provider: an identifier with its type and assigning authority,
 * plus a Name. Unlike AdministeredBy, all id fields are strings.
 */
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink.DTO
{
    public class Provider
    {
        [JsonProperty("assigningAuthority")]
        public string assigningAuthority { get; set; }

        [JsonProperty("idNumber")]
        public string idNumber { get; set; }

        [JsonProperty("identifierTypeCode")]
        public string identifierTypeCode { get; set; }

        [JsonProperty("name")]
        public Name name { get; set; }
    }
}
