using System;
using cyviRix.Prm.BusinessObject;
using System.Collections;
using System.Text;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Util.RxFDB
{
	public class DrugHistoryListSortCompare : IComparer
	{
		/// <summary>
		/// Keyed on the record itself, so a record that changes after its first comparison keeps
		/// its old tag for the rest of this comparer's life.
		/// </summary>
		private Dictionary<RelPatientMedication, string> TagDictionary = new Dictionary<RelPatientMedication, string>();
		public DrugHistoryListSortCompare()
		{
		}

		//[{drug name} {route} {strength} ({strength unit}) {frequency}] and [i/a{FDB_MEDID}(stop date)]
		public static string DrugDescription(SIGDetail sigDetail, bool includeFrequency)
		{
			StringBuilder sb = new StringBuilder();
			if (sigDetail != null)
			{
				if (!sigDetail.MedicationSIG.IsDBNullValue("DrugName"))
				{
					sb.Append(sigDetail.MedicationSIG.DrugName);
				}
				else
				{
					// A missing drug name gives an empty description, even when route or strength
					// are present.
					return "";
				}

				if (!sigDetail.MedicationSIG.IsDBNullValue("Route"))
				{
					sb.Append(" " + sigDetail.MedicationSIG.Route);
				}
				if (!sigDetail.MedicationSIG.IsDBNullValue("Strength"))
				{
					sb.Append(" " + sigDetail.MedicationSIG.Strength);
				}
				if (!sigDetail.MedicationSIG.IsDBNullValue("StrengthUnits"))
				{
					sb.Append(" " + sigDetail.MedicationSIG.StrengthUnits);
				}
				if (includeFrequency)
				{
					if (sigDetail.IsDBNullValue("Frequency") == false)
					{
						sb.Append(" " + sigDetail.Frequency);
					}
				}
			}
			return sb.ToString();
		}

		private string BuildTag(RelPatientMedication item)
		{
            if (TagDictionary.ContainsKey(item))
            {
                return TagDictionary[item];
            }

			StringBuilder sb = new StringBuilder();
			if (item.MedicationSIG.FirstSIGDetail != null)
			{
				sb.Append(DrugDescription(item.MedicationSIG.FirstSIGDetail, false));
				sb.Append(PatientMedicationHxSortItem.AppendMedIDToGroup(item.MedicationSIG.FDB_MEDID));

				DateTime overallStartDate = DateTime.MinValue;
				DateTime overallStopDate = DateTime.MaxValue;

				if (!item.MedicationSIG.IsDBNullValue("OverallStartDate"))
				{
					overallStartDate = (DateTime)item.MedicationSIG.OverallStartDate;
				}
				if (!item.MedicationSIG.IsDBNullValue("OverallStopDate"))
				{
					overallStopDate = (DateTime)item.MedicationSIG.OverallStopDate;
				}
				// A null stop date becomes DateTime.MaxValue, so the record counts as active
				// unless it is deleted; "A" sorts before "I".
				sb.Append((overallStopDate < DateTime.Now || item.IsDeletedDrug()) ? "I" : "A");

				var ts = DateTime.MaxValue - overallStopDate;
				// The counts are fixed-width, so string order matches numeric order. Subtracting
				// from MaxValue reverses it: a stop date one day later leaves a smaller count, so
				// that record sorts first.
				sb.Append(ts.Ticks.ToString("00000000000000000000000000#"));
				ts = DateTime.MaxValue - overallStartDate;
				sb.Append(ts.Ticks.ToString("00000000000000000000000000#"));
			}
			else if (!string.IsNullOrEmpty(item.MedicationSIG.FullTextSIG))
			{
				// If the full text is empty as well, the tag is empty and sorts before all others.
				sb.Append(item.MedicationSIG.FullTextSIG);
			}

            TagDictionary[item] = sb.ToString().ToUpper();
            return TagDictionary[item];
		}

		int IComparer.Compare(object x, object y)
		{
			RelPatientMedication med1 = (RelPatientMedication)x;
			RelPatientMedication med2 = (RelPatientMedication)y;

			return BuildTag(med1).CompareTo(BuildTag(med2));
		}

	}
}
