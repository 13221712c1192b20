/*
 * Json.NET shape for one vaccination in a history reply: administration details, coded values
 * paired with Guid ids, provider and location links, VIS statements and messages. Value-typed
 * fields such as the Guids, bools and immunizationDate are not nullable. A missing value reads as
 * its default, for example Guid.Empty, and an explicit JSON null fails deserialization.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink.DTO
{
    public class Vaccination
    {
        [JsonProperty("actionCode")]
        public string actionCode { get; set; }

        [JsonProperty("administeredBy")]
        public AdministeredBy administeredBy { get; set; }

        [JsonProperty("administrationRoute")]
        public string administrationRoute { get; set; }

        /// <summary>
        /// Guid ids serialize as hyphenated strings and must parse as Guids on read; an unparseable
        /// string fails deserialization.
        /// </summary>
        [JsonProperty("administrationRouteUid")]
        public Guid administrationRouteUid { get; set; }

        [JsonProperty("administrationSite")]
        public string administrationSite { get; set; }

        [JsonProperty("administrationSiteUid")]
        public Guid administrationSiteUid { get; set; }

        [JsonProperty("dosageUnitOfMeasure")]
        public string dosageUnitOfMeasure { get; set; }

        [JsonProperty("doseAmount")]
        public string doseAmount { get; set; }

        /// <summary>
        /// Kept as a string, unlike immunizationDate, so it is never parsed and an absent value
        /// stays null.
        /// </summary>
        [JsonProperty("expirationDate")]
        public string expirationDate { get; set; }

        /// <summary>
        /// A JSON array of strings; null when omitted.
        /// </summary>
        [JsonProperty("families")]
        public string[] families { get; set; }

        [JsonProperty("fundingSource")]
        public string fundingSource { get; set; }

        [JsonProperty("historical")]
        public bool historical { get; set; }

        /// <summary>
        /// Non-nullable DateTime, so a reply without it leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("immunizationDate")]
        public DateTime immunizationDate { get; set; }

        [JsonProperty("location")]
        public Location location { get; set; }

        [JsonProperty("lotNumber")]
        public string lotNumber { get; set; }

        [JsonProperty("manufacturerCode")]
        public string manufacturerCode { get; set; }

        [JsonProperty("manufacturerCodeUid")]
        public Guid manufacturerCodeUid { get; set; }

        [JsonProperty("providerOrder")]
        public ProviderOrder providerOrder { get; set; }

        [JsonProperty("refusalReason")]
        public string refusalReason { get; set; }

        [JsonProperty("vaccineCode")]
        public string vaccineCode { get; set; }

        [JsonProperty("typeOfVaccineName")]
        public string typeOfVaccineName { get; set; }

        [JsonProperty("typeOfVaccineUid")]
        public Guid typeOfVaccineUid { get; set; }

        [JsonProperty("vaccineName")]
        public string vaccineName { get; set; }

        [JsonProperty("vaccineUid")]
        public Guid vaccineUid { get; set; }

        [JsonProperty("vfcStatus")]
        public string vfcStatus { get; set; }

        [JsonProperty("vfcStatusUid")]
        public Guid vfcStatusUid { get; set; }

        /// <summary>
        /// One entry per VIS statement; see VisStatementlist for its nullable dates.
        /// </summary>
        [JsonProperty("visStatementList")]
        public List<VisStatementlist> visStatementList { get; set; }

        [JsonProperty("inEhr")]
        public bool inEhr { get; set; }

        [JsonProperty("inRegistry")]
        public bool inRegistry { get; set; }

        /// <summary>
        /// Messages tied to this vaccination, each with a text and an integer type.
        /// </summary>
        [JsonProperty("messageList")]
        public List<Messagelist> messageList { get; set; }

        [JsonProperty("validCVXCode")]
        public bool validCVXCode { get; set; }

        [JsonProperty("note")]
        public string note { get; set; }

		/// <summary>
		/// These JSON names start with a capital letter, unlike the rest. On write Json.NET uses
		/// them exactly; on read it matches names ignoring case.
		/// </summary>
		[JsonProperty("HistorySource")]
		public string HistorySource { get; set; }
		[JsonProperty("HistorySourceUid")]
		public Guid HistorySourceUid { get; set; }
		[JsonProperty("CompletionStatus")]
		public string CompletionStatus { get; set; }
		[JsonProperty("CompletionStatusUid")]
		public Guid CompletionStatusUid { get; set; }
		[JsonProperty("CVX")]
		public string CVX { get; set; }
	}
}
