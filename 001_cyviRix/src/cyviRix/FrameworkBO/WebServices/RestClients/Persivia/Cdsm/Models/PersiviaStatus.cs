/*
 * Reads an error body from the service. PersiviaCdsmRestRequestErrorHandler fills a zero Timestamp
 * (Unix milliseconds), a zero Status or a blank Error from the HTTP response before it builds a
 * message.
 */
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models
{
    public class PersiviaStatus
    {
        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("error_msg")]
        public string ErrorMsg { get; set; }

        [JsonProperty("exception")]
        public string Exception { get; set; }
    }
}
