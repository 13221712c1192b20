/*
 * Json.NET shape for one VIS statement entry: a barcode, a type, and two nullable dates that stay
 * null when absent or null.
 */
using System;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink.DTO
{
    public class VisStatementlist
    {
        [JsonProperty("visBarcode")]
        public string visBarcode { get; set; }

        [JsonProperty("visDateGiven")]
        public DateTime? visDateGiven { get; set; }

        [JsonProperty("visStatementDate")]
        public DateTime? visStatementDate { get; set; }

        [JsonProperty("visStatementType")]
        public string visStatementType { get; set; }
    }
}
