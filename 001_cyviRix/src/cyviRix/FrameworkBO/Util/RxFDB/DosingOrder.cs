/*
 * Holds one dosing order as serializable fields: low and high bounds for dose, dose form,
 * frequency, interval and duration, with the full order text and extra instructions.
 */
using cyviRix.Prm.BusinessObject;
using System;

namespace cyviRix.FrameworkBO.Util.RxFDB
{
	[Serializable]
	public class DosingOrder
	{
		public string AdditionalInstructions = "";
		public double DoseFormHigh = 0;
		/// <summary>
		/// Each dose, dose form, interval and duration bound has its own unit description string,
		/// while the frequency bounds have none.
		/// </summary>
		public string DoseFormHighUnitDescription = "";
		public double DoseFormLow = 0;
		public string DoseFormLowUnitDescription = "";
		public double DoseHigh = 0;
		public string DoseHighUnitDescription = "";
		public double DoseLow = 0;
		public string DoseLowUnitDescription = "";
		public int DurationLow = 0;
		public string DurationLowUnitDescription = "";
		public int DurationHigh = 0;
		public string DurationHighUnitDescription = "";
		public int FrequencyHigh = 0;
		public int FrequencyLow = 0;
		public string FullOrderText = "";
		public int IntervalHigh = 0;
		public string IntervalHighUnitDescription = "";
		public int IntervalLow = 0;
		public string IntervalLowUnitDescription = "";
	}
}
