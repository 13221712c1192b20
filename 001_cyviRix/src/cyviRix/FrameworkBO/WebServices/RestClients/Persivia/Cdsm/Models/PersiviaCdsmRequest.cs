/*
 * Defines the decision-support request types: a base class with a request-type tag set only
 * through its protected constructor, and subclasses for getting labs, getting reports and opening
 * the UI. Each subclass fixes its own tag, and only the OpenUi subclass declares JSON keys for a
 * body.
 */
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models
{
    public class PersiviaCdsmRequest
    {
        public string RequestType { get; }

        protected PersiviaCdsmRequest(string requestType = null)
        {
            RequestType = requestType;
        }
    }

    public class PersiviaCdsmGetLabsRequest : PersiviaCdsmRequest
    {
        public PersiviaCdsmGetLabsRequest() : base("GetLabs"){}
    }

    /// <summary>
    /// Its two IDs have no JSON names because PersiviaCdsmGetReportsRestRequest sends them as
    /// customerUUID and sessionUUID query parameters and rejects the request when either is blank.
    /// </summary>
    public class PersiviaCdsmGetReportsRequest : PersiviaCdsmRequest
    {
        public string CustomerUUID { get; set; }
        public string SessionUUID { get; set; }

        public PersiviaCdsmGetReportsRequest() : base("GetReports"){}
    }

    public class PersiviaCdsmOpenUiRequest : PersiviaCdsmRequest
    {
        [JsonProperty("customer_uuId")]
        public string CustomerUuId { get; set; }

        [JsonProperty("session_uuId")]
        public string SessionUuId { get; set; }

        [JsonProperty("providerNPI")]
        public string ProviderNPI { get; set; }

        [JsonProperty("provider_firstname")]
        public string ProviderFirstname { get; set; }

        [JsonProperty("provider_lastname")]
        public string ProviderLastname { get; set; }

        [JsonProperty("patient_firstname")]
        public string PatientFirstname { get; set; }

        [JsonProperty("patient_lastname")]
        public string PatientLastname { get; set; }

        [JsonProperty("patient_dob")]
        public string PatientDob { get; set; }

        [JsonProperty("patient_mrn")]
        public string PatientMrn { get; set; }

        [JsonProperty("patient_gender")]
        public string PatientGender { get; set; }

        [JsonProperty("cpt")]
        public string Cpt { get; set; }

        [JsonProperty("icd_10")]
        public string Icd10 { get; set; }

        /// <summary>
        /// Uses the same OpenUi tag as the CareTrak request, but this body has no problems list.
        /// </summary>
        public PersiviaCdsmOpenUiRequest() : base("OpenUi"){}
    }
}
