/*
 * Orders PatientProblemDiagnosisHistory records by turning each pair into comparable string tags.
 * A date becomes the ticks remaining until DateTime.MaxValue, zero-padded to 25 digits, so a plain
 * string comparison puts newer dates first and missing dates last.
 * ProblemDiagnosisRecordDateComparer sorts on record date, then last-modified date.
 * SortProblemDiagnosisComparer sorts on problem versus diagnosis, then on up to three field levels
 * chosen by a PatientMedicalHxFilterCriteria. Both implement the non-generic IComparer.
 */
using System;
using System.Collections;
using System.Text;
using System.Linq;
using Neo.Core;
using Neo.Core.Util;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.ProblemDiagnosis;
using cyviRix.Prm.BusinessObject.NonEntityObjects;

namespace FrameworkBO.Util.ProblemDiagnosis
{
	public class ProblemDiagnosisRecordDateComparer : IComparer
	{
		/// <summary>
		/// This is the tag for a missing date. MinValue is zero ticks, so the value equals
		/// MaxValue's ticks, and a missing date ranks like the oldest possible date and sorts last.
		/// </summary>
		private string defaultTicks;

		public ProblemDiagnosisRecordDateComparer()
		{
			defaultTicks = (DateTime.MaxValue.Ticks - DateTime.MinValue.Ticks).ToString();
		}

		/// <summary>
		/// Each tag is the inverted record date followed by the inverted last-modified date.
		/// Records therefore order by newest record date, with ties broken by newest modification.
		/// Example: for record dates one day apart, the later date's tag is smaller by 864000000000
		/// and so comes first.
		/// </summary>
		public int Compare(object x, object y)
		{
			PatientProblemDiagnosisHistory pdX       = x as PatientProblemDiagnosisHistory;
			PatientProblemDiagnosisHistory pdY       = y as PatientProblemDiagnosisHistory;
			string tagX = String.Empty;
			string tagY = String.Empty;
			string Ticks;

			Ticks = defaultTicks;
			if (pdX.RecordDateTimeNull.HasValue)
				Ticks = (DateTime.MaxValue.Ticks - pdX.RecordDateTimeNull.Value.Ticks).ToString();
			// MaxValue's tick count has 19 digits. Padding every part to 25 digits keeps the parts
			// equal in length, so comparing digit strings agrees with numeric order.
			tagX += Ticks.PadLeft(25,'0');

			Ticks = defaultTicks;
			// LastModifiedDate is read only when its database column holds a value; otherwise the
			// missing-date tag is used.
			if (!pdX.IsDBNullValue("LastModifiedDate"))
				Ticks = (DateTime.MaxValue.Ticks - pdX.LastModifiedDate.Ticks).ToString();
			tagX += Ticks.PadLeft(25,'0');

			Ticks = defaultTicks;
			if (pdY.RecordDateTimeNull.HasValue)
				Ticks = (DateTime.MaxValue.Ticks - pdY.RecordDateTimeNull.Value.Ticks).ToString();
			tagY += Ticks.PadLeft(25,'0');

			Ticks = defaultTicks;
			if (!pdY.IsDBNullValue("LastModifiedDate"))
				Ticks = (DateTime.MaxValue.Ticks - pdY.LastModifiedDate.Ticks).ToString();
			tagY += Ticks.PadLeft(25,'0');
			return String.Compare(tagX, tagY);
		}
	}

	public class SortProblemDiagnosisComparer : IComparer
	{
		/// <summary>
		/// Appended when a record's status or duration has no entry in the filter's lookup table,
		/// which gives all such records the same tag.
		/// </summary>
		private const string missingProblemStatusTag = "99999";
		private PatientMedicalHxFilterCriteria _filterCriteria;
		private string defaultTicks;

		public SortProblemDiagnosisComparer() 
		{
			defaultTicks = (DateTime.MaxValue.Ticks - DateTime.MinValue.Ticks).ToString();
		}

		/// <summary>
		/// Compare and BuildSortTag read these criteria on every comparison.
		/// </summary>
		public SortProblemDiagnosisComparer(PatientMedicalHxFilterCriteria filterCriteria) : this()
		{
			this._filterCriteria = filterCriteria;
		}

		/// <summary>
		/// Applies the same inversion and padding as the record-date comparer to one nullable date.
		/// </summary>
		private string BuildDateTag(DateTime? dateTime)
		{
			string Ticks = defaultTicks;
			if (dateTime.HasValue)
				Ticks = (DateTime.MaxValue.Ticks - dateTime.Value.Ticks).ToString();
			return Ticks.PadLeft(25,'0');
		}

		/// <summary>
		/// Uses the fuzzy date when it is set; otherwise it tries to parse the free-text answer. A
		/// failed parse leaves MinValue, which yields the missing-date tag, so such entries sort
		/// with undated ones.
		/// </summary>
		private string BuildTimeFrameTag(TimeFrame timeFrame)
		{
			string Ticks = defaultTicks;
			DateTime DateValue = DateTime.MinValue;

			if (timeFrame.FuzzyDate.HasValue)
				DateValue = timeFrame.FuzzyDate.Value;
			else
				DateTime.TryParse(timeFrame.Answer, out DateValue);

			if (DateValue != DateTime.MinValue)
				Ticks = (DateTime.MaxValue.Ticks - DateValue.Ticks).ToString();
			return Ticks.PadLeft(25,'0');
		}

		/// <summary>
		/// Appends one level's tag to the running builders. Earlier levels already compared equal,
		/// so the shared prefix cancels and only this level decides. Descending order comes from
		/// swapping which record's value goes into which builder. When the first level is unset,
		/// nothing is added at any level; an unrecognised level guid also adds nothing, leaving the
		/// result at zero.
		/// </summary>
		private void BuildSortTag(int sortLevel, 
			PatientProblemDiagnosisHistory pdX, PatientProblemDiagnosisHistory pdY,
			StringBuilder tagX, StringBuilder tagY)
		{
			if (this._filterCriteria.FieldSortLevelUid[0] == Guid.Empty)
				return;

			if (this._filterCriteria.FieldSortLevelUid[sortLevel] == SystemGuid.ProblemDiagnosisNameSortLevel)
			{
				string strX = ((PatientProblemDiagnosisHistory)pdX).Name;
				string strY = ((PatientProblemDiagnosisHistory)pdY).Name;

				// Names are cut to 30 characters, so names that differ only after the thirtieth
				// character compare equal at this level.
				if (strX.Length > 30)
					strX = strX.Substring(0,30);
				else
					strX.PadRight(31,' ');

				if (strY.Length > 30)
					strY = strY.Substring(0,30);
				else
					strY.PadRight(31,' ');

				if (this._filterCriteria.AtoZ[sortLevel])
				{
					tagX.Append(strX);
					tagY.Append(strY);
				}
				else
				{
					tagX.Append(strY);
					tagY.Append(strX);
				}
				return;
			}

			if (this._filterCriteria.FieldSortLevelUid[sortLevel] == SystemGuid.ProblemDiagnosisOnsetSortLevel)
			{
				if (this._filterCriteria.NewestDateFirst[sortLevel])
				{
					tagX.Append(BuildTimeFrameTag(pdX.OnsetTimeFrame));
					tagY.Append(BuildTimeFrameTag(pdY.OnsetTimeFrame));
				}
				else
				{
					tagX.Append(BuildTimeFrameTag(pdY.OnsetTimeFrame));
					tagY.Append(BuildTimeFrameTag(pdX.OnsetTimeFrame));
				}
				return;
			}

			if (this._filterCriteria.FieldSortLevelUid[sortLevel] == SystemGuid.ProblemDiagnosisResolvedSortLevel)
			{
				if (this._filterCriteria.NewestDateFirst[sortLevel])
				{
					tagX.Append(BuildTimeFrameTag(pdX.ResolvedTimeFrame));
					tagY.Append(BuildTimeFrameTag(pdY.ResolvedTimeFrame));
				}
				else
				{
					tagX.Append(BuildTimeFrameTag(pdY.ResolvedTimeFrame));
					tagY.Append(BuildTimeFrameTag(pdX.ResolvedTimeFrame));
				}
				return;
			}

			if (this._filterCriteria.FieldSortLevelUid[sortLevel] == SystemGuid.ProblemDiagnosisProblemStatusSortLevel)
			{
				// The level's status table supplies each status uid's sort tag. For example, with
				// statuses mapped to "01" and "02", the "01" record sorts first, and an unmapped
				// status gets 99999.
				if (this._filterCriteria.ProblemStatus[sortLevel].Contains(pdX.ProblemStatusUid))
					tagX.Append((string)this._filterCriteria.ProblemStatus[sortLevel][pdX.ProblemStatusUid]);
				else
					tagX.Append(missingProblemStatusTag);

				if (this._filterCriteria.ProblemStatus[sortLevel].Contains(pdY.ProblemStatusUid))
					tagY.Append((string)this._filterCriteria.ProblemStatus[sortLevel][pdY.ProblemStatusUid]);
				else
					tagY.Append(missingProblemStatusTag);
				return;
			}

			if (this._filterCriteria.FieldSortLevelUid[sortLevel] == SystemGuid.ProblemDiagnosisProblemDurationSortLevel)
			{
				// Duration comes from the record's problem status. Acute and Undetermined get
				// their own sort keys, and every other duration type falls to the Chronic key. A
				// record with no status gets the missing tag.
				if (pdX.ProblemStatusUid != Guid.Empty)
				{
					Guid key = SystemGuid.ProblemDiagnosisDurationSortChronic;
					if (pdX.ProblemStatus.DurationType == ListProblemStatus.DurationTypes.Acute)
						key = SystemGuid.ProblemDiagnosisDurationSortAcute;
					else if (pdX.ProblemStatus.DurationType == ListProblemStatus.DurationTypes.Undetermined)
						key = SystemGuid.ProblemDiagnosisDurationSortUnknown;

					if (this._filterCriteria.ProblemDuration[sortLevel].Contains(key))
						tagX.Append((string)this._filterCriteria.ProblemDuration[sortLevel][key]);
					else
						tagX.Append(missingProblemStatusTag);
				}
				else
					tagX.Append(missingProblemStatusTag);

				if (pdY.ProblemStatusUid != Guid.Empty)
				{
					Guid key = SystemGuid.ProblemDiagnosisDurationSortChronic;
					if (pdY.ProblemStatus.DurationType == ListProblemStatus.DurationTypes.Acute)
						key = SystemGuid.ProblemDiagnosisDurationSortAcute;
					else if (pdY.ProblemStatus.DurationType == ListProblemStatus.DurationTypes.Undetermined)
						key = SystemGuid.ProblemDiagnosisDurationSortUnknown;

					if (this._filterCriteria.ProblemDuration[sortLevel].Contains(key))
						tagY.Append((string)this._filterCriteria.ProblemDuration[sortLevel][key]);
					else
						tagY.Append(missingProblemStatusTag);
				}
				else
					tagY.Append(missingProblemStatusTag);
				return;
			}

			if (this._filterCriteria.FieldSortLevelUid[sortLevel] == SystemGuid.ProblemDiagnosisRecordDateSortLevel)
			{
				if (this._filterCriteria.NewestDateFirst[sortLevel])
				{
					tagX.Append(BuildDateTag(pdX.RecordDateTime));
					tagY.Append(BuildDateTag(pdY.RecordDateTime));
				}
				else
				{
					tagX.Append(BuildDateTag(pdY.RecordDateTime));
					tagY.Append(BuildDateTag(pdX.RecordDateTime));
				}
				return;
			}
		}

		/// <summary>
		/// The first character ranks problems against diagnoses: with SortProblemFirst, problems
		/// get "0" and sort ahead; otherwise they get "1". Levels 0, 1 and 2 are then tried in
		/// turn, each only while the result is still zero, using case-insensitive comparison.
		/// </summary>
		public int Compare(object x, object y)
		{
			PatientProblemDiagnosisHistory pdX       = x as PatientProblemDiagnosisHistory;
			PatientProblemDiagnosisHistory pdY       = y as PatientProblemDiagnosisHistory;
			int       result  = 0;
			StringBuilder tagX = new StringBuilder();
			StringBuilder tagY = new StringBuilder();

			if (this._filterCriteria.SortProblemFirst)
			{
				if (pdX.IsPatientProblem)
					tagX.Append("0");
				else
					tagX.Append("1");
			}
			else
			{
				if (pdX.IsPatientProblem)
					tagX.Append("1");
				else
					tagX.Append("0");
			}

			if (this._filterCriteria.SortProblemFirst)
			{
				if (pdY.IsPatientProblem)
					tagY.Append("0");
				else
					tagY.Append("1");
			}
			else
			{
				if (pdY.IsPatientProblem)
					tagY.Append("1");
				else
					tagY.Append("0");
			}

			// This first comparison only looks at the single 0/1 flag, so case does not matter
			// here.
			result = String.Compare(tagX.ToString(), tagY.ToString());
			if (result == 0)
			{
				BuildSortTag(0, pdX, pdY, tagX, tagY);
				result = String.Compare(tagX.ToString(), tagY.ToString(), true);
			}

			if (result == 0)
			{
				BuildSortTag(1, pdX, pdY, tagX, tagY);
				result = String.Compare(tagX.ToString(), tagY.ToString(), true);
			}

			if (result == 0)
			{
				BuildSortTag(2, pdX, pdY, tagX, tagY);
				result = String.Compare(tagX.ToString(), tagY.ToString(), true);
			}

			return result;
		}
	}
}
