/*
 * Json.NET shape for who gave a vaccination: an assigning authority, a Name, and an id and id type
 * typed object so any JSON value binds.
 */
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink.DTO
{
    public class AdministeredBy
    {
        [JsonProperty("assigningAuthority")]
        public string assigningAuthority { get; set; }

        [JsonProperty("idNumber")]
        public object idNumber { get; set; }

        [JsonProperty("identifierTypeCode")]
        public object identifierTypeCode { get; set; }

        [JsonProperty("name")]
        public Name name { get; set; }
    }
}
