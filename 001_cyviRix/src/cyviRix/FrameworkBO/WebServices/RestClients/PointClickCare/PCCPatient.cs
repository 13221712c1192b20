/*
 * Json.NET shapes for a patient list. pccPatients wraps the data array, and each PCCPatientDto
 * maps the named JSON fields, with birthDate kept as an unparsed string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.PointClickCare
{
	public class PCCPatientDto
	{
		[JsonProperty("birthDate")]
		public string birthDate { get; set; }

		[JsonProperty("facId")]
		public int? facId { get; set; }

		[JsonProperty("firstName")]
		public string firstName { get; set; }

		[JsonProperty("gender")]
		public string gender { get; set; }

		[JsonProperty("lastName")]
		public string lastName { get; set; }

		[JsonProperty("socialBeneficiaryIdentifier")]
		public string socialBeneficiaryIdentifier { get; set; }
		
		/// <summary>
		/// Has no JsonProperty attribute, so Json.NET binds it by property name, matching
		/// case-insensitively on read.
		/// </summary>
		public string patientId { get; set; }
	}

	public class pccPatients
	{
		[JsonProperty("data")]
		public List<PCCPatientDto> data { get; set; }
	}
}
