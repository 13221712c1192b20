/*
 * Json.NET shape for one patient phone entry. The number and type are strings, while area code and
 * equipment type are object so any JSON value binds.
 */
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink
{
    public class PhoneNumber
    {
        [JsonProperty("areaCode")]
        public object areaCode { get; set; }

        [JsonProperty("equipmentType")]
        public object equipmentType { get; set; }

        [JsonProperty("phoneNumber")]
        public string phoneNumber { get; set; }

        [JsonProperty("phoneType")]
        public string phoneType { get; set; }
    }
}
