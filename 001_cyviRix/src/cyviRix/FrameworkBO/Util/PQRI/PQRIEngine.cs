/*
 * Tests a list of PQRI measures against one patient visit and records the outcome as visit
 * procedures and PQRIHistory rows in the visit's object context. PerformPQRI walks
 * ListPQRIMeasureList. For each measure, MeetsMeasureCriteria turns the measure's denominators
 * into VisitRuleEngine items, and each match becomes a PQRIMeasureResultItem in the sorted
 * PQRIResultSet. During the first PerformPQRI call on an instance only, a numerator flagged
 * AutoSelect is written as a performed procedure by AddPQRIMeasureNumerator, which also fills the
 * measure's history row and its qualification expiration date. FinalPreformPQRI then removes
 * procedures and history for measures that no longer qualify, and links visit diagnoses to the
 * numerator procedures. Measure definitions come from ruleObjectContext, while procedures, links
 * and history are read and written in Visit.Context.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Util.PQRI;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo.Core;
using Neo.Core.Util;
using Neo.Framework;
using cyviRix.Framework.Exceptions;

namespace cyviRix.FrameworkBO.Util.PQRI
{
	/// <summary>
	/// Summary description for PQRIEngine.
	/// </summary>
	public class PQRIEngine
	{
		/// <summary>
		/// Every rule is tested against this visit, and its Context holds all the procedures,
		/// diagnosis links and history rows that the engine finds, creates or deletes.
		/// </summary>
		private Prm.BusinessObject.Visit _visit;
		/// <summary>
		/// Holds the results of the latest PerformPQRI call and is replaced by a new list on each
		/// call. DeletePQRIMeasureNotQualified and GetAllQualifiedSelected use it to tell which
		/// measures qualified.
		/// </summary>
		private ArrayList _PQRIResultSet = new ArrayList();
		private bool _showAllPQRIRules;
		/// <summary>
		/// Caller-supplied codes that are handed to VisitRuleEngine ahead of
		/// defaultAdditionalCPTCodes; the property setter turns null into an empty string.
		/// </summary>
		private string _additionalCPTCodes = string.Empty;
		private string _additionalICD9Codes = string.Empty;
		/// <summary>
		/// Measures, denominators, numerators and procedure definitions are loaded from this
		/// context, which is separate from Visit.Context.
		/// </summary>
		protected ObjectContext ruleObjectContext;
		/// <summary>
		/// These two values are passed to VisitItemCreate and VisitItemDelete; the short
		/// constructor leaves them as an empty string and an empty guid.
		/// </summary>
		private string _currentUserName;
		private System.Guid _currentUserGuid;
		/// <summary>
		/// PerformPQRI iterates this list in order, and when it is null PerformPQRI returns an
		/// empty result set.
		/// </summary>
		private IEntityObjectList<cyviRix.Prm.BusinessObject.ListPQRIMeasure> _listPQRIMeasureList;
		/// <summary>
		/// Copied onto each VisitRuleEngine built by MeetsMeasureCriteria, together with both
		/// additional code strings.
		/// </summary>
		private bool _useAdditionalCodes = true;

		/// <summary>
		/// A semicolon-delimited list with leading and trailing semicolons that is always appended
		/// after AdditionalCPTCodes, so these codes reach VisitRuleEngine even when the caller
		/// supplies none.
		/// </summary>
		const string defaultAdditionalCPTCodes = ";99201;99202;99203;99204;99205;99211;99212;99213;99214;99215;99241;99242;99243;99244;99245;";

		public PQRIEngine(Prm.BusinessObject.Visit visit, ObjectContext ruleObjectContext) : this(visit, ruleObjectContext, string.Empty, System.Guid.Empty) { }


		public PQRIEngine(Prm.BusinessObject.Visit visit, ObjectContext ruleObjectContext, string currentUserName, System.Guid currentUserGuid)
		{
			_visit = visit;
			this.ruleObjectContext = ruleObjectContext;
			_currentUserName = currentUserName;
			_currentUserGuid = currentUserGuid;
		}

		#region Private Methods
		/// <summary>
		/// Returns true only when RecurrenceInterval is above zero and the recurrence time type is
		/// not Nothing. A measure without a RecurTimeTypeUid counts as Nothing, so it gets no
		/// expiration date.
		/// </summary>
		bool HasRecurrenceInterval(Prm.BusinessObject.ListPQRIMeasure pqriMeasure)
		{
			int reccurInt = pqriMeasure.RecurrenceInterval;
			Prm.BusinessObject.ListTimeType.TimeType recurType = Prm.BusinessObject.ListTimeType.TimeType.Nothing;
			if (pqriMeasure.RecurTimeTypeUid != System.Guid.Empty)
			{
				recurType = (ListTimeType.TimeType)pqriMeasure.RecurTimeType.TimeTypeValue;
			}

			return (reccurInt > 0 && recurType != Prm.BusinessObject.ListTimeType.TimeType.Nothing);
		}

		/// <summary>
		/// Get prior qualification expiration date previous to this one.
		/// </summary>
		NeoDate GetPriorQualificationExpirationDate(System.Guid pqriMeasureUid)
		{
			// Looks for this patient's history row for the same measure from another visit whose
			// expiration is on or after this visit's date, taking the latest expiration. That date
			// is returned only if the measure recurs, and NeoDate.Null otherwise. New history rows
			// are seeded from it, and pqriHistory_Updated uses it to restore the date.
			FetchSpecification fetchSpec = new Neo.Core.FetchSpecification(typeof(PQRIHistory));
			fetchSpec.Qualifier = Qualifier.Format("PQRIMeasureUid = {0} AND PatientUid = {1} AND QualificationExpirationDate >= {2} AND VisitUid != {3}",
				pqriMeasureUid, Visit.PatientUid, Visit.VisitDate, Visit.VisitUid);

			fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("QualificationExpirationDate", SortDirection.Descending) };
			fetchSpec.FetchLimit = 1;

			PQRIHistory pqriHistory = (PQRIHistory)Visit.Context.GetObject(fetchSpec, Neo.Core.GetObjectsRules.StartTracking);
			if (pqriHistory != null && HasRecurrenceInterval(pqriHistory.PQRIMeasure)) {
				return pqriHistory.QualificationExpirationDate;
			}
			return NeoDate.Null;
		}

		/// <summary>
		/// Sets the expiration to the visit date plus the measure's interval in its time unit,
		/// capped at the last day of the visit's year. For example, 2 weeks becomes AddDays(14),
		/// while 6 months from a mid-October visit would pass the year end and is capped.
		/// Non-recurring measures get NeoDate.Null.
		/// </summary>
		void SetQualificationExpirationDate(DateTime visitDate, PQRIHistory pqriHistory)
		{
			if (!HasRecurrenceInterval(pqriHistory.PQRIMeasure)) {
				pqriHistory.QualificationExpirationDate = NeoDate.Null;
				return;
			}

			// The cap is December 31 of the visit's year, built by parsing a month/day/year
			// string.
			NeoDate maxDate = new NeoDate(DateTime.Parse("12/31/" + visitDate.Year.ToString()));

			int reccurInt = pqriHistory.PQRIMeasure.RecurrenceInterval;
			Prm.BusinessObject.ListTimeType.TimeType recurType = Prm.BusinessObject.ListTimeType.TimeType.Nothing;
			if (pqriHistory.PQRIMeasure.RecurTimeTypeUid != System.Guid.Empty)
			{
				recurType = (ListTimeType.TimeType)pqriHistory.PQRIMeasure.RecurTimeType.TimeTypeValue;
			}

			switch (recurType)
			{
				case (Prm.BusinessObject.ListTimeType.TimeType.Days):
					pqriHistory.QualificationExpirationDate = visitDate.AddDays(reccurInt);
					break;
				case (Prm.BusinessObject.ListTimeType.TimeType.Weeks):
					pqriHistory.QualificationExpirationDate = visitDate.AddDays(reccurInt * 7);
					break;
				case (Prm.BusinessObject.ListTimeType.TimeType.Months):
					pqriHistory.QualificationExpirationDate = visitDate.AddMonths(reccurInt);
					break;
				case (Prm.BusinessObject.ListTimeType.TimeType.Years):
					pqriHistory.QualificationExpirationDate = visitDate.AddYears(reccurInt);
					break;
				// Any other time type clears the date and returns before the cap is applied.
				default:
					pqriHistory.QualificationExpirationDate = NeoDate.Null;
					return;
			}

			if (pqriHistory.QualificationExpirationDate > maxDate) {
				pqriHistory.QualificationExpirationDate = maxDate;
			}
		}

		/// <summary>
		/// Adds only the first numerator flagged AutoSelect, in the order of
		/// PQRINumeratorPQRIMeasure, even if several are flagged. It does nothing on a completed
		/// visit or once performDefaultNumerator has been cleared at the end of PerformPQRI.
		/// </summary>
		void CheckForDefaultNumerator(Prm.BusinessObject.ListPQRIMeasure pqriMeasure, System.Guid qualifyingVisitDiagnosisUid)
		{
			if (Visit.IsCompleted)
			{
				//Too late because visit is completed.
				return;
			}

			if (!performDefaultNumerator)
			{
				return;
			}

			foreach (PQRINumerator pqriNumerator in pqriMeasure.PQRINumeratorPQRIMeasure)
			{
				if (pqriNumerator.AutoSelect)
				{
					AddPQRIMeasureNumerator(true, pqriMeasure.PQRIMeasureUid, qualifyingVisitDiagnosisUid, new System.Guid[] { pqriNumerator.PQRINumeratorUid });
					return;
				}
			}
		}

		/// <summary>
		/// Returns false without touching the result set when the measure does not qualify. On a
		/// match it builds a result item and appends it to _PQRIResultSet. A history row is found
		/// or created only for active measures or measure 125, and addHistoryOnly suppresses only
		/// the default numerator, not the creation of the history row.
		/// </summary>
		bool PerformPQRIMeasure(Prm.BusinessObject.ListPQRIMeasure measure, bool addHistoryOnly)
		{
			System.Guid qualifyingVisitDiagnosisUid = System.Guid.Empty;
			if (!MeetsMeasureCriteria(measure.PQRIMeasureUid, out qualifyingVisitDiagnosisUid))
			{
				return false;
			}
			PQRIMeasureResultItem resultItem = new PQRIMeasureResultItem(measure.PQRIMeasureUid);

			resultItem.QualifyingVisitDiagnosisUid = qualifyingVisitDiagnosisUid;

			// The disease group, Name and notes are copied only when their columns are not DB
			// null, otherwise the item keeps its defaults.
			if (measure.PQRIDiseaseGroupUid != System.Guid.Empty && !measure.PQRIDiseaseGroup.IsDBNullValue("Name"))
			{
				resultItem.DiseaseGroup = measure.PQRIDiseaseGroup.Name;
			}

			if (!measure.IsDBNullValue("Name"))
			{
				resultItem.Name = measure.Name;
			}
			if (!measure.IsDBNullValue("Note"))
			{
				resultItem.Notes = measure.Notes;
			}

			Prm.BusinessObject.PQRIHistory pqriHistory = null;
			if (measure.Inactive == false || measure.PQRIMeasureUid == SystemGuid.PQRIMeasure125Adoption_e_Prescribing)
			{
				// The row is created here with createRow true, so the default numerator added next
				// updates this same row rather than a new one.
				pqriHistory = FindPQRIHistoryRow(measure.PQRIMeasureUid, false, true);
				if (!addHistoryOnly)
				{
					CheckForDefaultNumerator(measure, resultItem.QualifyingVisitDiagnosisUid);
				}
			}
			// The item carries the history's procedure and expiration date, so callers can see
			// whether a numerator is recorded and how long the qualification lasts.
			if (pqriHistory != null)
			{
				resultItem.VisitProcedureUid = pqriHistory.VisitProcedureUid;
				resultItem.PassRecurrenceInterval = pqriHistory.QualificationExpirationDate;
			}

			_PQRIResultSet.Add(resultItem);

			return true;

		}

		/// <summary>
		/// Adds a VisitProcedureDiagnosis for the procedure only when no performed link for it
		/// exists yet in the local context. With no qualifying diagnosis it falls back to the
		/// visit's first diagnosis by DisplayOrder, and if the visit has none, it does nothing. The
		/// new link copies that diagnosis's DisplayOrder.
		/// </summary>
		void LinkDxVisitProcedure(System.Guid visitProcedureUid, System.Guid qualifyingVisitDiagnosisUid)
		{
			if (visitProcedureUid == Guid.Empty)
			{
				return;
			}

			if (qualifyingVisitDiagnosisUid == Guid.Empty)
			{
				IEntityObjectList<Prm.BusinessObject.VisitDiagnosis> visitDiagnosisList = _visit.VisitDiagnosisVisit.GetSortedList("DisplayOrder", Neo.Core.SortDirection.Ascending);
				if (visitDiagnosisList != null && visitDiagnosisList.Count > 0)
				{
					qualifyingVisitDiagnosisUid = visitDiagnosisList[0].VisitDiagnosisUid;
				}
			}

			if (qualifyingVisitDiagnosisUid == Guid.Empty)
			{
				return;
			}

			FetchSpecification fetchSpec = new Neo.Core.FetchSpecification(typeof(VisitProcedureDiagnosis));
			// Any existing link on a performed procedure means it is already linked, so a second
			// link is never added.
			fetchSpec.Qualifier = Qualifier.Format("VisitProcedure.IsPerformed = 1 AND VisitProcedureUid = {0}", visitProcedureUid);

			IEntityObjectList<Prm.BusinessObject.VisitProcedureDiagnosis> visitProceduresDiagnosisList = this.Visit.Context.GetLocalObjects(fetchSpec) as IEntityObjectList<Prm.BusinessObject.VisitProcedureDiagnosis>;
			Prm.BusinessObject.VisitDiagnosis visitDiagnosis = this.Visit.Context.GetLocalObject(typeof(VisitDiagnosis), qualifyingVisitDiagnosisUid) as Prm.BusinessObject.VisitDiagnosis;

			if (visitProceduresDiagnosisList == null || visitProceduresDiagnosisList.Count == 0)
			{
				//If the measure qualified because of a dx, but no orders are available.  Link one of the
				//qualifying dx in the visit just in case it was a dx orders that qualified the measure.
				Prm.BusinessObject.VisitProcedureDiagnosis newVisitProcedureDiagnosis = this.Visit.Context.CreateObject<Prm.BusinessObject.VisitProcedureDiagnosis>();
				newVisitProcedureDiagnosis.VisitProcedureUid = visitProcedureUid;
				newVisitProcedureDiagnosis.VisitDiagnosisUid = qualifyingVisitDiagnosisUid;
				newVisitProcedureDiagnosis.DisplayOrder = visitDiagnosis.DisplayOrder;
			}

		}

		/// <summary>
		/// Searches only locally loaded objects for performed procedures of this visit that match
		/// the numerator's procedure and all four of its modifiers.
		/// </summary>
		IEntityObjectList<Prm.BusinessObject.VisitProcedure> FindVisitProcedureForNumerator(Prm.BusinessObject.PQRINumerator pqriNumerator)
		{
			using (ObjectContextUnloadType contextUnloadType = new ObjectContextUnloadType(pqriNumerator.Context, typeof(Prm.BusinessObject.ListProcedure)))
			{
				FetchSpecification fetchSpec = new Neo.Core.FetchSpecification(typeof(VisitProcedure));
				fetchSpec.Qualifier = Qualifier.Format("IsPerformed = 1 AND VisitUid = {0}" + " AND ProcedureUid = {1}" +
					" AND ProcedureModifier1Uid = {2}" +
					" AND ProcedureModifier2Uid = {3}" +
					" AND ProcedureModifier3Uid = {4}" +
					" AND ProcedureModifier4Uid = {5}",
					Visit.VisitUid,
					pqriNumerator.ProcedureUid,
					pqriNumerator.Procedure.ProcedureModifier1Uid,
					pqriNumerator.Procedure.ProcedureModifier2Uid,
					pqriNumerator.Procedure.ProcedureModifier3Uid,
					pqriNumerator.Procedure.ProcedureModifier4Uid
					);

				return this.Visit.Context.GetLocalObjects(fetchSpec) as IEntityObjectList<Prm.BusinessObject.VisitProcedure>;
			}
		}

		/// <summary>
		/// Finds which numerator this visit's history row records for the measure, then links the
		/// diagnosis to performed procedures for that numerator and each following one in
		/// DisplayOrder. It stops after the first numerator in that run whose operator is OR. For
		/// example, with A(AND), B(OR), C and A recorded, A and B are linked and C is not.
		/// </summary>
		void LinkDxByMeasure(System.Guid pqriMeasureUid, System.Guid qualifyingVisitDiagnosisUid)
		{
			FetchSpecification fetchSpec = new Neo.Core.FetchSpecification(typeof(PQRINumerator));
			fetchSpec.Qualifier = Qualifier.Format("PQRIMeasureUid = {0}", pqriMeasureUid);

			IEntityObjectList<PQRINumerator> pqriNumeratorList = ruleObjectContext.GetLocalObjects(fetchSpec) as IEntityObjectList<PQRINumerator>;
			// The in-place sort sets the order that both loops below depend on to decide where
			// linking starts and stops.
			pqriNumeratorList.Sort("DisplayOrder", Neo.Core.SortDirection.Ascending);


			System.Guid pqriNumeratorUid = Guid.Empty;

			//Only find the numerator that is selected.  If there is no numerator selected, then don't attempt to link.
			foreach (PQRINumerator pqriNumerator in pqriNumeratorList)
			{
				FetchSpecification fetchSpec3 = new Neo.Core.FetchSpecification(typeof(PQRIHistory));
				fetchSpec3.Qualifier = Qualifier.Format("PQRIMeasureUid = {0} AND VisitUid = {1}", pqriMeasureUid, Visit.VisitUid);

				IEntityObjectList<PQRIHistory> pqriHistoryNumeratorList = Visit.Context.GetLocalObjects(fetchSpec3) as IEntityObjectList<PQRIHistory>;
				foreach (PQRIHistory qpriHistory in pqriHistoryNumeratorList)
				{
					pqriNumeratorUid = qpriHistory.PQRINumeratorUid;
					break;
				}

				// The history lookup does not depend on the numerator, so one lookup suffices.
				break;

			}


			if (pqriNumeratorUid == Guid.Empty)
			{
				//No numerator was performed so don't map it.
				return;
			}

			//Link dxs to visit procedures.
			bool startLinking = false;
			foreach (PQRINumerator pqriNumerator in pqriNumeratorList)
			{
				if (!startLinking)
				{
					// Once set, startLinking stays true, so numerators before the recorded one are
					// skipped and all later ones are processed until an OR.
					startLinking = (pqriNumerator.PQRINumeratorUid == pqriNumeratorUid);
				}

				if (startLinking)
				{
					IEntityObjectList<VisitProcedure> visitProcedureList = FindVisitProcedureForNumerator(pqriNumerator);

					foreach (VisitProcedure vp in visitProcedureList)
					{
						if (vp.IsPerformed)
						{
							this.LinkDxVisitProcedure(vp.VisitProcedureUid, qualifyingVisitDiagnosisUid);
						}
					}

					// An OR numerator ends the chain after its own procedures are linked.
					if (pqriNumerator.OperativeMiscUid.Equals(Prm.BusinessObject.SystemGuid.PQRIOperatorOR))
					{
						return;
					}
				}

			}




		}

		/// <summary>
		/// Deletes this visit's measure-tagged performed procedures and history rows whose measure
		/// is absent from _PQRIResultSet, meaning it did not qualify in the latest PerformPQRI.
		/// Guids are gathered first and deleted afterward, so nothing is deleted while a fetched
		/// list is being walked.
		/// </summary>
		void DeletePQRIMeasureNotQualified()
		{
			ArrayList guidList = new ArrayList();

			FetchSpecification fetchSpec = new Neo.Core.FetchSpecification(typeof(VisitProcedure));
			fetchSpec.Qualifier = Qualifier.Format("IsPerformed = 1 AND VisitUid = {0}", Visit.VisitUid);

			IEntityObjectList<VisitProcedure> visitProcedureList = Visit.Context.GetLocalObjects(fetchSpec) as IEntityObjectList<VisitProcedure>;
			foreach (VisitProcedure vItem in visitProcedureList)
			{
				if (vItem.IsPerformed && vItem.PQRIMeasureUid != Guid.Empty)
				{
					// Here found stays true when the measure is not among the results, which marks
					// the procedure for deletion.
					bool found = true;
					foreach (PQRIMeasureResultItem result in _PQRIResultSet)
					{
						if (result.PQRIMeasureUid == vItem.PQRIMeasureUid)
						{
							found = false;
							break;
						}
					}
					if (found)
					{
						guidList.Add(vItem.VisitProcedureUid);
					}
				}
			}

			//Delete visit procedure records.
			for (int i = 0; i < guidList.Count; i++)
			{
				// Each object is looked up again by guid and rechecked, because an earlier delete
				// may have affected it.
				VisitProcedure deleteVisitProcedure = Visit.Context.GetLocalObject(typeof(VisitProcedure), (System.Guid)guidList[i]) as VisitProcedure;
				if (deleteVisitProcedure != null && deleteVisitProcedure.IsPerformed)
				{
					deleteVisitProcedure.Delete();
				}
			}


			guidList = new ArrayList();

			FetchSpecification fetchSpec2 = new Neo.Core.FetchSpecification(typeof(PQRIHistory));
			fetchSpec2.Qualifier = Qualifier.Format("VisitUid = {0}", Visit.VisitUid);

			IEntityObjectList<PQRIHistory> pqriHistoryList = Visit.Context.GetLocalObjects(fetchSpec2) as IEntityObjectList<PQRIHistory>;
			foreach (PQRIHistory vItem in pqriHistoryList)
			{
				if (vItem.PQRIMeasureUid != Guid.Empty)
				{
					// As above, true means the history's measure did not qualify.
					bool found = true;
					foreach (PQRIMeasureResultItem result in _PQRIResultSet)
					{
						if (result.PQRIMeasureUid == vItem.PQRIMeasureUid)
						{
							found = false;
							break;
						}
					}
					if (found)
					{
						guidList.Add(vItem.PQRIHistoryUid);
					}
				}
			}

			//Delete PQRI history records.
			for (int i = 0; i < guidList.Count; i++)
			{
				PQRIHistory pqriHistory = Visit.Context.GetLocalObject(typeof(Prm.BusinessObject.PQRIHistory), (System.Guid)guidList[i]) as Prm.BusinessObject.PQRIHistory;
				if (pqriHistory != null)
				{
					pqriHistory.Delete();
				}
			}
		}

		/// <summary>
		/// Runs PerformPQRI(false) when there are no results yet, which may add default numerators.
		/// Returns false if any qualified measure other than 125 has a history row with no
		/// procedure. Measures without a history row, and an empty result set, count as selected.
		/// </summary>
		private bool GetAllQualifiedSelected()
		{
			if (_PQRIResultSet == null || _PQRIResultSet.Count == 0)
			{
				this.PerformPQRI(false);
			}
			foreach (PQRIMeasureResultItem resultRow in _PQRIResultSet)
			{
				//Skip measure 125 because its an eprescribing with zero performed items.
				if (resultRow.PQRIMeasureUid != SystemGuid.PQRIMeasure125Adoption_e_Prescribing)
				{
					Prm.BusinessObject.PQRIHistory pqriHistory = this.FindPQRIHistoryRow(resultRow.PQRIMeasureUid, false, false);
					if (pqriHistory != null && pqriHistory.VisitProcedureUid == Guid.Empty)
					{
						return false;
					}
				}
			}
			return true;
		}
		#endregion

		#region Pubic Accessors
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		[Description("Patient visit to test PQRI measurement rules against.")]
		public cyviRix.Prm.BusinessObject.Visit Visit
		{
			// Replacing the visit redirects all later lookups and writes, but does not clear
			// PQRIResultSet from the old visit.
			get { return _visit; }
			set { _visit = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		[Description("List of PQRI measurement rules to test.")]
		public IEntityObjectList<Prm.BusinessObject.ListPQRIMeasure> ListPQRIMeasureList
		{
			get { return _listPQRIMeasureList; }
			set { _listPQRIMeasureList = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		[Description("Gets or sets to show all qualified PQRI rules.  When \"false\" (the default value) will show only PQRI rules that have not been applied before or are past the recurrence interval.")]
		public bool ShowAllPQRIRules
		{
			get { return _showAllPQRIRules; }
			set { _showAllPQRIRules = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets the list of the PQRI rules that have been qualified by PQRI rules engine.")]
		public ArrayList PQRIResultSet
		{
			// PerformPQRI replaces this list on every call, so a list set here is lost on the next
			// run.
			get { return _PQRIResultSet; }
			set { _PQRIResultSet = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Description("Additional CPT codes that are not in apart of a visit or in the object context.  Will be used in both \"IsCPTCodeSPPresent\" and \"IsCPTCodeSOPresent\".")]
		public string AdditionalCPTCodes
		{
			get { return _additionalCPTCodes; }
			set
			{
				// Null becomes an empty string, unlike AdditionalICD9Codes, which is stored as
				// given.
				if (string.IsNullOrEmpty(value))
				{
					_additionalCPTCodes = string.Empty;
				}
				else
				{
					_additionalCPTCodes = value;
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Description("Additional ICD9 codes that are not in apart of a visit or in the object context. Will be used in both \"IsVisitICD9CodePresent\" and \"IsHistoryActiveICD9CodePresent\".")]
		public string AdditionalICD9Codes
		{
			get { return _additionalICD9Codes; }
			set { _additionalICD9Codes = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		[Description("When \"true\" the additional codes in properties \"AdditionalCPTCodes\" and \"AdditionalICD9Codes\" are used to qualify rules.")]
		public bool UseAdditionalCodes
		{
			get { return _useAdditionalCodes; }
			set { _useAdditionalCodes = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		[Description("Get or set the current logged in user name.")]
		public string CurrentUserName
		{
			get { return _currentUserName; }
			set { _currentUserName = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		[Description("Get or set the current logged in user guid.")]
		public System.Guid CurrentUserGuid
		{
			get { return _currentUserGuid; }
			set { _currentUserGuid = value; }
		}

		public bool IsAllQualifiedSelected
		{
			get
			{
				// Reading this property may run PerformPQRI and so change the visit's procedures
				// and history.
				return GetAllQualifiedSelected();
			}
		}
		#endregion

		#region Before PQRI perform
		/// <summary>
		/// Stays true until the first PerformPQRI completes, so default numerators are only added
		/// on that first pass.
		/// </summary>
		private bool performDefaultNumerator = true;

		/// <summary>
		/// Same test as the two-argument overload, with the qualifying diagnosis discarded.
		/// </summary>
		public bool MeetsMeasureCriteria(System.Guid pqriMeasureUid)
		{
			System.Guid qualifyingVisitDiagnosisUid = System.Guid.Empty;
			return MeetsMeasureCriteria(pqriMeasureUid, out qualifyingVisitDiagnosisUid);
		}

		/// <summary>
		/// Returns false when the visit has no payor plan, when the measure is missing or inactive
		/// (except measure 125), or when it has no denominators. Each denominator becomes an engine
		/// item: the ICD9 code type maps to ICD9Code and any other type to BothVisitCPTCode. An
		/// operator guid that matches none of the four known values leaves the item's default
		/// operative. On success it returns the engine's qualifying diagnosis.
		/// </summary>
		public bool MeetsMeasureCriteria(System.Guid pqriMeasureUid, out System.Guid qualifyingVisitDiagnosisUid)
		{
			qualifyingVisitDiagnosisUid = System.Guid.Empty;

			Guid payorInsuraceCompanyPlanUid = Guid.Empty;
			bool capValueClinicalQuality = false;
			_visit.GetInsuranceQualityReportingInitiatives(ref payorInsuraceCompanyPlanUid, ref capValueClinicalQuality);
			// Only the payor plan guid is checked, so a visit without a plan never qualifies for
			// any measure.
			if (payorInsuraceCompanyPlanUid == Guid.Empty)
			{
				return false;
			}

			//Create an array to hold the PQRI denominator objects.  This is used to pass to the VisitRuleEngine.
			VisitRuleEngineItemList ruleItems = new VisitRuleEngineItemList();
			Prm.BusinessObject.ListPQRIMeasure measure = ruleObjectContext.GetObjectFromTable<Prm.BusinessObject.ListPQRIMeasure>(pqriMeasureUid, Neo.Core.ObjectContext.LoadRules.LoadAllAlways);
			if (measure == null || (measure.Inactive == true && measure.PQRIMeasureUid != SystemGuid.PQRIMeasure125Adoption_e_Prescribing))
			{
				//Don't perform rule if measure inactive and not measure 125
				return false;
			}

			foreach (PQRIDenominator den in measure.PQRIDenominatorPQRIMeasure)
			{
				VisitRuleEngineItem ruleItem = new VisitRuleEngineItem();

				ruleItem.Order = den.DisplayOrder;
				ruleItem.Codes = den.Codes;

				if (den.CodeTypeMiscUid.Equals(Prm.BusinessObject.SystemGuid.PQRICodeTypeICD9))
				{
					ruleItem.DataType = VisitRuleEngineDataType.ICD9Code;
				}
				else
				{
					ruleItem.DataType = VisitRuleEngineDataType.BothVisitCPTCode;
				}

				if (den.OperativeMiscUid.Equals(Prm.BusinessObject.SystemGuid.PQRIOperatorAND))
				{
					ruleItem.Operative = VisitRuleEngineOperative.And;
				}
				else if (den.OperativeMiscUid.Equals(Prm.BusinessObject.SystemGuid.PQRIOperatorOR))
				{
					ruleItem.Operative = VisitRuleEngineOperative.Or;
				}
				else if (den.OperativeMiscUid.Equals(Prm.BusinessObject.SystemGuid.PQRIOperatorNOTAND))
				{
					ruleItem.Operative = VisitRuleEngineOperative.NotAnd;
				}
				else if (den.OperativeMiscUid.Equals(Prm.BusinessObject.SystemGuid.PQRIOperatorNOTOR))
				{
					ruleItem.Operative = VisitRuleEngineOperative.NotOr;
				}
				ruleItems.Add(ruleItem);
			}

			if (ruleItems.Count == 0)
			{
				return false;
			}

			VisitRuleEngine visitRuleEngine = new VisitRuleEngine(ruleItems, _visit);
			visitRuleEngine.UseAdditionalCodes = this._useAdditionalCodes;
			// Example: a caller value of ";12345" becomes ";12345;99201;...", keeping the codes
			// delimited.
			visitRuleEngine.AdditionalCPTCodes = this._additionalCPTCodes + defaultAdditionalCPTCodes;
			visitRuleEngine.AdditionalICD9Codes = this._additionalICD9Codes;

			
			if (!visitRuleEngine.PreformRule())
			{
				return false;
			}

			qualifyingVisitDiagnosisUid = visitRuleEngine.QualifyingVisitDiagnosisUid;
			return true;
		}
		#endregion

		#region During PQRI Perform (Calculation Rules)

		/// <summary>
		/// Writes numerators as performed procedures tagged with the measure and updates the
		/// history row. Existing tagged procedures are reused by position, one per numerator.
		/// Otherwise a matching performed procedure is used, or a new one is created, and surplus
		/// existing ones are deleted. For example, three existing procedures and two numerators
		/// reuse the first two and delete the third. Auto-selection can return false without
		/// changes.
		/// </summary>
		public bool AddPQRIMeasureNumerator(bool autoSelected, Guid pqriMeasureUid, Guid qualifyingVisitDiagnosisUid, params System.Guid[] pqriNumeratorUids)
		{
			if (pqriMeasureUid == System.Guid.Empty)
			{
				throw new DeveloperException("Parameter 'pqriMeasureUid' cannot be an empty guid.");
			}

			FetchSpecification fetchSpec = new Neo.Core.FetchSpecification(typeof(VisitProcedure));
			fetchSpec.Qualifier = Qualifier.Format("IsPerformed = 1 AND IsDelete = 0 AND PQRIMeasureUid = {0} AND VisitUid = {1}", pqriMeasureUid, _visit.VisitUid);

			IEntityObjectList<Prm.BusinessObject.VisitProcedure> visitProcedureList = this.Visit.Context.GetLocalObjects(fetchSpec) as IEntityObjectList<Prm.BusinessObject.VisitProcedure>;

			// Creates the row if it is missing, with AutoSelected set to autoSelected and the
			// expiration seeded from an earlier visit.
			Prm.BusinessObject.PQRIHistory pqriHistory = this.FindPQRIHistoryRow(pqriMeasureUid, autoSelected, true);

			// A user override blocks every automatic selection for this measure on this visit.
			if (autoSelected && pqriHistory.UserOverrodeAutoSelect)
			{
				return false;
			}

			// For auto-selection on a row not yet marked auto-selected, existing procedures for
			// the measure are left alone; otherwise the row becomes auto-selected.
			if (autoSelected && !pqriHistory.AutoSelected)
			{
				if (!pqriHistory.AutoSelected && visitProcedureList.Count > 0)
				{
					return false;
				}
				pqriHistory.AutoSelected = true;
			}

			// With nothing recorded yet, auto-selection is skipped when the row already has an
			// expiration date, such as one carried over from an earlier visit that is still in
			// force.
			if (visitProcedureList.Count == 0 & autoSelected)
			{
				if (pqriHistory.QualificationExpirationDate.HasValue)
				{
					return false;
				}
			}

			using (ObjectContextUnloadType contextUnloadType = new ObjectContextUnloadType(ruleObjectContext, typeof(Prm.BusinessObject.ListProcedure)))
			{
				int visitProcedureIndex = 0;
				bool firstTime = true;
				foreach (System.Guid pqriNumeratorUid in pqriNumeratorUids)
				{
					// Numerator definitions are loaded from ruleObjectContext, not from the
					// visit's context.
					Prm.BusinessObject.PQRINumerator pqriNumerator = ruleObjectContext.GetObjectFromTable<Prm.BusinessObject.PQRINumerator>(pqriNumeratorUid, Neo.Core.ObjectContext.LoadRules.LoadAllAlways);

					Prm.BusinessObject.VisitProcedure visitProcedure = null;
					if (visitProcedureList.Count > visitProcedureIndex)
					{
						visitProcedure = visitProcedureList[visitProcedureIndex++];
					}

					if (visitProcedure == null)
					{
						foreach (Prm.BusinessObject.VisitProcedure vp in this.FindVisitProcedureForNumerator(pqriNumerator))
						{
							// DisplayOrder is reset to 0 so the reused procedure is renumbered
							// after the visit's others below.
							if (vp.IsPerformed && !vp.IsDelete && vp.ProcedureUid == pqriNumerator.ProcedureUid)
							{
								visitProcedure = vp;
								visitProcedure.DisplayOrder = 0;
								break;
							}
						}
					}

					if (visitProcedure == null)
					{
						// Otherwise the procedure is created through VisitItemCreate with the
						// current user's name and guid.
						if (autoSelected && this.Visit.IsCompleted && this.Visit.VisitDate == NeoDate.Today)
						{
							//This happen for instance when the visit only has registered/intake/triage templates that autofill.
							//Create orders without add, if update, but otherwise will not save.  Then after addVisit completes
							//the orders will be saved.  The AutoSelect setting for History should not be true!
							visitProcedure = this.Visit.Context.CreateObject<Prm.BusinessObject.VisitProcedure>();
							visitProcedure.VisitUid = this.Visit.VisitUid;
						}
						else
						{
							visitProcedure = _visit.VisitItemCreate<Prm.BusinessObject.VisitProcedure>(_currentUserName, _currentUserGuid);
						}
						visitProcedure.DisplayOrder = 0;
						visitProcedure.IsPerformed = true;
					}

					// New or reused procedures go after the existing ones: a visit with 4
					// procedures gives DisplayOrder 4 + 999 = 1003.
					if (visitProcedure.DisplayOrder == 0)
					{
						visitProcedure.DisplayOrder = this._visit.VisitProcedureVisit.Count + 999;
					}

					// Only the procedure's first category link is used.
					if (pqriNumerator.Procedure.RelProcedureCategoryProcedure.Count > 0)
					{
						visitProcedure.ProcedureCategoryUid = pqriNumerator.Procedure.RelProcedureCategoryProcedure[0].ProcedureCategoryUid;
					}

					visitProcedure.PQRIMeasureUid = pqriMeasureUid;
					visitProcedure.SetProcedure(pqriNumerator.Procedure as IProcedure);
					visitProcedure.ProcedureModifier1Uid = pqriNumerator.Procedure.ProcedureModifier1Uid;
					visitProcedure.ProcedureModifier2Uid = pqriNumerator.Procedure.ProcedureModifier2Uid;
					visitProcedure.ProcedureModifier3Uid = pqriNumerator.Procedure.ProcedureModifier3Uid;
					visitProcedure.ProcedureModifier4Uid = pqriNumerator.Procedure.ProcedureModifier4Uid;
					visitProcedure.Unit = 1;
					visitProcedure.IsEM = pqriNumerator.Procedure.IsEM;


					visitProcedure.UpdateCompleted();

					// Each procedure is linked to the qualifying diagnosis, or to the visit's
					// first diagnosis when none is given.
					LinkDxVisitProcedure(visitProcedure.VisitProcedureUid, qualifyingVisitDiagnosisUid);

					// Only the first numerator's procedure and guid go into history, and the
					// expiration is recalculated from the visit date, replacing any seeded value.
					if (firstTime)
					{

						firstTime = false;
						this.SetQualificationExpirationDate(this._visit.VisitDate, pqriHistory);
						pqriHistory.VisitProcedureUid = visitProcedure.VisitProcedureUid;
						pqriHistory.PQRINumeratorUid = pqriNumeratorUid;
						pqriHistory.AutoSelected = autoSelected;
					}

				}

				// Existing procedures left over past the number of numerators are deleted; with no
				// numerators passed, all of them are.
				for (; visitProcedureIndex < visitProcedureList.Count; visitProcedureIndex++)
				{
					_visit.VisitItemDelete(visitProcedureList[visitProcedureIndex], this._currentUserName, this._currentUserGuid);
				}
			}

			return true;
		}

		/// <summary>
		/// Same as the four-argument overload with userOverrodeAutoSelect false, which also clears
		/// any earlier override on a kept history row.
		/// </summary>
		public void DeletePQRIMeasure(System.Guid pqriMeasureUid, bool deletePQRIHistory, bool onlyDeleteIfAutoSelect)
		{
			DeletePQRIMeasure(pqriMeasureUid, deletePQRIHistory, onlyDeleteIfAutoSelect, false);
		}

		/// <summary>
		/// Does nothing when onlyDeleteIfAutoSelect is set and an existing history row was not
		/// auto-selected. Otherwise it deletes every performed procedure tagged with the measure.
		/// The history row is deleted only when requested and not overridden; otherwise it is kept
		/// with AutoSelected false and the override flag set to the argument.
		/// </summary>
		public void DeletePQRIMeasure(System.Guid pqriMeasureUid, bool deletePQRIHistory, bool onlyDeleteIfAutoSelect, bool userOverrodeAutoSelect)
		{
			Prm.BusinessObject.PQRIHistory pqriHistory = this.FindPQRIHistoryRow(pqriMeasureUid, false, false);
			if (onlyDeleteIfAutoSelect && pqriHistory != null && !pqriHistory.AutoSelected)
			{
				return;
			}



			IEntityObjectList<Prm.BusinessObject.VisitProcedure> visitProcedureList = _visit.VisitProcedureVisit.Find("IsPerformed = 1 AND PQRIMeasureUid={0}", pqriMeasureUid);
			for (int i = visitProcedureList.Count - 1; i >= 0; i--)
			{
				_visit.VisitItemDelete(visitProcedureList[i], this._currentUserName, this._currentUserGuid);
			}

			if (pqriHistory != null)
			{
				if (deletePQRIHistory && !pqriHistory.UserOverrodeAutoSelect)
				{
					pqriHistory.Delete();
				}
				else
				{
					pqriHistory.AutoSelected = false;
					pqriHistory.UserOverrodeAutoSelect = userOverrodeAutoSelect;
				}
			}
		}

		/// <summary>
		/// Returns the first history row matching this visit, measure and patient, creating and
		/// seeding one when none exists and createRow is true. RegisterForColumnChanges is called
		/// for every lookup that returns a row, so pqriHistory_Updated watches its
		/// VisitProcedureUid.
		/// </summary>
		public Prm.BusinessObject.PQRIHistory FindPQRIHistoryRow(System.Guid pqriMeasureUid, bool autoSelected, bool createRow)
		{
			Prm.BusinessObject.PQRIHistoryFactory factory = new Prm.BusinessObject.PQRIHistoryFactory(_visit.Context);
			Prm.BusinessObject.PQRIHistory pqriHistory = factory.FindFirst("VisitUid = {0} AND PQRIMeasureUid = {1} AND PatientUid = {2}", _visit.VisitUid, pqriMeasureUid, _visit.PatientUid);
			if (pqriHistory == null && createRow)
			{
				pqriHistory = factory.CreateObject();
				pqriHistory.VisitUid = _visit.VisitUid;
				pqriHistory.PQRIMeasureUid = pqriMeasureUid;
				pqriHistory.PatientUid = this._visit.PatientUid;
				pqriHistory.AutoSelected = autoSelected;
				pqriHistory.QualificationExpirationDate = GetPriorQualificationExpirationDate(pqriMeasureUid);
			}

			if (pqriHistory != null)
			{
				pqriHistory.Context.RegisterForColumnChanges(new Neo.Core.Util.ColumnChangeBroker.ColumnChangeHandler(pqriHistory_Updated), "VisitProcedureUid", pqriHistory);
			}

			return pqriHistory;
		}

		/// <summary>
		/// Acts only when the proposed value is DBNull, and then gets the prior visit's date, or
		/// Null when there is none or the measure does not recur.
		/// </summary>
		void pqriHistory_Updated(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			//Exercute when the VisitProcedureUid is set to a Guid.empty.  Before VisitProcedureUid set to empty, 
			//PQRIHistoryID remains active when the order was performed.  When the order is deleted, but the 
			//PQRIHistoryID remains active, then the measure will no longer qualify.  This code small code here
			//will reset the PQRIHistoryID pass interval back to the previous one.

			if (e.Column.ColumnName == "VisitProcedureUid" && e.ProposedValue == DBNull.Value)
			{
				Prm.BusinessObject.PQRIHistory pqriHistory = (Prm.BusinessObject.PQRIHistory)sender;
				pqriHistory.QualificationExpirationDate = this.GetPriorQualificationExpirationDate(pqriHistory.PQRIMeasureUid);
			}
		}

		/// <summary>
		/// Measures are processed in list order, and the results are sorted with
		/// PQRIResultComparer(false) before being returned and kept.
		/// </summary>
		public ArrayList PerformPQRI(bool addHistoryOnly)
		{
			_PQRIResultSet = new ArrayList();

			if (_listPQRIMeasureList != null)
			{
				foreach (Prm.BusinessObject.ListPQRIMeasure measure in _listPQRIMeasureList)
				{
					PerformPQRIMeasure(measure, addHistoryOnly);
				}
			}

			// This is cleared even when the measure list is null, so default numerators are never
			// added after the first call.
			performDefaultNumerator = false;
			_PQRIResultSet.Sort(new PQRIResultComparer(false));
			return _PQRIResultSet;
		}

		public void FinalPreformPQRI()
		{
			FinalPreformPQRI(false);
		}

		/// <summary>
		/// The order matters. Results must be fresh before non-qualifying data is deleted, and
		/// linking runs only on what remains. The second pass links every history row of the visit
		/// using the first visit diagnosis, while LinkDxVisitProcedure skips procedures that are
		/// already linked, so none gets two links.
		/// </summary>
		public void FinalPreformPQRI(bool addHistoryOnly)
		{
			_PQRIResultSet = PerformPQRI(addHistoryOnly);
			DeletePQRIMeasureNotQualified();

			foreach (PQRIMeasureResultItem measureItem in _PQRIResultSet)
			{
				LinkDxByMeasure(measureItem.PQRIMeasureUid, measureItem.QualifyingVisitDiagnosisUid);
			}

			//Must perform a FetchSpecification query because the "MeasureResultItem" list in not complete
			//because not all the measures meet the visit and other qualification rules.  Checking this list
			//will not be a complete list.

			FetchSpecification fetchSpec = new Neo.Core.FetchSpecification(typeof(Prm.BusinessObject.PQRIHistory));
			fetchSpec.Qualifier = Qualifier.Format("VisitUid = {0}", this.Visit.VisitUid);
			IEntityObjectList<Prm.BusinessObject.PQRIHistory> pqriList = this.Visit.Context.GetLocalObjects(fetchSpec) as IEntityObjectList<Prm.BusinessObject.PQRIHistory>;
			foreach (Prm.BusinessObject.PQRIHistory pqriHistory in pqriList)
			{
				LinkDxByMeasure(pqriHistory.PQRIMeasureUid, System.Guid.Empty);
			}

		}


		#endregion
	}
}
