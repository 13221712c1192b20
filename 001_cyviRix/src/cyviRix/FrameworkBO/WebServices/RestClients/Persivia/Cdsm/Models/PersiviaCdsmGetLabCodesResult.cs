/*
 * Holds the lab-code list response: each entry pairs a display name with a code, and the response
 * also carries version and date strings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models
{
    public class PersiviaCdsmGetLabCodesResult
    {
        [JsonProperty("labs")]
        public List<PersiviaLab> Labs { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("date")]
        public string Date { get; set; }

        /// <summary>
        /// The list is created here so callers get an empty list rather than null when the response
        /// omits labs.
        /// </summary>
        public PersiviaCdsmGetLabCodesResult()
        {
            Labs = new List<PersiviaLab>();
        }

        public class PersiviaLab
        {
            [JsonProperty("displayName")]
            public string DisplayName { get; set; }

            [JsonProperty("code")]
            public string Code { get; set; }
        }
    }
}
