/*
 * Holds one parsed prescription direction as logic-free data. The raw text pieces are kept in
 * reading order: action, dose quantity, dose unit, route, frequency, PRN and PRN reason, each
 * followed by the text that comes after it. Alongside them are normalized values, most of them
 * Guid identifiers.
 */
using System;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
	public class RxParseDirectionDto
	{
		public string StartText { get; set; }
		public string Action { get; set; }
		public string PostActionText { get; set; }
		public string DosageQuantity { get; set; }
		public string PostDosageQuantityText { get; set; }
		public string DosageUnit { get; set; }
		public string PostDosageUnitText { get; set; }
		public string Route { get; set; }
		public string PostRouteText { get; set; }
		public string Frequency { get; set; }
		public string PostFrequencyText { get; set; }
		public string Prn { get; set; }
		public string PostPrnText { get; set; }
		public string PRNReason { get; set; }
		public string EndText { get; set; }

		/// <summary>
		/// Because this is nullable, a missing day count can be told apart from zero.
		/// </summary>
		public int? NumberOfDays { get; set; }
		/// <summary>
		/// Guid properties that are not set stay at Guid.Empty.
		/// </summary>
		public Guid NormalizedActionUid { get; set; }
		public string NormalizedDosageQuantity { get; set; }
		public Guid NormalizedDosageUnitUid { get; set; }
		public Guid NormalizedRouteUid { get; set; }
		public Guid NormalizedFrequencyUid { get; set; }
		public bool NormalizedIsPrn { get; set; }
		public Guid NormalizedPRNReasonUid { get; set; }
	}
}
