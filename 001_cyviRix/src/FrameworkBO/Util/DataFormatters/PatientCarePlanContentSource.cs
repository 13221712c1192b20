/*
 * Resolves a single identifier to a care plan, a visit or a patient, fetches that patient's care
 * plans as DTOs, and writes them as XML through PatientCarePlanFormatter. LoadData fills the
 * shared fields (careplan, visit, patient, careplanList, careplans, visitChangesCarePlans,
 * requestedFields), and FormatElements reads them, so LoadData must succeed before any formatting
 * runs. Data comes from an in-process CarePlanService when there is no client runtime context,
 * otherwise from a REST repository. Most sections are always passed to the formatter, visit-change
 * sections only when a visit was resolved, and the summary and date sections only when the
 * requested-fields document asks for them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using AppService.Core.Models.CarePlan;
using FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters.FormatterDtos.CareplanSummary;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.CarePlan;
using cyviRix.FrameworkBO.Interfaces.CarePlan;
using cyviRix.FrameworkBO.Util.ChartAccess;
using cyviRix.FrameworkBO.WebServices.RestClients.Dralano;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Database;
using Neo.Framework;

namespace FrameworkBO.Util.DataFormatters
{
    public class PatientCarePlanContentSource : ContentSourceBase
    {
        /// <summary>
        /// Set only when the identifier passed to LoadData matches a care plan row.
        /// </summary>
        private PatientCP_CarePlan careplan;
        /// <summary>
        /// Loaded only when no care plan matched, so it stays null whenever careplan is set.
        /// </summary>
        private Visit visit;
        private Patient patient;
        /// <summary>
        /// Header list of the patient's care plans; its entries drive which detail DTOs are fetched
        /// and which plans get a last-revised date.
        /// </summary>
        private CarePlanListDto careplanList;
        private List<CarePlanDto> careplans;
        /// <summary>
        /// Per-plan changes for the resolved visit; filled only when a visit exists and every
        /// listed plan is fetched.
        /// </summary>
        private List<CarePlanDto> visitChangesCarePlans;
        /// <summary>
        /// XML document whose child elements describe requested fields; FormatCarePlanSummary
        /// parses it and NeedsField checks it.
        /// </summary>
        private string requestedFields = "";
        private readonly string GetLastCareplanRevisionDateSP = "GetLastCareplanRevisionDate";
        private readonly string patientCarePlanUid_SP_Parameter = "patientCarePlanUid";

        public PatientCarePlanContentSource()
        {
        }

        /// <summary>
        /// Writes into a caller-supplied writer with no wrapping element. An already-assigned
        /// objectContext is kept, and nothing is written when LoadData returns false.
        /// </summary>
        public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext context, string fieldsRequestedDocument, Guid inCarePlanUid, string data, string fieldParameters)
        {
            writer = inWriter;
            Prefix = prefix;
            if (objectContext == null)
            {
                objectContext = context;
            }
            if (LoadData(objectContext, inCarePlanUid, fieldsRequestedDocument))
            {
                FormatElements();
            }
        }

        /// <summary>
        /// Creates its own output and wraps the formatted sections in a PatientCarePlan element
        /// with the identifier as the CarePlanUid attribute; Save later returns that output.
        /// </summary>
        public override void Load(ObjectContext context, string fieldsRequestedDocument, Guid inCarePlanUid, string data, string fieldParameters)
        {
            if (objectContext == null)
            {
                objectContext = context;
            }
            // LoadData passes this context to the care plan service, while its entity lookups use
            // objectContext, which may be a different, previously assigned context.
            if (LoadData(context, inCarePlanUid, fieldsRequestedDocument))
            {
                if (objectContext == null)
                {
                    objectContext = context;
                }
                InitializeOutput();
                writer.WriteStartElement("PatientCarePlan");
                writer.WriteAttributeString("CarePlanUid", inCarePlanUid.ToString());
                FormatElements();
                writer.WriteEndElement();
            }
        }

        public override string Save()
        {
            // A null writer means no output was ever produced, so an empty string is returned.
            if (writer == null)
            {
                return "";
            }
            return TerminateOutput();
        }

        /// <summary>
        /// The result depends only on fromRootObject and fromUid: a Patient or Visit root yields a
        /// one-item list holding fromUid, and any other root yields an empty list.
        /// </summary>
        public override List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid, string querySpecification, RestrictedPatient restrictedPatientInfo)
        {
            List<Guid> uids = new List<Guid>();
            if (objectContext == null)
            {
                objectContext = context;
            }
            if (fromRootObject == "Patient")
            {
                uids.Add(fromUid);
            }
            else if (fromRootObject == "Visit")
            {
                uids.Add(fromUid);
            }
            return uids;
        }

        /// <summary>
        /// Returns true only when the care plan list has at least one entry and at least one detail
        /// DTO was fetched. An empty identifier returns false without touching any field.
        /// </summary>
        protected bool LoadData(ObjectContext context, Guid parentUid, string fields)
        {
            if (parentUid == Guid.Empty)
            {
                return false;
            }
            requestedFields = fields;
            // Fresh lists on every call keep DTOs from an earlier load from being formatted again.
            careplans = new List<CarePlanDto>();
            visitChangesCarePlans = new List<CarePlanDto>();
            // The identifier is tried as a care plan uid first, then as a visit uid, then as a
            // patient person uid. If it is a visit uid, careplan is null, visit is found and
            // patient comes from visit.Patient, so LoadPatient is not called.
            careplan = LoadCarePlan(parentUid);
            if (careplan == null)
            {
                visit = LoadVisit(parentUid);
            }
            patient = careplan?.Patient ?? visit?.Patient ?? LoadPatient(parentUid);

            // Without a client runtime context the in-process service is used; with one, the REST
            // repository is used.
            if (ClientRuntimeContext.CurrentRuntimeContext == null)
            {
                ICarePlanService carePlanService = new CarePlanService();
                // A resolved care plan restricts the list to that one plan; null asks for the
                // patient's plans without that restriction.
                List<Guid> carePlanUids = careplan != null
                    ? new List<Guid> { careplan.PatientCP_CarePlanUid }
                    : null;
                if (patient != null)
                {
                    careplanList = carePlanService.GetCarePlanList(context, patient.PersonUid, visit?.VisitUid, carePlanUids);
                }
                else
                {
                    // With no patient the list is empty, so the loop below never runs and
                    // patient.PersonUid is never read.
                    careplanList = new CarePlanListDto();
                }
                foreach (CarePlanListItemDto item in careplanList.CarePlans)
                {
                    careplans.Add(carePlanService.GetCarePlan(context, patient.PersonUid, item.PatientCarePlanUid, visit?.VisitUid));
                    // Visit changes are fetched per plan only when the identifier resolved to a
                    // visit.
                    if (visit != null)
                    {
                        visitChangesCarePlans.Add(carePlanService.GetCarePlanVisitChanges(context, patient.PersonUid, item.PatientCarePlanUid, visit?.VisitUid ?? Guid.Empty));
                    }
                }
            }
            else
            {
                PatientCarePlanRestRepository repository = new PatientCarePlanRestRepository(ClientRuntimeContext.CurrentRuntimeContext);
                if (patient != null)
                {
                    careplanList = repository.GetCarePlanList(patient.PersonUid, visit?.VisitUid);
                }
                else
                {
                    careplanList = new CarePlanListDto();
                }
                // When a care plan was resolved, only that plan's detail is fetched. visit is
                // always null in that case, so no visit changes are needed.
                if (careplan != null && patient != null)
                {
                    careplans.Add(repository.GetCarePlan(patient.PersonUid, careplan.PatientCP_CarePlanUid, visit?.VisitUid));
                }
                else
                {
                    // Without a resolved care plan, every listed plan is fetched, plus its visit
                    // changes when a visit exists.
                    foreach (CarePlanListItemDto item in careplanList.CarePlans)
                    {
                        careplans.Add(repository.GetCarePlan(patient.PersonUid, item.PatientCarePlanUid, visit?.VisitUid));
                        if (visit != null)
                        {
                            visitChangesCarePlans.Add(repository.GetCarePlanVisitChanges(patient.PersonUid, item.PatientCarePlanUid, visit?.VisitUid ?? Guid.Empty));
                        }
                    }
                }
            }

            // A null list or an empty list both give false, which stops Load from writing
            // anything.
            if ((careplanList?.CarePlans.Count ?? 0) > 0)
            {
                return (careplans?.Count ?? 0) > 0;
            }
            return false;
        }

        protected void FormatElements()
        {
            GetCarePlanInfo();
        }

        /// <summary>
        /// One formatter over the detail DTOs writes the five full sections. A second formatter
        /// over the visit-change DTOs writes the change sections keyed by the visit. Each section
        /// name is the enum member's name, for example "AllConcerns".
        /// </summary>
        private void GetCarePlanInfo()
        {
            FormatterInfoDto info = new FormatterInfoDto { prefix = Prefix, writer = writer };
            PatientCarePlanFormatter formatter = new PatientCarePlanFormatter(info, careplanList, careplans);
            formatter.FormatAllCarePlans(FieldNames.AllCarePlans.ToString());
            formatter.FormatAllConcerns(FieldNames.AllConcerns.ToString());
            formatter.FormatAllGoals(FieldNames.AllGoals.ToString());
            formatter.FormatAllInterventions(FieldNames.AllInterventions.ToString());
            formatter.FormatAllGoalReviews(FieldNames.AllGoalReviews.ToString());
            if (visit != null)
            {
                PatientCarePlanFormatter changesFormatter = new PatientCarePlanFormatter(info, careplanList, visitChangesCarePlans);
                changesFormatter.FormatAllCarePlanChanges(FieldNames.AllCarePlanChanges.ToString(), visit.VisitUid);
                changesFormatter.FormatAllConcernChanges(FieldNames.AllConcernChanges.ToString(), visit.VisitUid);
                changesFormatter.FormatAllGoalChanges(FieldNames.AllGoalChanges.ToString(), visit.VisitUid);
                changesFormatter.FormatAllInterventionChanges(FieldNames.AllInterventionChanges.ToString(), visit.VisitUid);
                changesFormatter.FormatAllGoalReviewChanges(FieldNames.AllGoalReviewChanges.ToString(), visit.VisitUid);
            }
            // The summary and date sections reuse the first formatter, so they are written after
            // any change sections.
            FormatCarePlanSummary(FieldNames.CarePlanSummary.ToString(), formatter);
            FormatCarePlanLastRevisedDate(FieldNames.CarePlanLastRevisedDate.ToString(), formatter);
            FormatCarePlanCreatedDate(FieldNames.CarePlanCreatedDate.ToString(), formatter);
        }

        /// <summary>
        /// Looks up one PatientCP_CarePlan by primary key through objectContext; LoadData treats a
        /// null result as "not a care plan".
        /// </summary>
        private PatientCP_CarePlan LoadCarePlan(Guid careplanUid)
        {
            DynamicQualifier qualifier = new DynamicQualifier();
            qualifier.AppendCondition("PatientCP_CarePlanUid", DynamicQualifier.ComparisonType.Equal, careplanUid);
            FetchSpecification fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(PatientCP_CarePlan), true)) { Qualifier = qualifier.Qualifer };
            return objectContext.GetObject<PatientCP_CarePlan>(fetchSpec);
        }

        /// <summary>
        /// Same lookup pattern as LoadCarePlan, matching on VisitUid.
        /// </summary>
        private Visit LoadVisit(Guid visitUid)
        {
            DynamicQualifier qualifier = new DynamicQualifier();
            qualifier.AppendCondition("VisitUid", DynamicQualifier.ComparisonType.Equal, visitUid);
            FetchSpecification fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(Visit), true)) { Qualifier = qualifier.Qualifer };
            return objectContext.GetObject<Visit>(fetchSpec);
        }

        /// <summary>
        /// Same lookup pattern, matching Patient on PersonUid.
        /// </summary>
        private Patient LoadPatient(Guid personUid)
        {
            DynamicQualifier qualifier = new DynamicQualifier();
            qualifier.AppendCondition("PersonUid", DynamicQualifier.ComparisonType.Equal, personUid);
            FetchSpecification fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(Patient), true)) { Qualifier = qualifier.Qualifer };
            return objectContext.GetObject<Patient>(fetchSpec);
        }

        /// <summary>
        /// Returns early when no fields were requested or when no child element's field-name
        /// attribute equals Prefix plus fieldName. With Prefix "PCP_", for example, only
        /// "PCP_CarePlanSummary" matches.
        /// </summary>
        private void FormatCarePlanSummary(string fieldName, PatientCarePlanFormatter fm)
        {
            if (string.IsNullOrEmpty(requestedFields))
            {
                return;
            }
            XElement fieldsElement = XElement.Parse(requestedFields);
            List<XElement> fields = fieldsElement.Elements().ToList();
            if (fields.All(x => x.Attribute(_fieldName)?.Value != Prefix + fieldName))
            {
                return;
            }

            // Keeps matching elements that carry a dynamic id, a grouped value and a display list.
            // Each becomes id → (grouped value, display list split on commas), so "A,B" gives
            // ["A","B"]. Duplicate ids keep only the first element.
            List<KeyValuePair<string, (string, List<string>)>> summaryFields = fields
                .Where(field => field.Attribute(_fieldName)?.Value == Prefix + fieldName
                    && !string.IsNullOrEmpty(field.Attribute(dynamicId)?.Value)
                    && !string.IsNullOrEmpty(field.Attribute(PatientCarePlanFormatter.CareplanSummaryGroupedValue)?.Value)
                    && !string.IsNullOrEmpty(field.Attribute(PatientCarePlanFormatter.CareplanSummaryDisplayList)?.Value))
                .Select(field =>
                {
                    string id = field.Attribute("DynamicId")?.Value;
                    string groupedValue = field.Attribute(PatientCarePlanFormatter.CareplanSummaryGroupedValue)?.Value;
                    string displayList = field.Attribute(PatientCarePlanFormatter.CareplanSummaryDisplayList)?.Value;
                    List<string> displayItems = displayList?.Split(',').ToList() ?? new List<string>();
                    return new KeyValuePair<string, (string, List<string>)>(id, (groupedValue, displayItems));
                })
                .GroupBy(x => x.Key)
                .Select(x => x.FirstOrDefault())
                .ToList();

            // Diagnosis plans are fetched once and shared by every summary entry instead of being
            // queried per entry.
            List<CareplanSummaryDxPlanDto> dxPlans = GetCareplanSummaryDxPlans();
            summaryFields.ForEach(x =>
            {
                // Each dynamic id is formatted only if the requested-fields document asks for that
                // id under this field.
                if (!NeedsDynamicField(requestedFields, Prefix + fieldName, x.Key))
                {
                    return;
                }
                fm.FormatCarePlanSummary(FieldNames.CarePlanSummary.ToString(), dxPlans, x);
            });
        }

        /// <summary>
        /// Gathers problem diagnosis history uids from every health concern of every loaded plan
        /// and loads those histories. For each history it finds, among the candidate visits, the
        /// most recently modified visit diagnosis with the same Code10 and a non-null plan. That
        /// plan's HTML is converted to text, and the result is recorded with the history's
        /// GroupingUid.
        /// </summary>
        private List<CareplanSummaryDxPlanDto> GetCareplanSummaryDxPlans()
        {
            List<Guid> ppdhUids = new List<Guid>();
            List<CareplanSummaryDxPlanDto> dxPlans = new List<CareplanSummaryDxPlanDto>();
            if (patient != null)
            {
                careplans.ForEach(careplanDto =>
                    careplanDto.HealthConcerns.ToList().ForEach(hc =>
                        hc.RelatedPatientProblemDiagnoses.ToList().ForEach(ppdh =>
                            ppdhUids.Add(ppdh.PatientProblemDiagnosisHistoryUid))));
            }

            DynamicQualifier historyQualifier = new DynamicQualifier();
            historyQualifier.AppendInCondition("PatientProblemDiagnosisHistoryUid", ppdhUids);
            FetchSpecification<PatientProblemDiagnosisHistory> historyFetchSpec = new FetchSpecification<PatientProblemDiagnosisHistory> { Qualifier = historyQualifier.Qualifer };
            List<PatientProblemDiagnosisHistory> histories = objectContext.GetObjects<PatientProblemDiagnosisHistory>(historyFetchSpec).ToList();

            // With a resolved visit only that visit is searched; otherwise every visit of the
            // patient is searched.
            List<Guid> visitUidList = visit == null
                ? GetPatientVisitUids()
                : new List<Guid> { visit.VisitUid };

            histories.ForEach(ppdh =>
            {
                DynamicQualifier qualifier = new DynamicQualifier();
                qualifier.AppendInCondition("VisitUid", visitUidList);
                qualifier.AppendCondition("Code10", ppdh.Code10);
                qualifier.AppendCondition("DxPlanHTML", DynamicQualifier.ComparisonType.NotEqual, null);
                FetchSpecification<VisitDiagnosis> fetchSpec = new FetchSpecification<VisitDiagnosis>
                {
                    Qualifier = qualifier.Qualifer,
                    SortOrderings = new[] { new PropertyComparer("LastModifiedDate", SortDirection.DescendingCaseInsensitive) }
                };
                List<VisitDiagnosis> visitDiagnoses = objectContext.GetObjects<VisitDiagnosis>(fetchSpec).ToList();
                // Results are sorted by LastModifiedDate descending, so FirstOrDefault is the
                // newest plan. A history with no match or only empty text adds nothing.
                string planText = StringConverts.ConvertHtmlToText(visitDiagnoses.FirstOrDefault()?.DxPlanHTML);
                if (string.IsNullOrEmpty(planText))
                {
                    return;
                }
                dxPlans.Add(new CareplanSummaryDxPlanDto { Text = planText, PPDHGroupingId = ppdh.GroupingUid });
            });
            return dxPlans;
        }

        /// <summary>
        /// Returns the uids of all visits whose PatientUid is the loaded patient's PersonUid.
        /// </summary>
        private List<Guid> GetPatientVisitUids()
        {
            DynamicQualifier qualifier = new DynamicQualifier();
            qualifier.AppendCondition("PatientUid", patient.PersonUid);
            FetchSpecification<Visit> fetchSpec = new FetchSpecification<Visit> { Qualifier = qualifier.Qualifer };
            return objectContext.GetObjects<Visit>(fetchSpec).Select(x => x.VisitUid).ToList();
        }

        /// <summary>
        /// Skipped unless the field is requested. Without a visit both sides default to
        /// DateTime.MaxValue, so every plan qualifies. With a visit, a plan qualifies if it was
        /// created on or before the visit date or belongs to that visit. A plan with no created
        /// date then qualifies only through its VisitId.
        /// </summary>
        private void FormatCarePlanLastRevisedDate(string fieldName, PatientCarePlanFormatter fm)
        {
            if (!NeedsField(requestedFields, Prefix + fieldName))
            {
                return;
            }
            List<(string, DateTime)> revisedDates = careplanList.CarePlans
                .Where(x => (x.CreatedDate ?? DateTime.MaxValue) <= (visit?.VisitDate ?? (NeoDate)DateTime.MaxValue)
                    || x.VisitId == visit?.VisitUid)
                .Select(careplan =>
                {
                    // A stored procedure returns each plan's last revision date. A DateTime result
                    // is treated as UTC and converted to local time, and any other result gives
                    // DateTime.MinValue.
                    object lastRevision = objectContext.ExecuteScalar(GetLastCareplanRevisionDateSP, new List<IDataParameter>
                    {
                        new DbDataParameter(patientCarePlanUid_SP_Parameter, careplan.PatientCarePlanUid)
                    });
                    DateTime revisedDate = lastRevision is DateTime date
                        ? DateTime.SpecifyKind(date, DateTimeKind.Utc).ToLocalTime()
                        : DateTime.MinValue;
                    return (careplan.Name, revisedDate);
                })
                .ToList();
            fm.FormatCarePlanLastRevisedDate(fieldName, revisedDates);
        }

        private void FormatCarePlanCreatedDate(string fieldName, PatientCarePlanFormatter fm)
        {
            if (!NeedsField(requestedFields, Prefix + fieldName))
            {
                return;
            }
            // The created date written is the visit's date, not the plan's own. Without a visit it
            // is null and the uid passed is Guid.Empty.
            NeoDate? visitDate = visit?.VisitDate;
            DateTime? createdDate = visitDate.HasValue ? (DateTime?)(DateTime)visitDate.Value : null;
            fm.FormatCarePlanCreatedDate(fieldName, createdDate, visit?.VisitUid ?? Guid.Empty);
        }

        /// <summary>
        /// Only the member names are used, via ToString, as field names; renaming a member changes
        /// the field name it matches.
        /// </summary>
        public enum FieldNames
        {
            AllCarePlans = 0,
            AllConcerns = 1,
            AllGoals = 2,
            AllInterventions = 3,
            AllGoalReviews = 4,
            AllCarePlanChanges = 5,
            AllConcernChanges = 6,
            AllGoalChanges = 7,
            AllInterventionChanges = 8,
            AllGoalReviewChanges = 9,
            CarePlanSummary = 10,
            CarePlanLastRevisedDate = 11,
            CarePlanCreatedDate = 12,
        }
    }
}
