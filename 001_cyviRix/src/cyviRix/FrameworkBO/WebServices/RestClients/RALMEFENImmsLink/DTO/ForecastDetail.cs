/*
 * Json.NET shapes for a vaccine forecast row and the vaccines it recommends. Every date field is a
 * string, so no date parsing happens on read. The parsed* fields are separate strings bound from
 * their own JSON names, not values computed here.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink.DTO
{
    public class ForecastDetail
    {
        /// <summary>
        /// A missing doseNumber reads as 0. An explicit JSON null fails deserialization, because
        /// int is not nullable.
        /// </summary>
        [JsonProperty("doseNumber")]
        public int doseNumber { get; set; }

        [JsonProperty("familyCode")]
        public string familyCode { get; set; }


        [JsonProperty("cvxCodeDesc")]
        public string cvxCodeDesc { get; set; }

        [JsonProperty("typeOfVaccineName")]
        public string typeOfVaccineName { get; set; }
        [JsonProperty("vaccineName")]
        public string vaccineName { get; set; }
        [JsonProperty("maxAllowableDate")]
        public string maxAllowableDate { get; set; }

        [JsonProperty("minAllowableDate")]
        public string minAllowableDate { get; set; }

        [JsonProperty("pastDueDate")]
        public string pastDueDate { get; set; }

        [JsonProperty("recommendedDate")]
        public string recommendedDate { get; set; }

        [JsonProperty("recommendedVaccinesList")]
        public List<Vaccine> recommendedVaccinesList { get; set; }


        [JsonProperty("parsedMaxAllowableDate")]
        public string parsedMaxAllowableDate { get; set; }

        [JsonProperty("parsedMinAllowableDate")]
        public string parsedMinAllowableDate { get; set; }

        [JsonProperty("parsedPastDueDate")]
        public string parsedPastDueDate { get; set; }

        [JsonProperty("parsedRecommendedDate")]
        public string parsedRecommendedDate { get; set; }

        [JsonProperty("status")]
        public string status { get; set; }

        /// <summary>
        /// A missing validCVXCode reads as false, the same as an explicit false.
        /// </summary>
        [JsonProperty("validCVXCode")]
        public bool validCVXCode { get; set; }

        [JsonProperty("vaccineGroup")]
        public string vaccineGroup { get; set; }
    }

    /// <summary>
    /// Vaccine keeps its codes as strings, so values with leading zeros keep them.
    /// </summary>
    public class Vaccine
    {
        [JsonProperty("vaccineCvx")]
        public string vaccineCvx { get; set; }

        [JsonProperty("vaccineMvx")]
        public string vaccineMvx { get; set; }

        [JsonProperty("vaccineName")]
        public string vaccineName { get; set; }
    }

}
