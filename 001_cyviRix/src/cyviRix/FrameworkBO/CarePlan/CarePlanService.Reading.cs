/*
 * Reads care plans and their history-tracked items, where each item is a set of history rows
 * sharing a GroupingUid and each read differs in which rows it keeps. GetCarePlan and
 * GetCarePlanVisitChanges both go through NewCarePlan. NewCarePlan loads all rows of a plan's
 * health concerns, goals and interventions and lets a passed-in filter choose among them; Standing
 * is that filter for the current or dated view. The searches filter in memory.
 * GetGoalHistoryFromGoalHistoryUid is the one method that changes entities, and it leaves the save
 * to its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.CarePlan;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using cyviRix.Prm.BusinessObject.NonEntityObjects.ProblemDiagnosis;
using Neo.Core;

namespace cyviRix.FrameworkBO.CarePlan
{
    /// <summary>
    /// The care plan reads: a patient's plans, and a plan's health concerns, goals and interventions as they stand
    /// (the current rows of each history, or, for a visit, the rows that stood on its date), what a visit changed,
    /// one item's history, and the problems and observations a plan links to.
    /// </summary>
    public partial class CarePlanService
    {
        /// <summary>
        /// Only the patient's plans that are not deleted are read. patientCarePlanUids narrows them
        /// when given, so an empty list returns no plans while null returns all.
        /// </summary>
        public CarePlanListDto GetCarePlanList(ObjectContext objectContext, Guid patientUid, Guid? visitUid = null, List<Guid> patientCarePlanUids = null)
        {
            // Plans come oldest first by CreatedDate, which fills both CreatedDate and
            // CreatedDateTime. CareTeam is an empty list rather than null.
            var plans = new PatientCP_CarePlanFactory(objectContext).Find("PatientUid = {0} AND IsDelete = 0", patientUid)
                .Where(p => patientCarePlanUids == null || patientCarePlanUids.Contains(p.PatientCP_CarePlanUid))
                .OrderBy(p => p.CreatedDate)
                .Select(p => new CarePlanListItemDto
                {
                    PatientCarePlanUid = p.PatientCP_CarePlanUid,
                    PatientUid = p.PatientUid,
                    Name = p.Name,
                    Notes = p.Notes,
                    CreatedDate = p.CreatedDate,
                    CreatedDateTime = p.CreatedDate,
                    VisitId = p.VisitUid,
                    CareTeam = new List<CareTeamMemberDto>(),
                })
                .ToList();
            return new CarePlanListDto { CarePlans = plans };
        }

        public CarePlanDto GetCarePlan(ObjectContext objectContext, Guid patientUid, Guid patientCarePlanUid, Guid? visitUid = null)
        {
            // A visit uid makes that visit's date, from GetVisitDate, the point in time. No visit
            // or Guid.Empty passes NeoDate.Null on to Standing instead.
            NeoDate asOf = visitUid.HasValue && visitUid.Value != Guid.Empty ? GetVisitDate(visitUid.Value, objectContext) : NeoDate.Null;
            return NewCarePlan(objectContext, patientUid, patientCarePlanUid, rows => Standing(rows, asOf));
        }

        public CarePlanDto GetCarePlanVisitChanges(ObjectContext objectContext, Guid patientId, Guid patientCarePlanUid, Guid visitUid)
        {
            // Keeps every row written during the visit, whether current, superseded or deleted.
            // VisitUid is read through GetProperty because the rows arrive as IEntityObject.
            return NewCarePlan(objectContext, patientId, patientCarePlanUid, rows => rows.Where(r => (Guid)r.GetProperty("VisitUid") == visitUid));
        }

        public IEnumerable<HealthConcernDto> GetHealthConcernHistory(ObjectContext objectContext, Guid patientCarePlanUid, Guid groupingUid, Guid? visitUid = null)
        {
            var plan = new PatientCP_CarePlanFactory(objectContext).FindObject(patientCarePlanUid);
            // Returns all rows of one grouping, oldest ActiveDate first, deleted ones included. A
            // missing plan gives Guid.Empty as every item's PatientUid.
            return new PatientCP_HealthConcernHistoryFactory(objectContext).Find("PatientCP_CarePlanUid = {0} AND GroupingUid = {1}", patientCarePlanUid, groupingUid)
                .OrderBy(h => h.ActiveDate).Select(h => ToDto(h, plan == null ? Guid.Empty : plan.PatientUid)).ToList();
        }

        public IEnumerable<InterventionDto> GetInterventionHistory(ObjectContext objectContext, Guid patientCarePlanUid, Guid groupingUid, Guid? visitUid = null)
        {
            var plan = new PatientCP_CarePlanFactory(objectContext).FindObject(patientCarePlanUid);
            // Works the same as GetHealthConcernHistory, but for interventions.
            return new PatientCP_InterventionHistoryFactory(objectContext).Find("PatientCP_CarePlanUid = {0} AND GroupingUid = {1}", patientCarePlanUid, groupingUid)
                .OrderBy(i => i.ActiveDate).Select(i => ToDto(i, plan == null ? Guid.Empty : plan.PatientUid)).ToList();
        }

        public IEnumerable<PatientProblemDiagnosisItemDto> GetPatientProblemDiagnosisList(ObjectContext objectContext, Guid patientId, Guid? visitUid = null)
        {
            // The visit-date rule is the same as in GetCarePlan; ProblemDiagnosisUtility supplies
            // the list with deleted problems left out.
            NeoDate asOf = visitUid.HasValue && visitUid.Value != Guid.Empty ? GetVisitDate(visitUid.Value, objectContext) : NeoDate.Null;
            var filter = new PatientMedicalHxFilterCriteria { DoNotShowDeleted = true };
            return new ProblemDiagnosisUtility(patientId, objectContext, null).GetCurrentListWithFilter(filter, asOf)
                .Select(p => new PatientProblemDiagnosisItemDto
                {
                    PatientProblemDiagnosisHistoryUid = p.PatientProblemDiagnosisHistoryUid,
                    GroupingUid = p.GroupingUid,
                    Name = p.Name,
                    Code9 = p.Code9,
                    Code10 = p.Code10,
                    ActiveDate = p.ActiveDate,
                })
                .ToList();
        }

        public IEnumerable<PatientObservationValueDto> GetRecordedPatientObservationHistory(ObjectContext objectContext, Guid patientUid, Guid observationItemUid, DateTime? fromDate = null)
        {
            // fromDate is inclusive. Each recorded non-empty value of the item becomes its own
            // entry, newest PerformDate first, so MostRecentValue holds each value in turn, not
            // only the latest. The item's own name is used when the item is loaded, and the
            // value's Name otherwise.
            return new ObservationOrderFactory(objectContext).Find("PatientUid = {0}", patientUid)
                .Where(o => !fromDate.HasValue || o.PerformDate >= fromDate.Value)
                .SelectMany(o => o.ObservationValueObservationOrder
                    .Where(v => v.ObservationItemUid == observationItemUid && !string.IsNullOrEmpty(v.ObservationValue))
                    .Select(v => new PatientObservationValueDto
                    {
                        Name = v.ObservationItem != null ? v.ObservationItem.Name : v.Name,
                        MostRecentValue = v.ObservationValue,
                        MostRecentPerformDate = o.PerformDate,
                        UnitOfMeasure = v.MeasurementUnits,
                    }))
                .OrderByDescending(v => v.MostRecentPerformDate)
                .ToList();
        }

        /// <summary>
        /// An item is flagged as blood pressure by its name alone, when the name contains "blood
        /// pressure" in any case.
        /// </summary>
        public IEnumerable<SearchResultObservationDto> SearchListObservationItem(ObjectContext objectContext, string search, int top, bool contains)
        {
            // With contains false the search matches by prefix, and with true it matches anywhere:
            // "gluc" becomes the pattern gluc% or %gluc%. Results are sorted by name before the
            // first top are taken.
            return new ListObservationItemFactory(objectContext).Find("Name LIKE {0}", (contains ? "%" : string.Empty) + search + "%")
                .OrderBy(i => i.Name)
                .Take(top)
                .Select(i => new SearchResultObservationDto
                {
                    ObservationItemUid = i.ObservationItemUid,
                    ControlTypeUid = i.ControlTypeUid,
                    IsBloodpressure = i.Name != null && i.Name.IndexOf("blood pressure", StringComparison.OrdinalIgnoreCase) >= 0,
                })
                .ToList();
        }

        public IEnumerable<PatientProblemDiagnosisItemDto> SearchPatientProblemDiagnosis(ObjectContext objectContext, Guid patientId, string search, int top, bool contains, Guid? visitUid = null)
        {
            // Loads the whole current list and filters it in memory: contains matches anywhere,
            // otherwise only at the start, both ignoring case. Null names never match, and top
            // counts matches in list order. search must not be null, because IndexOf and
            // StartsWith throw on null.
            return GetPatientProblemDiagnosisList(objectContext, patientId, visitUid)
                .Where(p => p.Name != null && (contains ? p.Name.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0 : p.Name.StartsWith(search, StringComparison.OrdinalIgnoreCase)))
                .Take(top)
                .ToList();
        }

        /// <summary>A new history row of the goal, copied from the given one, which it replaces as the current row; null when none.</summary>
        public PatientCP_GoalHistory GetGoalHistoryFromGoalHistoryUid(ObjectContext objectContext, Guid PatientCP_GoalHistoryUid)
        {
            var goal = new PatientCP_GoalHistoryFactory(objectContext).FindObject(PatientCP_GoalHistoryUid);
            // An unknown uid returns null and changes nothing.
            if (goal == null)
            {
                return null;
            }
            // Neither the clone nor the change to goal is saved here; both are written when the
            // caller saves objectContext.
            var clone = new PatientCP_GoalHistoryFactory(objectContext).CreateObject();
            clone.GroupingUid = goal.GroupingUid;
            clone.PatientCP_CarePlanUid = goal.PatientCP_CarePlanUid;
            clone.VisitUid = goal.VisitUid;
            // Only the fields set here are copied, and every other field of the clone keeps what
            // CreateObject gave it.
            clone.PK = goal.PK;
            clone.ActiveDate = goal.ActiveDate;
            clone.LastModifiedByUid = goal.LastModifiedByUid;
            // The flag is copied before the original's is cleared. In the other order, the clone
            // would always start as not current.
            clone.IsCurrentHistoryRow = goal.IsCurrentHistoryRow;
            goal.IsCurrentHistoryRow = false;
            return clone;
        }

        /// <summary>
        /// pick receives each history's rows as IEntityObject so that one filter serves all three
        /// types, and its result is cast back. So pick must return rows of the type it was given.
        /// </summary>
        private CarePlanDto NewCarePlan(ObjectContext objectContext, Guid patientUid, Guid patientCarePlanUid, Func<IEnumerable<IEntityObject>, IEnumerable<IEntityObject>> pick)
        {
            // Only the items themselves are filled in; their lists of related items, reviews and
            // observations come back empty, not null.
            return new CarePlanDto
            {
                HealthConcerns = pick(new PatientCP_HealthConcernHistoryFactory(objectContext).Find("PatientCP_CarePlanUid = {0}", patientCarePlanUid).Cast<IEntityObject>())
                    .Cast<PatientCP_HealthConcernHistory>().Select(h => ToDto(h, patientUid)).ToList(),
                Goals = pick(new PatientCP_GoalHistoryFactory(objectContext).Find("PatientCP_CarePlanUid = {0}", patientCarePlanUid).Cast<IEntityObject>())
                    .Cast<PatientCP_GoalHistory>().Select(g => new GoalDto
                    {
                        PatientGoalHistoryUid = g.PatientCP_GoalHistoryUid,
                        GroupingUid = g.GroupingUid,
                        PatientCarePlanUid = g.PatientCP_CarePlanUid,
                        PatientUid = patientUid,
                        VisitId = g.VisitUid,
                        Reviews = new List<GoalReviewDto>(),
                        RelatedHealthConcernGroupingUids = new List<Guid>(),
                    }).ToList(),
                Interventions = pick(new PatientCP_InterventionHistoryFactory(objectContext).Find("PatientCP_CarePlanUid = {0}", patientCarePlanUid).Cast<IEntityObject>())
                    .Cast<PatientCP_InterventionHistory>().Select(i => ToDto(i, patientUid)).ToList(),
            };
        }

        /// <summary>Each item's row that stands on the date (the newest active by then, not deleted); no date: its current row.</summary>
        private static IEnumerable<IEntityObject> Standing(IEnumerable<IEntityObject> rows, NeoDate asOf)
        {
            // Deleted rows are removed after HistoryRows.Standing has chosen its rows, not before.
            return HistoryRows.Standing(rows, asOf).Where(r => !(bool)r.GetProperty("IsDelete"));
        }

        private static HealthConcernDto ToDto(PatientCP_HealthConcernHistory concern, Guid patientUid)
        {
            // The concern text comes from the disease when there is one. Otherwise it comes from
            // the question, with ": " and the answer name added when answered, so question Q with
            // answer A gives "Q: A". With neither, it is null.
            string concernText = concern.Disease != null ? concern.Disease.Name
                : concern.Question != null ? concern.Question.Name + (concern.Answer != null ? ": " + concern.Answer.Name : string.Empty)
                : null;
            return new HealthConcernDto
            {
                PatientHealthConcernsHistoryUid = concern.PatientCP_HealthConcernHistoryUid,
                GroupingUid = concern.GroupingUid,
                PatientCarePlanUid = concern.PatientCP_CarePlanUid,
                PatientUid = patientUid,
                Concern = concernText,
                VisitId = concern.VisitUid,
                PatientObservationItems = new List<PatientObservationValueDto>(),
                RelatedPatientHistory = new List<PatientHistoryItemDto>(),
                RelatedPatientProblemDiagnoses = new List<PatientProblemDiagnosisItemDto>(),
            };
        }

        private static InterventionDto ToDto(PatientCP_InterventionHistory intervention, Guid patientUid)
        {
            // Dates and notes are copied as they stand, and RelatedGoalGroupingUids starts empty.
            return new InterventionDto
            {
                PatientInterventionHistoryUid = intervention.PatientCP_InterventionHistoryUid,
                GroupingUid = intervention.GroupingUid,
                PatientCarePlanUid = intervention.PatientCP_CarePlanUid,
                PatientUid = patientUid,
                Description = intervention.Description,
                Notes = intervention.Notes,
                ActiveDate = intervention.ActiveDate,
                CompletedDate = intervention.CompletedDate,
                VisitId = intervention.VisitUid,
                RelatedGoalGroupingUids = new List<Guid>(),
            };
        }
    }
}
