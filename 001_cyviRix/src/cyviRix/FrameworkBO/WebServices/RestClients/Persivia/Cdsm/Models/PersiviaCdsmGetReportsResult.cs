/*
 * Maps the GetReports response body to a total count and a list of nested report records. Each
 * record holds provider, patient, selected service and indication, scoring and consultation
 * fields, mostly as strings. PersiviaCdsmGetReportsRestRequest deserializes this body with
 * Newtonsoft and passes it to a mapper that produces CdsmReports.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models
{
    public class PersiviaCdsmGetReportsResult
    {
        /// <summary>
        /// Stays 0 when the response has no totalRecords key.
        /// </summary>
        [JsonProperty("totalRecords")]
        public int TotalRecords { get; set; }

        /// <summary>
        /// Not initialized, so it is null rather than empty when the response omits records; code
        /// reading it must check for null.
        /// </summary>
        [JsonProperty("records")]
        public List<PersiviaRecord> Records { get; set; }


        /// <summary>
        /// One report entry; every value except ConsultationDateTime is kept as a raw string, so no
        /// format is checked when it is read.
        /// </summary>
        public class PersiviaRecord
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("decisionSupportNumber")]
            public string DecisionSupportNumber { get; set; }

            [JsonProperty("providerNPI")]
            public string ProviderNPI { get; set; }

            [JsonProperty("providerName")]
            public string ProviderName { get; set; }

            [JsonProperty("userId")]
            public string UserId { get; set; }

            [JsonProperty("patientAge")]
            public string PatientAge { get; set; }

            [JsonProperty("patientMRN")]
            public string PatientMRN { get; set; }

            [JsonProperty("patientGender")]
            public string PatientGender { get; set; }

            [JsonProperty("patientName")]
            public string PatientName { get; set; }

            [JsonProperty("selectedServiceText")]
            public string SelectedServiceText { get; set; }

            [JsonProperty("selectedServiceCode")]
            public string SelectedServiceCode { get; set; }

            [JsonProperty("serviceSelected")]
            public string ServiceSelected { get; set; }

            [JsonProperty("selectedIndicationText")]
            public string SelectedIndicationText { get; set; }

            [JsonProperty("selectedIndicationCode")]
            public string SelectedIndicationCode { get; set; }

            [JsonProperty("selectedIndication")]
            public string SelectedIndication { get; set; }

            [JsonProperty("appropriatenessScore")]
            public string AppropriatenessScore { get; set; }

            [JsonProperty("qcdsmCode")]
            public string QcdsmCode { get; set; }

            [JsonProperty("hcpcsModifier")]
            public string HcpcsModifier { get; set; }

            [JsonProperty("pleConsulted")]
            public string PleConsulted { get; set; }

            [JsonProperty("consultationDate")]
            public string ConsultationDate { get; set; }

            /// <summary>
            /// Non-nullable, so a missing key leaves DateTime.MinValue. A JSON null makes
            /// Newtonsoft throw a JsonSerializationException, which the GetReports request catches
            /// and turns into a processing failure.
            /// </summary>
            [JsonProperty("consultationDateTime")] 
            public DateTime ConsultationDateTime { get; set; }

            [JsonProperty("customerId")]
            public string CustomerId { get; set; }

            [JsonProperty("sessionId")]
            public string SessionId { get; set; }
        }
    }
}
