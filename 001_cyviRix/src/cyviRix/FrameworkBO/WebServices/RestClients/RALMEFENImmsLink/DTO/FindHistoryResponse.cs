/*
 * Json.NET shape for the history reply that NorsaviaRequest returns. It holds PatientData records
 * plus status, messages, an error code and a plain string array of errors.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink.DTO
{
    public class FindHistoryResponse
    {

		[JsonProperty("patientDataList")]
		public List<PatientData> patientDataList { get; set; }

		[JsonProperty("queryStatus")]
		public string queryStatus { get; set; }


		[JsonProperty("userMessage")]
		public string userMessage { get; set; }

		[JsonProperty("status")]
		public string status { get; set; }

		[JsonProperty("messageKey")]
		public string messageKey { get; set; }

		[JsonProperty("errorCode")]
		public string errorCode { get; set; }

		[JsonProperty("errorList")]
		public string[] errorList { get; set; }

  }
}
