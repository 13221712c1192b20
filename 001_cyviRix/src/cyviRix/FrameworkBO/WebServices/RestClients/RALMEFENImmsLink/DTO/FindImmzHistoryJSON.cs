/*
 * Request and patient shapes for an immunization history query. NorsaviaRequest serializes
 * FindImmzHistoryJSON whole as the inner body; it wraps credentials, routing fields and one
 * PatientData. The same PatientData type comes back in FindHistoryResponse, so it carries both
 * lookup fields and returned detail such as vaccinations and forecasts. Fields typed object accept
 * any JSON value without conversion.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink.DTO
{
    public class FindImmzHistoryJSON
    {
        [JsonProperty("authentication")]
        public Authentication authentication { get; set; }

        [JsonProperty("clientIP")]
        public string clientIP { get; set; }

        [JsonProperty("environment")]
        public string environment { get; set; }

        [JsonProperty("patientData")]
        public PatientData patientData { get; set; }

        [JsonProperty("processingMode")]
        public string processingMode { get; set; }

        /// <summary>
        /// Serialized as a JSON array of strings. A null list is written as null, because default
        /// Json.NET settings keep null values.
        /// </summary>
        [JsonProperty("registryCodeList")]
        public List<string> registryCodeList { get; set; }

        [JsonProperty("subscriberKey")]
        public string subscriberKey { get; set; }

        [JsonProperty("webServerName")]
        public string webServerName { get; set; }
    }
    public class PatientData
    {
        [JsonProperty("addressList")]
        public List<Address> addressList { get; set; }

        [JsonProperty("birthOrder")]
        public object birthOrder { get; set; }

        /// <summary>
        /// Nullable, so an absent date stays null instead of DateTime.MinValue.
        /// </summary>
        [JsonProperty("chickenpoxHistoryDate")]
        public DateTime? chickenpoxHistoryDate { get; set; }

        /// <summary>
        /// Non-nullable, so a reply lacking dateOfBirth leaves DateTime.MinValue, and a request
        /// built without setting it sends that value.
        /// </summary>
        [JsonProperty("dateOfBirth")]
        public DateTime dateOfBirth { get; set; }

        [JsonProperty("emailAddress")]
        public string emailAddress { get; set; }

        /// <summary>
        /// Elements are untyped, so each guardian entry arrives as a Json.NET token rather than a
        /// typed object.
        /// </summary>
        [JsonProperty("guardianList")]
        public List<object> guardianList { get; set; }

        [JsonProperty("hasChickenpoxHistory")]
        public bool? hasChickenpoxHistory { get; set; }

        [JsonProperty("insurance")]
        public object insurance { get; set; }

        [JsonProperty("location")]
        public Location location { get; set; }

        [JsonProperty("medicalRecordNumber")]
        public string medicalRecordNumber { get; set; }

        /// <summary>
        /// Reuses the Name shape, so a maiden name arrives split into the same first, last and
        /// extra fields as patientName.
        /// </summary>
        [JsonProperty("motherMaidenName")]
        public Name motherMaidenName { get; set; }

        [JsonProperty("multipleBirthIndicator")]
        public object multipleBirthIndicator { get; set; }

        [JsonProperty("patientEthnicity")]
        public string patientEthnicity { get; set; }

        [JsonProperty("patientName")]
        public Name patientName { get; set; }

        [JsonProperty("patientRace")]
        public string patientRace { get; set; }

        [JsonProperty("patientStatus")]
        public string patientStatus { get; set; }

        [JsonProperty("patientStatusDate")]
        public DateTime? patientStatusDate { get; set; }

        [JsonProperty("phoneNumberList")]
        public List<PhoneNumber> phoneNumberList { get; set; }

        [JsonProperty("protectionIndicator")]
        public bool? protectionIndicator { get; set; }

        [JsonProperty("protectionIndicatorDate")]
        public DateTime? protectionIndicatorDate { get; set; }

        [JsonProperty("publicityCode")]
        public string publicityCode { get; set; }

        [JsonProperty("publicityCodeDate")]
        public DateTime? publicityCodeDate { get; set; }

        [JsonProperty("registryCode")]
        public string registryCode { get; set; }

        [JsonProperty("sex")]
        public string sex { get; set; }

        [JsonProperty("ssn")]
        public string ssn { get; set; }

        [JsonProperty("stateRegistryId")]
        public string stateRegistryId { get; set; }

        /// <summary>
        /// Vaccinations returned for the patient; null when the reply omits the list.
        /// </summary>
        [JsonProperty("vaccinationList")]
        public List<Vaccination> vaccinationList { get; set; }

        [JsonProperty("contraindicationList")]
        public object contraindicationList { get; set; }

        /// <summary>
        /// Forecast rows, one per entry in the reply; see ForecastDetail for their string date
        /// fields.
        /// </summary>
        [JsonProperty("forecastDetailList")]
        public List<ForecastDetail> forecastDetailList { get; set; }
    }
}
