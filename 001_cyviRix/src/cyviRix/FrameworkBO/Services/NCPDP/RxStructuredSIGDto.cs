/*
 * Carries a structured SIG entirely as strings. It holds route, action, frequency and PRN terms
 * together with their SNOMED concept IDs, plus dosage, suppression flags and frequency range
 * values, and an XML form.
 */
namespace cyviRix.FrameworkBO.Services.NCPDP
{
	public class RxStructuredSIGDto
	{
		public string Duration { get; set; }
		public string Route { get; set; }
		public string RouteSnomedConceptID { get; set; }
		public string Action { get; set; }
		public string ActionSnomedConceptID { get; set; }
		public string DosageSuppress { get; set; }
		public string DosageQuantity { get; set; }
		public string DosageUnit { get; set; }
		public string DosageUnitCode { get; set; }
		public string FrequencySuppress { get; set; }
		public string FrequencySnomedTerm { get; set; }
		public string FrequencySnomedConceptID { get; set; }
		/// <summary>
		/// Numeric frequency values are stored as strings, so callers must parse them.
		/// </summary>
		public string FrequencyNumericValue { get; set; }
		public string FrequencyDosesPerDay { get; set; }
		public string FrequencyRangeMinValue { get; set; }
		public string FrequencyRangeMaxValue { get; set; }
		public string FrequencyInstructionsType { get; set; }
		public string Frequency { get; set; }
		public string PRNReason { get; set; }
		public string PRNSnomedConceptID { get; set; }

		/// <summary>
		/// Nothing here keeps this XML string in step with the separate fields above.
		/// </summary>
		public string XmlStructuredSIG { get; set; }
	}
}
