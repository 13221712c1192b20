/*
 * Supplies the history content source's field-name tokens and the helpers that decide which
 * history data to load, check restrictions, format ages, build problem-story HTML and order
 * medication history. Each Needs check reads its answer from the shared Needs dictionary when one
 * is stored, and otherwise works it out from the requested fields and stores it. The problem-story
 * methods walk patientDXHistoryList, fetch notes through _persistentNoteService as of asOfDate,
 * and keep a problem only when visit filtering allows it, using withinVisit, withinVisitUid and
 * visitDiagnoses. FormatHtmlString receives the joined HTML. DrugHistoryListSortCompare orders
 * medications by comparing a sort string built from each one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using cyviRix.Framework;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Security;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Util.DataFormatters
{
	/// <summary>
	/// Summary description for HistoryContentSource.
	/// </summary>
	public partial class HistoryContentSource : ContentSourceBase
	{

        #region History Content Names

        /// <summary>
		/// These names are the content triggers within an HTML source
		/// that will be replaced with the appropriate history data
		/// </summary>
		public enum FieldNames
		{
			/// <summary>
			/// Members are turned into text with ToString and matched or written under that text,
			/// as with ProblemStory and CurrentMedication below, so renaming a member changes the
			/// field name the code looks for and writes.
			/// </summary>
			UserDefinedHistory,
			CompleteSocialHistory,
			CompleteInfectionHistory,
			CompleteSurgicalHistory,
			CompleteFamilyHistory,
			CompleteGeneticScreening,
			CompletlanleRiationHistory,
			CompleteFoodAllergy,
			CompleteDrugAllergy,
			CompleteEnvtAllergy,
			CompleteSpecialtyQAndA,
			HistoryComment,
			ActiveDiagnosis,
			ActiveDiagnosisNamesOnly,
			InfectionHistory,
			SurgicalHistory,
			FamilyHistory,
			GeneticScreening,
			SocialHistory,
			MedicationHistory,
			FoodAllergy,
			DrugAllergy,
			EnvtAllergy,
			ImmunizationHistory,
			VaccineAdministeredDetail,
			MenstrualHistory,
			PregnancyHistory,
			SpecialtyQAndA,
			StandingOrders,
			StandingOrder,   // performs StandingOrders genearting row by row
			Header,
			Row,
			Column,
			DiagnosisHistory,
			DiagnosisHistoryNamesOnly,
			ActiveProblems,
			HealthMaintenanceRules,
			HealthMaintenanceRule,
			VitalsFlow,
			VitalsFlowMetric,
            ProblemHistory,
            CurrentMedication,
            CurrentMedicationShort,
            FormattedText,
            FormattedList,
            HistoryCommentAddendumNotes,
            ActiveDiagnosisBeforeVisit,
            ActiveDiagnosisNamesOnlyBeforeVisit,
            ActiveProblemsBeforeVisit,
            ProblemHistoryBeforeVisit,
            ActiveDiagnosisBeforeVisitWithCodes,
            DiagnosisHistoryWithCodes,
            ActiveDiagnosisWithCodes,
            FilteredMedicationHistory,
            ComprehensiveOBSummary,
            ComprehensiveOBPregnancies,
            DiabetesProcedureHistory,
            PreventativeCareHistory,
            ProcedureHistory,
            ProblemStory,
            ProblemStoryHistory,
            AddressHistory,
            ImplantableDeviceHistory
		}

        

		#endregion		


		#region Helper Classes

		/// <summary>
		/// Holds three column titles: question, answer and active. The constructor assigns them in
		/// that order from its three arguments.
		/// </summary>
		protected struct TableParms
		{
			public string questionTitle;
			public string answerTitle;
			public string activeTitle;

			public TableParms( string one, string two, string three )
			{
				this.questionTitle = one;
				this.answerTitle = two;
				this.activeTitle = three;
			}
		}

		#endregion

        #region NeedsXXX Methods

        /// <summary>
		/// Turn on or off the need to go after StandingOrderHistory
		/// </summary>
		/// <returns></returns>
		private bool NeedsStandingOrderHistory()
		{
			// The Needs dictionary caches the answer under a string key. The same literal must be
			// used for TryGetValue and Add, or the answer is worked out again on every call.
			bool need = false;
			// An answer stored by an earlier call wins, even if requestedFields has changed since
			// then.
			if( this.Needs.TryGetValue( "NeedsStandingOrderHistory", out need ) == true )
			{
				return need;
			}
			// A null requestedFields means no filter, so the data is needed. This result is not
			// stored in Needs, so every later call repeats the test.
			if( requestedFields == null )
			{
				return true;
			}
			if( requestedFields.Contains( "StandingOrder" ) == true )
			{
				need = true;
			}
			// Execution only gets here after TryGetValue missed, so Add does not meet a duplicate
			// key.
			this.Needs.Add( "NeedsStandingOrderHistory", need );
			
			return need;
		}

		/// <summary>
		/// Turn on or off the need to go after HealthMaintenance
		/// </summary>
		/// <returns></returns>
		private bool NeedsHealthMaintenanceInfo()
		{
			// Works the same way as NeedsStandingOrderHistory, but the trigger text is
			// "HealthMaintenance" and the cache key is "NeedHealthMaintenanceInfo".
			bool need = false;
			if( this.Needs.TryGetValue( "NeedHealthMaintenanceInfo", out need ) == true )
			{
				return need;
			}
			if( requestedFields == null )
			{
				return true;
			}
			if( requestedFields.Contains( "HealthMaintenance" ) == true )
			{
				need = true;
			}
			this.Needs.Add( "NeedHealthMaintenanceInfo", need );
			
			return need;
		}

		/// <summary>
		/// Turn on or off the need to go after VitalsFlow
		/// </summary>
		/// <returns></returns>
		private bool NeedsVitalsInfo()
		{
			// Works the same way as NeedsStandingOrderHistory, but the trigger text is
			// "VitalsFlow".
			bool need = false;
			if( this.Needs.TryGetValue( "NeedsVitalsInfo", out need ) == true )
			{
				return need;
			}
			if( requestedFields == null )
			{
				return true;
			}
			if( requestedFields.Contains( "VitalsFlow" ) == true )
			{
				need = true;
			}
			this.Needs.Add( "NeedsVitalsInfo", need );
			
			return need;
		}

		/// <summary>
		/// Turn on or off the need to go after CurrentMeds
		/// </summary>
		/// <returns></returns>
		private bool NeedsCurrentMeds(string fields)
		{
			// Tests the fields argument instead of requestedFields. Because the cache key is
			// shared, the fields passed on the first call decide the answer for every later call.
			bool need = false;
			if( this.Needs.TryGetValue( "NeedsCurrentMeds", out need ) == true )
			{
				return need;
			}
			if( fields == null )
			{
				return true;
			}
			// The names come from the enum, so "CurrentMedication" or "CurrentMedicationShort"
			// anywhere in the fields string turns the need on.
			if( fields.Contains( HistoryContentSource.FieldNames.CurrentMedication.ToString() ) == true )
			{
				need = true;
			}
            else if (fields.Contains(HistoryContentSource.FieldNames.CurrentMedicationShort.ToString()) == true)
            {
                need = true;
            }
			this.Needs.Add( "NeedsCurrentMeds", need );
			
			return need;
		}

        /// <summary>
        /// Turn on or off the need to go after FunctionalAssessmentHistory
        /// </summary>
        /// <returns></returns>
        private bool NeedsFunctionalAssessmentHistory()
        {
            // Works the same way as NeedsStandingOrderHistory, but the trigger text is
            // "FunctionalAssessment".
            bool need = false;
            if (this.Needs.TryGetValue("NeedsFunctionalAssessmentHistory", out need) == true)
            {
                return need;
            }
            if (requestedFields == null)
            {
                return true;
            }
            if (requestedFields.Contains("FunctionalAssessment") == true)
            {
                need = true;
            }
            this.Needs.Add("NeedsFunctionalAssessmentHistory", need);

            return need;
        }

        #endregion

        #region IsRestricted Methods



        /// <summary>
		/// See if this patientHistory is restricted
		/// </summary>
		/// <param name="patientHistoryUid"></param>
		/// <returns></returns>
		private bool IsRestrictedPatientHistoryUid( Guid patientHistoryUid )
		{
            // Without a restrictedPatient nothing counts as restricted. Otherwise the answer comes
            // from restrictedPatient.
            bool rv = false;
			if( restrictedPatient != null && restrictedPatient.IsRestrictedPatientHistoryUid( patientHistoryUid ) == true )
			{
				rv = true;
			}		
			return rv;
		}

		/// <summary>
		/// See if this PatientDXHistory is restricted
		/// </summary>
		/// <param name="patientDXHistoryUid"></param>
		/// <returns></returns>
		private bool IsRestrictedPatientDXHistoryUid( Guid patientDXHistoryUid )
		{
            // Same pattern as IsRestrictedPatientHistoryUid, applied to diagnosis history rows.
            bool rv = false;
			if( restrictedPatient != null && restrictedPatient.IsRestrictedPatientDXHistoryUid( patientDXHistoryUid ) == true )
			{
				rv = true;
			}		
			return rv;
		}

        /// <summary>
        /// See if this Medication History is restricted
        /// </summary>
        /// <param name="relVisitMedicationUid"></param>
        /// <returns></returns>
        private bool IsRestrictedMedicationHistoryUid(Guid relVisitMedicationUid)
        {
            // Same pattern, applied to visit medication rows through
            // IsRestrictedRelVisitMedicationUid.
            bool rv = false;
            if (restrictedPatient != null && restrictedPatient.IsRestrictedRelVisitMedicationUid(relVisitMedicationUid) == true)
            {
                rv = true;
            }
            return rv;
        }

        #endregion



        #region FormatXXX Methods

		/// <summary>
		/// Returns text with a leading space so it can be appended straight after other text. If no
		/// birth date is present, it returns an empty string.
		/// </summary>
		private string FormatFamilyHistoryAge( PatientFamilyHistory history )
		{
			string result = "";
			if( history.DeathTimeFrame.FuzzyDate.HasValue == true && history.BirthTimeFrame.FuzzyDate.HasValue == true )
			{
				// deceased at 123 years
				result = " deceased at " + FormatFuzzyDateAge(history.BirthTimeFrame.FuzzyDate, history.DeathTimeFrame.FuzzyDate);
			}
			else if( history.BirthTimeFrame.FuzzyDate.HasValue == true )
			{
				// current age 123 years
				result = " current age " + FormatFuzzyDateAge(history.BirthTimeFrame.FuzzyDate, history.DeathTimeFrame.FuzzyDate);
			}
			return result;
		}

		/// <summary>
		/// Takes the number and unit from PrmDateTimeUtil.GetAge and adds a singular unit word. For
		/// example, 3 with Weeks gives "3 weeks", 1 with Years gives "1 year", and 0 with Days
		/// gives "0 day".
		/// </summary>
		private string FormatFuzzyDateAge(object birthDate, object deathDate)
		{
			PrmDateTimeUtil.AgeUnits ageUnits;
			int age = PrmDateTimeUtil.GetAge(birthDate, deathDate, out ageUnits); 
			string result = age.ToString();
            switch (ageUnits) 
            {
            case PrmDateTimeUtil.AgeUnits.Days:
                result += " day";
                break;
            case PrmDateTimeUtil.AgeUnits.Weeks:
                result += " week";
                break;
            case PrmDateTimeUtil.AgeUnits.Months:
                result += " month";
                break;
            case PrmDateTimeUtil.AgeUnits.Years:
                result += " year";
                break;
            }
			// Only ages above one get a plural "s". An AgeUnits value not handled in the switch
			// leaves just the number.
			if (age > 1)
			{
				result += "s";
			}
			return result;
		}

        /// <summary>
        /// Loads the problem story history data into memory
        /// Must be done before iterating through the collections.
        /// </summary>
        private void LoadProblemStoryHistory()
        {
            // Runs the named query with the patient uid as a string parameter. The return value is
            // not kept, so any effect comes from what objectContext holds afterwards.
            objectContext.GetObjects("LoadActiveProblemPersistentNoteData",
                                     new object[]
                                         {
                                             "@patientUid",
                                             patientUid.ToString()
                                             
                                         }
                );
        }

        /// <summary>
        /// Writes every note, not just the current one, for each problem under fieldName plus
        /// _completeHistory, with entries separated by "&lt;br&gt;".
        /// </summary>
        private void FormatCompleteProblemStoryHistory(string fieldName)
        {
            var problemStoryList = new List<string>();
            foreach (var ppdh in patientDXHistoryList.ToList())
            {
                var first = true;
                var stopLoop = false;
                // Notes are sorted newest first, by ActiveDate and then by Sequence, so the first
                // note handled is the latest one as of asOfDate.
                var ppnhList =
                    _persistentNoteService.CompletePersistentNoteHistory(objectContext, patientUid,
                                                                                       ppdh.GroupingUid,
                                                                                       Guid.Empty,
                                                                                       asOfDate
                        ).OrderByDescending(x => x.ActiveDate).ThenByDescending(x => x.Sequence).ToList();
                // Inside the ForEach lambda, return only ends the current item. Once stopLoop is
                // set, the remaining notes for this problem are skipped one at a time.
                ppnhList.ForEach(ppnh =>
                {
                    if (stopLoop)
                    {
                        return;
                    }
                    if (first)
                    {
                        // The newest note decides whether the problem appears. It is kept when
                        // there is no visit filter or the problem belongs to withinVisitUid, or
                        // when visitDiagnoses holds a row with the same Code.
                        if (!withinVisit || withinVisitUid == ppdh.VisitUid)
                        {
                            problemStoryList.Add(string.Format("<b>{0}</b>: {1} <i>Date Changed: {2}</i>", ppdh.Name,
                                                               ppnh.NotesHTML, ppnh.ActiveDate));
                        }
                        else
                        {
                            // When visitDiagnoses has entries but this code is not among them,
                            // stopLoop drops every note for this problem.
                            if (visitDiagnoses != null && visitDiagnoses.Count > 0)
                            {
                                var foundVisitDiags = visitDiagnoses.Find("Code = {0}", ppdh.Code);
                                if (foundVisitDiags != null && foundVisitDiags.Count > 0)
                                {
                                    problemStoryList.Add(string.Format("<b>{0}</b>: {1} <i>Date Changed: {2}</i>",
                                                                       ppdh.Name,
                                                                       ppnh.NotesHTML, ppnh.ActiveDate));
                                }
                                else
                                {
                                    stopLoop = true;
                                }
                            }
                            else
                            {
                                stopLoop = true;
                            }

                        }
                        // Cleared only after the first note has been handled. From here on, the
                        // notes of a problem that was kept are all added.
                        first = false;
                    }
                    else
                    {
                        // Older notes leave out the problem name and follow the bold heading of
                        // the newest note. They are only reached when that newest note was kept.
                        problemStoryList.Add(string.Format("{0} <i>Date Changed: {1}</i>", ppnh.NotesHTML,
                                                           ppnh.ActiveDate));
                    }

                });
            }
            FormatHtmlString(fieldName + _completeHistory, string.Join("<br>", problemStoryList));
        }

        /// <summary>
        /// Format the Problem Story History based on the date
        /// </summary>
        private void FormatProblemStoryHistory(string fieldName)
        {
            // Opens one element named Prefix plus fieldName and places the current and complete
            // outputs inside it. The end element is still written when the current part returns
            // early.
            writer.WriteStartElement(Prefix + fieldName);
            FormatCurrentProblemStoryHistory(fieldName);
            FormatCompleteProblemStoryHistory(fieldName);
           
            writer.WriteEndElement();
        }

        /// <summary>
        /// Format the Current Problem Story History into the appropriate fields.
        /// </summary>
        /// <param name="fieldName"></param>
        private void FormatCurrentProblemStoryHistory(string fieldName)
        {
            // With no diagnosis history, the method returns before calling FormatHtmlString, so no
            // current field is written.
            if (patientDXHistoryList == null || patientDXHistoryList.Count == 0)
            {
                return;
            }
            List<string> problemStoryList = new List<string>();

            foreach (var ppdh in patientDXHistoryList.ToList())
            {
                // Only the current note as of asOfDate is fetched. A problem with no current note
                // is left out.
                var ppnh =
                    _persistentNoteService.CurrentPersistentNote(objectContext, patientUid, ppdh.GroupingUid,
                                                                               Guid.Empty,
                                                                               asOfDate
                        );
                if (ppnh != null)
                {
                    // Applies the same visit filter as the complete history. Because there is only
                    // one note per problem, no stop flag is needed.
                    if (!withinVisit || withinVisitUid == ppdh.VisitUid)
                    {
                        problemStoryList.Add("<b>" + ppdh.Name + "</b>: " + ppnh.NotesHTML);
                    }
                    else
                    {
                        if (visitDiagnoses != null && visitDiagnoses.Count > 0)
                        {
                            var foundVisitDiags = visitDiagnoses.Find("Code = {0}", ppdh.Code);
                            if (foundVisitDiags != null && foundVisitDiags.Count > 0)
                            {
                                problemStoryList.Add("<b>" + ppdh.Name + "</b>: " + ppnh.NotesHTML);
                            }
                        }
                    }
                }
            }

            // Entries are joined with a newline, whereas the complete history uses "<br>".
            FormatHtmlString(fieldName + _currentHistory, string.Join("\n", problemStoryList));
        }

        /// <summary>
        /// Format the Problem Story History based on the group uid
        /// </summary>
        private void FormatProblemStory()
        {
            // Builds the same current-note list as FormatCurrentProblemStoryHistory, but writes it
            // under the fixed ProblemStory field name and does not open an element of its own.
            if (patientDXHistoryList == null || patientDXHistoryList.Count == 0)
            {
                return;
            }
            List<string> problemStoryList = new List<string>();

            foreach (var ppdh in patientDXHistoryList.ToList())
            {
                var ppnh = _persistentNoteService.CurrentPersistentNote(objectContext, patientUid, ppdh.GroupingUid,
                                                                        Guid.Empty,
                                                                        asOfDate
                    );
                if (ppnh != null)
                {
                    if (!withinVisit || withinVisitUid == ppdh.VisitUid)
                    {
                        problemStoryList.Add("<b>" + ppdh.Name + "</b>: " + ppnh.NotesHTML);
                    }
                    else
                    {
                        if (visitDiagnoses != null && visitDiagnoses.Count > 0)
                        {
                            var foundVisitDiags = visitDiagnoses.Find("Code = {0}", ppdh.Code);
                            if (foundVisitDiags != null && foundVisitDiags.Count > 0)
                            {
                                problemStoryList.Add("<b>" + ppdh.Name + "</b>: " + ppnh.NotesHTML);
                            }
                        }
                    }
                }
            }

            FormatHtmlString(HistoryContentSource.FieldNames.ProblemStory.ToString(),
                string.Join("\n", problemStoryList));
        }

        #endregion

        #region DrugHistoryListSort

        /// <summary>
        /// Orders medications by comparing one sort string per item. Both items must be
        /// RelPatientMedication, or the casts in Compare throw.
        /// </summary>
        public class DrugHistoryListSortCompare : IComparer
		{
			/// <summary>
			/// The Today default is replaced by the constructor argument, which is the only
			/// constructor.
			/// </summary>
			private NeoDate asOfDate = NeoDate.Today;

			public DrugHistoryListSortCompare( NeoDate inAsOfDate )
			{
				this.asOfDate = inAsOfDate;
			}

			/// <summary>
			/// A medication with no SIG details gets an empty tag and sorts ahead of every
			/// non-empty tag. The tag holds status, then description, then stop and start parts, so
			/// dates only matter once the descriptions match.
			/// </summary>
			private string BuildTag( RelPatientMedication item )
			{
				string result = string.Empty;
				if( item.MedicationSIG.AllSIGDetail.Count > 0 )
				{
					DateTime startDate = DateTime.MinValue;
					// A missing stop date keeps MaxValue, so its difference is zero and the padded
					// part is all zeros. Medications with no stop date therefore sort before ones
					// that have one.
					DateTime endDate = DateTime.MaxValue;
				
					if( item.MedicationSIG.IsDBNullValue("OverallStartDate") == false)
					{
						startDate = (DateTime)item.MedicationSIG.OverallStartDate;
					}

					if( item.MedicationSIG.IsDBNullValue("OverallStopDate") == false)
					{
						endDate = (DateTime)item.MedicationSIG.OverallStopDate;
					}

					// The status is checked as of the comparer's asOfDate. Active gives "A " and
					// any other status gives "I ", and because "A" sorts before "I", active
					// medications come first.
					result = item.MedicationSIG.GetMedicationStatus( (DateTime)this.asOfDate ) == MedicationStatus.Active ? "A " : "I ";
					result += DrugDescription( item.MedicationSIG.FirstSIGDetail, false );
					// Subtracting the date from DateTime.MaxValue makes later dates give smaller
					// numbers, and zero-padding to 27 digits makes string order match numeric
					// order, so later stop dates sort first. This uses the null-checked endDate
					// above.
					result += ( DateTime.MaxValue - endDate ).Ticks.ToString( "00000000000000000000000000#" );
					// Uses the same reversal for the start date. A missing start keeps MinValue,
					// which gives the largest tick count, so such items sort last among otherwise
					// equal tags.
					result += ( DateTime.MaxValue - startDate ).Ticks.ToString( "00000000000000000000000000#" );
				}
				return result;
			}

			/// <summary>
			/// Compare two medication history items
			/// 
			/// Desired Sequencing:
			/// Pending Active
			/// End Date
			/// Start Date
			/// Drug Name
			/// Route 
			/// Strength Units
			/// Strength
			/// Frequency
			/// 
			/// </summary>
			/// <param name="x"></param>
			/// <param name="y"></param>
			/// <returns></returns>
			#region IComparer Members

			int IComparer.Compare( object x, object y )
			{
				// Builds both tags on every comparison and compares them without regard to case,
				// using CaseInsensitiveComparer's default culture.
				return new CaseInsensitiveComparer().Compare( BuildTag( (RelPatientMedication)x ), BuildTag( (RelPatientMedication)y ) );
			}
			#endregion

			/// <summary>
			/// Adds drug name, route, strength and units, skipping any that are DB null. Every part
			/// after the name gets a space in front, so a missing name leaves a leading space.
			/// BuildTag passes false, so frequency never affects the sort.
			/// </summary>
			private string DrugDescription( SIGDetail sigDetail, bool includeFrequency )
			{
				StringBuilder result = new StringBuilder();
				if( sigDetail != null )
				{
					if( sigDetail.MedicationSIG.IsDBNullValue("DrugName") == false )
					{
						result.Append( sigDetail.MedicationSIG.DrugName );
					}
					if( sigDetail.MedicationSIG.IsDBNullValue("Route") == false )
					{
						result.Append( " " + sigDetail.MedicationSIG.Route );
					}
					if( sigDetail.MedicationSIG.IsDBNullValue("Strength") == false )
					{
						result.Append( " " + sigDetail.MedicationSIG.Strength );
					}
					if( sigDetail.MedicationSIG.IsDBNullValue("StrengthUnits") == false )
					{
						result.Append( " " + sigDetail.MedicationSIG.StrengthUnits );
					}
					if( includeFrequency == true )
					{
						if( sigDetail.IsDBNullValue("Frequency") == false )
						{
							result.Append( " " + sigDetail.Frequency );
						}
					}
				}
				return result.ToString();
			}
		}

		#endregion
    }
}
