/*
 * Json.NET name shape shared by PatientData, Provider and AdministeredBy. First and last name are
 * strings; the other four fields are object, so any JSON value binds.
 */
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink
{
    public class Name
    {
        [JsonProperty("firstName")]
        public string firstName { get; set; }

        [JsonProperty("lastName")]
        public string lastName { get; set; }

        [JsonProperty("middleName")]
        public object middleName { get; set; }

        [JsonProperty("nameCode")]
        public object nameCode { get; set; }

        [JsonProperty("professionalSuffix")]
        public object professionalSuffix { get; set; }

        [JsonProperty("suffix")]
        public object suffix { get; set; }
    }
}
