/*
 * Builds the history portion of a patient document: it loads a patient's history data from an
 * object context and writes it as XML through a HistoryFormatter. A Load overload stores the
 * writer, prefix and requested fields, then calls LoadData. LoadData reads an as-of date and a
 * visit Uid from the field parameters and fetches each list the requested fields need, either from
 * objects already in the context or through stored procedures and factories, as UseContextObjects
 * decides. Only when LoadData succeeds are the formatter built and FormatElements run, which
 * writes each section in a fixed order from the shared list fields. Save then returns the finished
 * output.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using cyviRix.FrameworkBO.Util.ChartAccess;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using cyviRix.Prm.BusinessObject.NonEntityObjects.ProblemDiagnosis;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Core.Util;
using Neo.Database;
using Neo.Framework;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using System.ServiceModel;
using System.Linq.Expressions;
using cyviRix.FrameworkBO.FND;
using cyviRix.FrameworkBO.Interfaces;

namespace FrameworkBO.Util.DataFormatters
{
	public partial class HistoryContentSource : ContentSourceBase
	{
		/// <summary>
		/// Set by LoadData and read later by the stored-procedure fetches and by the
		/// procedure-history qualifier, so LoadData must run before either.
		/// </summary>
		private Guid patientUid = Guid.Empty;
		/// <summary>
		/// Starts as NeoDate.Null; LoadData parses it from the field parameters only while it has
		/// no value, otherwise it falls back to today, so a date set by an earlier load is kept.
		/// </summary>
		private NeoDate asOfDate = NeoDate.Null;
		private IEntityObjectList<ListHistoryGroup> historyGroupList;
		/// <summary>
		/// Active, non-deleted diagnosis history as of asOfDate, filled by LoadDiagnosisHistory.
		/// </summary>
		private IEntityObjectList<PatientProblemDiagnosisHistory> patientDXHistoryList;
		private IEntityObjectList<PatientProblemDiagnosisHistory> patientAllDXHistoryList; // Used for fields for Medical History (including the reconciled ones with a delete date)
		private IEntityObjectList<VisitDiagnosis> visitDiagnoses;
		private IEntityObjectList<RelPatientMedication> medicationList;
		private IEntityObjectList<PatientHistoryComment> comments;
		private IEntityObjectList<PatientHistory> patientHistoryList;
		/// <summary>
		/// In the context-object path this is the same list reference as patientHistoryList, not a
		/// copy.
		/// </summary>
		private IEntityObjectList<PatientHistory> patientHistoryListComplete;
		private IEntityObjectList<PatientHMRule> hmRules;
		private IEntityObjectList<ObservationOrder> ooVitals;
		private IEntityObjectList<ViewObservationCustomSetting> custObsItems;
		private ListObservationDefaultSetting custObsDefaultSetting;
		private IEntityObjectList problemList;
		private IEntityObjectList<ImmunizationHistory> immunizationList;
		private IEntityObjectList<RelPatientMedication> currentMeds;
		private string requestedFields;
		private string fieldParameters;
		private string requestedFieldsForInfo;
		private readonly string _currentHistory = "Summary";
		private readonly string _completeHistory = "Detail";
		private readonly string _completeHistoryExclude = "DetailExclude";
		/// <summary>
		/// Stays DateTime.MinValue unless the scalar query in LoadData returns a DateTime, which
		/// happens only when context objects are not used.
		/// </summary>
		private DateTime activeDateNoMeds = DateTime.MinValue;
		/// <summary>
		/// Set when the Guid named under ObservationDefaultSettings does not resolve to a stored
		/// setting.
		/// </summary>
		private bool observationDefaultSettingError;
		private IEntityObjectList<PatientFamilyHistory> patientFamilyHistoryList;
		private IEntityObjectList<PatientProcedureHistory> patientProcedureHistoryList;
		private Guid withinVisitUid = Guid.Empty;

		private HistoryFormatter _historyFormatter;
		private ProblemDiagnosisUtility pdc;

		private string[] titles;
		private Dictionary<Guid, int> offsets = new Dictionary<Guid, int>();
		/// <summary>
		/// Thirteen default vitals captions in display order, the first being the collection
		/// column.
		/// </summary>
		private string[] defaultTitles = { "Collected", "Weight", "Height", "BMI", "Temp", "RR", "HR", "BP", "BP 2", "Head Circ", "SpO2", "Waist", "Vision" };

        /// <summary>
        /// Chains to the nullable-date constructor, so the persistent note service is created and
        /// visitCompletedDate is null.
        /// </summary>
        public HistoryContentSource() : this(null) { }

		/// <summary>
		/// Seven immunization question Uids; six come from SystemGuid and the last is given as a
		/// literal Guid.
		/// </summary>
		Guid[] UseImmunizationQuestions = {
			SystemGuid.HistoryGroup_Immunization_Question_Vaccine,
			SystemGuid.HistoryGroup_Immunization_Question_TypeofVaccine,
			SystemGuid.HistoryGroup_Immunization_Question_DateGiven,
			SystemGuid.HistoryGroup_Immunization_Question_Route,
			SystemGuid.HistoryGroup_Immunization_Question_Initial,
			SystemGuid.HistoryGroup_Immunization_Question_Notes,
			new Guid("E392ABF6-60A5-49C5-9118-CF0B39E346FF") //HistoryGroup_Immunization_Question_CVX Code
		};


		/// <summary>
		/// Runs one filter twice through a ProblemDiagnosisUtility kept in pdc, first for active
		/// entries only and then for every non-deleted entry, both as of asOfDate, so asOfDate must
		/// be settled before this call.
		/// </summary>
		protected void LoadDiagnosisHistory(Guid patientUid, ObjectContext objectContext)
		{
			PatientMedicalHxFilterCriteria dxFilter = new PatientMedicalHxFilterCriteria();
			dxFilter.DoNotShowDeleted = true;
			dxFilter.ShowOnlyActive = true;
			dxFilter.MedicalHistoryMode = MedicalHistoryModeType.Display;
			pdc = new ProblemDiagnosisUtility(patientUid, objectContext, new CurrentUserDto());
			var dxList = pdc.GetCurrentListWithFilter(dxFilter, asOfDate);
			patientDXHistoryList = ObjectContext.EntityMapFactory.CreateEntityList<PatientProblemDiagnosisHistory>(dxList);
			// The filter object is reused, so turning off ShowOnlyActive is the only difference
			// between the two lists.
			dxFilter.ShowOnlyActive = false; // Now get everything
			var dxListAll = pdc.GetCurrentListWithFilter(dxFilter, asOfDate);
			patientAllDXHistoryList = ObjectContext.EntityMapFactory.CreateEntityList<PatientProblemDiagnosisHistory>(dxListAll);
			// Visit diagnoses are fetched only inside a visit; otherwise visitDiagnoses keeps
			// whatever value it had.
			if (withinVisitUid != Guid.Empty)
			{
				visitDiagnoses = new VisitDiagnosisFactory(objectContext).Find("VisitUid = {0} AND IsDelete = 0", withinVisitUid);
			}
		}

		/// <summary>
		/// Writes into a writer owned by the caller, so no output is initialized and no Patient
		/// wrapper element is written; if LoadData returns false, nothing is written.
		/// </summary>
		public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext context, string fieldsRequestedDocument, System.Guid inPatientUid, string data, string inFieldParameters)
		{
			writer = inWriter;
			requestedFields = fieldsRequestedDocument;
			requestedFieldsForInfo = fieldsRequestedDocument;
			fieldParameters = inFieldParameters;
			Prefix = prefix;

			// A context already held by the instance wins over the argument, so later loads reuse
			// the first context.
			if (objectContext == null)
				objectContext = context;

			if (LoadData(objectContext, inPatientUid, fieldsRequestedDocument))
			{
				_historyFormatter = new HistoryFormatter(new FormatterInfoDto { prefix = Prefix, writer = writer });
				FormatElements();
			}
		}

		/// <summary>
		/// Standalone overload: the output is initialized here and every section is wrapped in a
		/// Patient element carrying the patient Uid as an attribute.
		/// </summary>
		public override void Load(ObjectContext context, string fieldsRequestedDocument, System.Guid inPatientUid, string data, string inFieldParameters)
		{
			fieldParameters = inFieldParameters;
			requestedFieldsForInfo = fieldsRequestedDocument;

			if (objectContext == null)
				objectContext = context;

			if (LoadData(objectContext, inPatientUid, fieldsRequestedDocument))
			{
				InitializeOutput();
				// Created after InitializeOutput so the formatter receives the writer field as it
				// stands after that call.
				_historyFormatter = new HistoryFormatter(new FormatterInfoDto { prefix = Prefix, writer = writer });
				writer.WriteStartElement("Patient");
				writer.WriteAttributeString("PatientUid", inPatientUid.ToString());
				FormatElements();
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Returns an empty string while writer is null; otherwise it returns the result of
		/// TerminateOutput.
		/// </summary>
		public override string Save()
		{
			if (writer == null)
				return "";
			else
				return TerminateOutput();
		}

		/// <summary>
		/// This source offers no navigation; each call returns a new, empty list.
		/// </summary>
		public override List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid, string querySpecification, RestrictedPatient restrictedPatientInfo)
		{
			return new List<Guid>();
		}

		public Guid WithinVisit
		{
			get { return withinVisitUid; }
			// Keeps the withinVisit flag in step with the Uid: any non-empty Guid sets it true,
			// Guid.Empty sets it false.
			set
			{
				withinVisitUid = value;
				withinVisit = (withinVisitUid != Guid.Empty);
			}
		}
		/// <summary>
		/// Per history group, the column captions used for table output; LoadData rebuilds it on
		/// each call.
		/// </summary>
		private Dictionary<Guid, TableParms> historyTables;
		/// <summary>
		/// Groups whose answers are spread over several date fields and are gathered for report
		/// output.
		/// </summary>
		private List<Guid> gatherHistoryTables;
		private IPersistentNoteService _persistentNoteService;

        public HistoryContentSource(DateTime? visitCompletedDate)
        {
			this.visitCompletedDate = visitCompletedDate;
	        _persistentNoteService = new PersistentNoteService();
        }

	    DateTime? visitCompletedDate = null;
		bool withinVisit = false;

		/// <summary>
		/// Loads every list that the requested fields need and returns false only when the history
		/// group list cannot be fetched; after that point it always returns true.
		/// </summary>
		protected bool LoadData(ObjectContext context, Guid inPatientUid, string fields)
		{
			if (objectContext == null)
				objectContext = context;
			bool hasAsOfDate = false;
			patientUid = inPatientUid;
			// Social history passes null as its third caption while the other groups pass an empty
			// string.
			historyTables = new Dictionary<Guid, TableParms>();
			historyTables.Add(SystemGuid.HistoryGroupDrugAllergy, new TableParms("Allergen", "Reaction", ""));
			historyTables.Add(SystemGuid.HistoryGroupFoodAllergy, new TableParms("Allergen", "Reaction", ""));
			historyTables.Add(SystemGuid.HistoryGroupEnvironmentAllergy, new TableParms("Allergen", "Reaction", ""));
			historyTables.Add(SystemGuid.HistoryGroupSocialHistory, new TableParms("Question", "Answer", null));
			historyTables.Add(SystemGuid.HistoryGroupSpecialtyHistory, new TableParms("Question", "Answer", ""));
			historyTables.Add(SystemGuid.HistoryGroupInfectionHistory, new TableParms("Question", "Answer", ""));
			historyTables.Add(SystemGuid.HistoryGroupGeneticScreening, new TableParms("Question", "Answer", ""));
			historyTables.Add(SystemGuid.HistoryGroupFunctionalAssessment, new TableParms("Question", "Answer", ""));

			// These are broken up into multiple date fields. Utilized to store information for report output.
			gatherHistoryTables = new List<Guid>();
			gatherHistoryTables.Add(SystemGuid.HistoryGroupMenstrualHistory);
			gatherHistoryTables.Add(SystemGuid.HistoryGroupPregnancyHistory);


			// Both parameters are parsed only while asOfDate has no value, so WithinVisit is also
			// taken from the parameters only on that pass.
			if (!asOfDate.HasValue)
			{
				if (fieldParameters != null && fieldParameters.Length > 0)
				{
					if (fieldParameters.Contains("AsOfDate"))
					{
						int pos = fieldParameters.IndexOf("<AsOfDate Value=\"");
						if (pos >= 0)
						{
							// Skips the 17 characters of the opening text <AsOfDate Value=" so pos
							// points at the first character of the value; with the tag at position
							// 0, the value starts at 17 and runs up to the next quote.
							pos = pos + 17;
							int endPos = fieldParameters.IndexOf("\"", pos);
							if (endPos > 0)
								asOfDate = System.DateTime.Parse(fieldParameters.Substring(pos, endPos - pos));
						}
					}
					int withinPos = fieldParameters.IndexOf("<WithinVisit Value=\"");
					if (withinPos > 0)
					{
						// The flag is raised before parsing and dropped again when no closing
						// quote is found.
						withinVisit = true;
						// Skips the 20 characters of <WithinVisit Value=" so the substring is just
						// the Guid text, which the WithinVisit setter then stores.
						withinPos = withinPos + 20;
						int endPos = fieldParameters.IndexOf("\"", withinPos);
						if (endPos > 0)
							WithinVisit = new Guid(fieldParameters.Substring(withinPos, endPos - withinPos));
						else
							withinVisit = false;
					}
					else
					{
						withinVisit = false;
					}
				}

				// Falls back to today when no date was supplied; hasAsOfDate is true only for an
				// explicit date, which later limits PatientHistory by ActiveDate.
				if (!asOfDate.HasValue)
				{
					asOfDate = System.DateTime.Today;
				}
				else
				{
					hasAsOfDate = true;
				}

			}


			// Both branches load history groups with group type 1; the context branch reads them
			// inside an ObjectContextUnloadType scope without loading references.
			if (UseContextObjects)
			{
				using (new ObjectContextUnloadType(objectContext, typeof(ListHistoryGroup)))
				{
					FetchSpecification spec = new FetchSpecification(typeof(ListHistoryGroup))
					{
						Qualifier = Qualifier.Format("GroupTypeID = 1")
					};
					historyGroupList = objectContext.GetObjects(spec, false, GetObjectsRules.NoLoadReferences) as IEntityObjectList<ListHistoryGroup>;
				}
			}
			else
			{
				historyGroupList = (IEntityObjectList<ListHistoryGroup>)objectContext.FetchEntityList("LoadHistoryGroupByGroupTypeID", "@GroupTypeID", 1);

			}

			// The only early exit, so every later fetch relies on a non-null history group list.
			if (historyGroupList == null)
				return false;

			if (UseContextObjects)
			{
				FetchSpecification spec = new FetchSpecification(typeof(PatientHistory));
				FetchSpecification famSpec;
				// An explicit as-of date takes priority over a visit limit: it keeps entries with
				// ActiveDate on or before that date, otherwise a visit keeps that visit's entries,
				// otherwise all the patient's entries are taken.
				if (hasAsOfDate && asOfDate.HasValue)
				{
					DynamicQualifier qualifier = new DynamicQualifier();
					qualifier.AppendCondition("PatientUid", DynamicQualifier.ComparisonType.Equals, inPatientUid);
					qualifier.AppendCondition("ActiveDate", DynamicQualifier.ComparisonType.LessThanEquals, asOfDate);
					spec.Qualifier = qualifier.Qualifer;
				}
				else if (withinVisit)
				{
					DynamicQualifier qualifier = new DynamicQualifier();
					qualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.And);
					qualifier.AppendCondition("PatientUid", DynamicQualifier.ComparisonType.Equals, inPatientUid);

					qualifier.AppendCondition("VisitUid", WithinVisit);
					qualifier.EndGroupCondition();
					spec.Qualifier = qualifier.Qualifer;
				}
				else
				{
					spec.Qualifier = Qualifier.Format("PatientUid={0}", inPatientUid);
				}
				// Newest ActiveDate first.
				spec.SortOrderings = new[] { new PropertyComparer("ActiveDate", SortDirection.Descending) };
				patientHistoryList = objectContext.GetLocalObjects(spec) as IEntityObjectList<PatientHistory>;
				patientHistoryListComplete = patientHistoryList;
				// Runs after asOfDate is settled, because both diagnosis lists are filtered by it.
				LoadDiagnosisHistory(inPatientUid, objectContext);
				famSpec = new FetchSpecification(typeof(cyviRix.Prm.BusinessObject.PatientFamilyHistory));
				famSpec.Qualifier = Qualifier.Format("PatientUid={0}", inPatientUid);
				patientFamilyHistoryList = objectContext.GetLocalObjects(famSpec) as IEntityObjectList<cyviRix.Prm.BusinessObject.PatientFamilyHistory>;
				LoadPatientProcedureHistory();
			}
			else
			{
				// Stored-procedure path; an ObjectContextCache is used directly when the context
				// is one, otherwise a PatientHistoryFactory does the same fetch.
				var contextCache = objectContext as ObjectContextCache;
				if (contextCache != null)
				{
					patientHistoryList = contextCache.FetchEntityList<PatientHistory>("LoadHistoryCSPatientHistory", "@PatientUid", patientUid, "@VisitUid", null, "@date", asOfDate, "@showStrikeOutVisitHistory", 0);
				}
				else
				{
					patientHistoryList = new PatientHistoryFactory(objectContext).FetchEntityList("LoadHistoryCSPatientHistory", "@PatientUid", patientUid, "@VisitUid", null, "@date", asOfDate, "@showStrikeOutVisitHistory", 0);
				}
				LoadDiagnosisHistory(inPatientUid, objectContext);
				patientFamilyHistoryList = new PatientFamilyHistoryFactory(objectContext).FetchEntityList("LoadPatientFamilyHistory", "@PatientUid", patientUid);
				// Builds a filter XML document whose VisitUid value is the visit Uid only when
				// inside a visit and null otherwise, and passes it to LoadViewPatientHistory.
				string patientHistoryFilterXMLString = String.Format("<filters SearchBy=\"Visit\">\r\n\t<filter name=\"PatientUid\" value=\"{0}\" />\r\n\t<filter name=\"VisitUid\" value=\"{1}\" />\r\n\t<filter name=\"date\" value=\"{2}\" />\r\n\t<filter name=\"showStrikeOutVisitHistory\" value=\"{3}\" />\r\n</filters>", patientUid, withinVisit ? (object)WithinVisit : null, asOfDate, false);
				objectContext.GetObjects("LoadViewPatientHistory", "@filter", patientHistoryFilterXMLString);
				LoadPatientProcedureHistory();
			}

			if (NeedsMedicationHistory())
			{
				var contextCache = objectContext as ObjectContextCache;
				if (contextCache != null)
				{
					medicationList = contextCache.FetchEntityList<RelPatientMedication>("LoadPatientMedication", "@p_PatientUid", inPatientUid);
				}
				else
				{
					medicationList = new RelPatientMedicationFactory(objectContext).FetchEntityList("LoadPatientMedication", "@p_PatientUid", inPatientUid);
				}
				MedicationSIG.SetMedicationSIGCache(objectContext);
				// Sorted only when there are two or more entries, with a comparer that takes
				// asOfDate.
				if (medicationList != null && medicationList.Count > 1)
				{
					medicationList.Sort(new DrugHistoryListSortCompare(asOfDate));
				}
			}

			if (NeedsHistoryComment())
			{
				FetchSpecification spec = new FetchSpecification(typeof(PatientHistoryComment));
				spec.Qualifier = Qualifier.Format("PatientUid={0}", inPatientUid);
				if (UseContextObjects)
				{
					comments = objectContext.GetLocalObjects(spec) as IEntityObjectList<PatientHistoryComment>;
				}
				else
				{
					PatientHistoryCommentFactory commentFactory = new PatientHistoryCommentFactory(objectContext);
					comments = commentFactory.Find(spec);
				}
				// Comments are ordered by LastModifiedDate, most recent first.
				if (comments != null && comments.Count > 1)
				{
					comments.Sort("LastModifiedDate", SortDirection.Descending);
				}
			}

			if (NeedsHealthMaintenanceInfo())
			{
				if (UseContextObjects)
				{
					FetchSpecification spec = new FetchSpecification(typeof(PatientHMRule));
					spec.Qualifier = Qualifier.Format("PatientUid={0}", inPatientUid);
					hmRules = objectContext.GetLocalObjects(spec) as IEntityObjectList<PatientHMRule>;
				}
				else
				{
					PatientHMRuleFactory hmRuleFactory = new PatientHMRuleFactory(objectContext);
					hmRules = hmRuleFactory.FetchEntityList("LoadPatientHMRule", "@PatientUid", patientUid);

				}
			}

			if (NeedsVitalsInfo())
			{
				if (UseContextObjects)
				{
					FetchSpecification spec = new FetchSpecification(typeof(ObservationOrder));
					// Vitals are limited to the visit whenever WithinVisit holds a non-empty Uid.
					if (WithinVisit != Guid.Empty)
					{
						spec.Qualifier = Qualifier.Format("PatientUid={0} AND VisitUid={1}", inPatientUid, WithinVisit);
					}
					else
					{
						spec.Qualifier = Qualifier.Format("PatientUid={0}", inPatientUid);
					}
					ooVitals = objectContext.GetLocalObjects(spec) as IEntityObjectList<ObservationOrder>;

				}
				else
				{
					ObservationOrderFactory ooFactory = new ObservationOrderFactory(objectContext);
					ooVitals = ooFactory.FetchEntityList("LoadPatientHistoryCSVitalsFlow", "@PatientUid", patientUid, "@VisitUid", WithinVisit);
					
				}

				if (fieldParameters != null)
				{
					// The settings Uid is read only when the ObservationDefaultSettings text
					// appears after the first character of the parameters.
					int strPosition = fieldParameters.IndexOf("ObservationDefaultSettings");
					if (strPosition > 0)
					{
						strPosition = fieldParameters.IndexOf("Guid=", strPosition);
						if (strPosition > 0)
						{
							// Skips the six characters of Guid=" so strPosition points at the Guid
							// text, which runs up to the next quote.
							strPosition = strPosition + 6;
							int endPos = fieldParameters.IndexOf('"', strPosition + 6);
							Guid customObservationSettingUid = new Guid(fieldParameters.Substring(strPosition, endPos - strPosition));
							ListObservationDefaultSetting customObservationSetting = new ListObservationDefaultSettingFactory(objectContext).FindObject(customObservationSettingUid);

							if (customObservationSetting != null)
							{

								FetchSpecification<ViewObservationCustomSetting> customObservationSettingItemsSpec = new FetchSpecification<ViewObservationCustomSetting>(objectContext);
								customObservationSettingItemsSpec.Qualifier = Qualifier.Format("ObservationCustomUserUid", customObservationSetting.ObservationCustomUserUid);
								customObservationSettingItemsSpec.SortOrderings = new[] { new PropertyComparer("DisplayOrder") };
								// Custom observation items come back sorted by DisplayOrder.
								custObsItems = customObservationSettingItemsSpec.GetObjects();

								FetchSpecification<ListObservationDefaultSetting> customObservationDefaultSettingSpec = new FetchSpecification<ListObservationDefaultSetting>(objectContext);
								customObservationDefaultSettingSpec.Qualifier = Qualifier.Format("ObservationCustomUserUid", customObservationSetting.ObservationCustomUserUid);
								custObsDefaultSetting = customObservationDefaultSettingSpec.GetObjects()[0];
							}
							else
							{
								observationDefaultSettingError = true;
							}

						}
					}
				}
			}


			// Without context objects the patient's problems are first fetched into the context,
			// then read through a local ProblemDiagnosisUtility that is separate from the pdc
			// field.
			if (NeedsProblems())
			{
				if (!UseContextObjects)
				{
					new PatientProblemDiagnosisHistoryFactory(objectContext).FetchEntityList("LoadPatientProblem", "@cacheEnabled", false, "@PatientUid", inPatientUid);
				}
				ProblemDiagnosisUtility pdc = new ProblemDiagnosisUtility(inPatientUid, Guid.Empty, NeoDate.Null, objectContext, null);
				// Inside a visit the problem list is taken as of asOfDate; otherwise NeoDate.Null
				// is passed. The filter Uid comes from rpnOptions, or Guid.Empty when there are
				// none.
				if (withinVisit)
				{
					problemList = pdc.GetCurrentListWithFilter(new PatientMedicalHxFilterCriteria(rpnOptions == null ? Guid.Empty : rpnOptions.ProblemHxFilterUid, objectContext), asOfDate);
				}
				else
				{
					problemList = pdc.GetCurrentListWithFilter(new PatientMedicalHxFilterCriteria(rpnOptions == null ? Guid.Empty : rpnOptions.ProblemHxFilterUid, objectContext), NeoDate.Null);
				}
			}

			// Either the immunization history or the vaccine-administered detail needs the same
			// list, so it is loaded once for both.
			if (NeedsImmunizationHistory() || NeedsVaccineAdministeredDetail())
			{
				if (UseContextObjects)
				{
					var spec = new FetchSpecification(typeof(ImmunizationHistory));
					var qualifier = new DynamicQualifier();
					qualifier.AppendCondition("PatientUid", DynamicQualifier.ComparisonType.Equals, inPatientUid);
					spec.Qualifier = qualifier.Qualifer;
					immunizationList = objectContext.GetLocalObjects(spec) as IEntityObjectList<ImmunizationHistory>;
				}
				else
				{
					ImmunizationHistoryFactory ihFactory = new ImmunizationHistoryFactory(objectContext);
					immunizationList = ihFactory.FetchEntityList("LoadPatientHistoryCSImmunization", "@PatientUid", inPatientUid);
				}
			}

			if (NeedsCurrentMeds(fields))
			{
				if (UseContextObjects)
				{
					FetchSpecification spec = new FetchSpecification(typeof(RelPatientMedication));
					spec.Qualifier = Qualifier.Format("PatientUid={0}", inPatientUid);
					currentMeds = objectContext.GetLocalObjects(spec) as IEntityObjectList<RelPatientMedication>;
				}
				else
				{
					RelPatientMedicationFactory currentMedFactory = new RelPatientMedicationFactory(objectContext);
					currentMeds = currentMedFactory.FetchEntityList("LoadVisitCSPatientMeds", "@PatientUid", inPatientUid);
				}
				// need to get last time patient did not take meds
				activeDateNoMeds = DateTime.MinValue;
				if (!this.UseContextObjects)
				{
					DbObjectContextCommand dbc = new DbObjectContextCommand("GetPatientTakingMedsForRPN");
					dbc.CommandType = CommandType.StoredProcedure;
					dbc.AddParameter("@PatientUid", inPatientUid);
					dbc.AddParameter("@date", asOfDate);
					dbc.AddParameter("@showStrikeOutVisitHistory", 0);
					Object o = objectContext.ExecuteScalar(dbc);
					if (o != null && o is DateTime)
					{
						activeDateNoMeds = (DateTime)o;
					}
				}
			}

			// The SIG cache is set here whatever fields were requested, in addition to the call
			// made in the medication branch.
			MedicationSIG.SetMedicationSIGCache(objectContext);

			return true;
		}

		/// <summary>
		/// Loads surgical, diabetes and preventative-care procedure history from the context's
		/// local objects in both load paths, sorted by TermName ascending, and throws
		/// DeveloperException when no context is set.
		/// </summary>
		private void LoadPatientProcedureHistory()
		{
			var procHistGroupUids = new List<object> { SystemGuid.HistoryGroupSurgicalHistory, SystemGuid.HistoryGroupDiabetes, SystemGuid.HistoryGroupPreventativeCare };

			StringBuilder sqlBuilder = new StringBuilder();
			sqlBuilder.Append("(");
			// Numbered placeholders start at 1 because {0} is the patient; with three groups the
			// text is (HistoryGroupUid={1} OR HistoryGroupUid={2} OR HistoryGroupUid={3}).
			for (int i = 1; i <= procHistGroupUids.Count; i++)
			{
				sqlBuilder.Append(string.Format("{0}HistoryGroupUid={1}", i == 1 ? string.Empty : " OR ", "{" + i + "}"));
			}
			sqlBuilder.Append(")");

			if (objectContext == null)
			{
				throw new DeveloperException("ObjectContext did not get set before loading");
			}

			FetchSpecification spec = new FetchSpecification(typeof(PatientProcedureHistory));
			// The argument array puts patientUid first and then the group Uids, matching
			// placeholders {0} to {3}.
			spec.Qualifier = Qualifier.Format("PatientUid={0} AND " + sqlBuilder.ToString(), new object[] { patientUid }.Concat(procHistGroupUids).ToArray());
			spec.SortOrderings = new[] { new PropertyComparer("TermName", SortDirection.Ascending) };
			patientProcedureHistoryList = objectContext.GetLocalObjects(spec) as IEntityObjectList<PatientProcedureHistory>;
		}

		/// <summary>
		/// Each section checks its own need before writing, so this order fixes the order of
		/// elements in the output. The cast of asOfDate relies on LoadData having given it a value.
		/// </summary>
		protected void FormatElements()
		{
			GetPatientActiveProblems();
			GetPatientMedicalHistory();
			GetPatientHistoryComment(comments);
			GetHistoryLists();
			GetFamilyHistory();
			GetProcedureHistory();
			GetProblemStory();
			GetMedicationHistory();
			GetHealthMaintenanceInfo();
			GetVitalsInfo();
			GetImmunizationHistory();
			GetNonHistoricalImmunizationHistory();
			GetCurrentMedicationInfo((DateTime)asOfDate);
			GetAddressHistory();
			GetImplantableDeviceHistory();
		}

		/// <summary>
		/// Writes active problems only when they were requested, using the problemList loaded by
		/// LoadData.
		/// </summary>
		private void GetPatientActiveProblems()
		{
			if (!NeedsProblems())
			{
				return;
			}
			FormatPatientProblems();
		}

		private void GetPatientMedicalHistory()
		{
			if (!NeedsMedicalHistory())
			{
				return;
			}

			// Even if this logic should produce the current medical history we will hard code those values for now as the Reconciliation 
			// process dictates that the documents be driven by the history.  Reconciled not reconciled.
			// Show everything
			FormatDxProblems("DiagnosisHistory", false, false);
			// Each section name is written with both values of each flag, giving four calls in
			// all.
			FormatDxProblems("DiagnosisHistory", false, true);
			FormatDxProblems("ActiveDiagnosis", true, false);
			FormatDxProblems("ActiveDiagnosis", true, true);
		}
	}
}
