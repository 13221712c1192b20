/*
 * Defines the JSON body for opening the CareTrak UI. A base class fixes a request-type tag through
 * its protected constructor, and a subclass maps customer, session, provider, patient and coding
 * fields, plus a list of problems, to snake_case wire keys.
 */
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Persivia;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Persivia.CareTrak
{
    /// <summary>
    /// Only subclasses can construct it, so RequestType is set by a derived constructor and never
    /// changes afterwards.
    /// </summary>
    public class PersiviaCareTrakJsonRequest
    {
        public string RequestType { get; }

        protected PersiviaCareTrakJsonRequest(string requestType = null)
        {
            RequestType = requestType;
        }
    }

    public class PersiviaCareTrakUiJsonRequest : PersiviaCareTrakJsonRequest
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
        /// Starts as an empty list, so the body carries an empty array rather than null when no
        /// problems are added.
        /// </summary>
        [JsonProperty("problems")]
        public List<PersiviaCareTrakOpenUiRequestProblem> problems { get; set; } = new List<PersiviaCareTrakOpenUiRequestProblem>();

        public PersiviaCareTrakUiJsonRequest() : base("OpenUi") { }
    }
}
