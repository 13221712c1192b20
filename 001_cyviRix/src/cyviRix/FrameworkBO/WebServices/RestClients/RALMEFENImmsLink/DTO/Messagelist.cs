/*
 * Json.NET shape for one message attached to a vaccination, with its text and an integer type.
 */
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink.DTO
{
    public class Messagelist
    {
        [JsonProperty("message")]
        public string message { get; set; }

        [JsonProperty("messageType")]
        public int messageType { get; set; }
    }
}
