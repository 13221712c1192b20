using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.CarePlan;
using AppService.Core.Models.FND.FndPatientCarePlan;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using FrameworkBO.Server.CarePlan.Interfaces;
using Neo.Core;

namespace FrameworkBO.Server.FND.DST
{
    /// <summary>
    /// What the visit-level care-plan services share: the visit and its date, the patient's care plan (found or
    /// made), and the maps between the visit-level and the general health-concern DTOs. As IFndCarePlanService it
    /// reads and writes the care plan of a problem entered on a visit: the health concern linked to the problem, and
    /// the goal, review and intervention texts of that concern, through the server's visit-level care-plan saves.
    /// </summary>
    public class FndCarePlanService : IFndCarePlanService
    {
        protected readonly IServerCarePlanService serverCarePlanService;

        public FndCarePlanService(IServerCarePlanService serverCarePlanService)
        {
            this.serverCarePlanService = serverCarePlanService;
        }

        /// <summary>The care plan's goals on an observation, as they stand on the visit's date.</summary>
        public IList<FndObservationGoalDto> GetFndObservationGoals(ObjectContext oc, Guid patientUid, Guid visitUid, IList<Guid> restrictedVisitUids)
        {
            PatientCP_CarePlan carePlan = GetFndCareplan(oc, patientUid);
            if (carePlan == null)
            {
                return new List<FndObservationGoalDto>();
            }
            DateTime visitDate = GetVisitDate(GetVisit(oc, visitUid));
            return new GoalHistoryUtility(carePlan.PatientCP_CarePlanUid, "PatientCP_CarePlanUid", visitDate, oc)
                .GetCurrentList(visitDate, false, null, SortDirection.Ascending)
                .Where(g => g.ObservationItemUid.HasValue && g.ObservationItemUid.Value != Guid.Empty)
                .Select(g => new FndObservationGoalDto
                {
                    PatientGoalHistoryUid = g.PatientCP_GoalHistoryUid,
                    ObservationItemUid = g.ObservationItemUid.Value,
                    GoalObservationValue = new GoalObservationValueDto { GoalValue = g.GoalValue, Operator = g.Operator, Value1 = g.Value1, Value2 = g.Value2 }
                }).ToList();
        }

        /// <summary>
        /// The health concern of the care plan that is linked to the problem (any row of its history); with none, a
        /// concern named as the problem and linked to it is saved (the care plan made first when there is none).
        /// </summary>
        public FndHealthConcernDto GetFndDxHealthConcern(ObjectContext oc, Guid patientUid, Guid problemDxHistoryUid, Guid visitUid, Guid userUid, IList<Guid> restrictedVisitUids)
        {
            PatientProblemDiagnosisHistory problem = oc.GetObject<PatientProblemDiagnosisHistory>(problemDxHistoryUid);
            if (problem == null)
            {
                return null;
            }
            List<Guid> problemRows = new PatientProblemDiagnosisHistoryFactory(oc).Find("GroupingUid = {0}", problem.GroupingUid)
                .Select(p => p.PatientProblemDiagnosisHistoryUid).ToList();
            PatientCP_HealthConcernHistory concern = new RelPatientCP_HealthConcern_PatientProblemDiagnosisFactory(oc).Find("PatientProblemDiagnosisHistoryUid IN {0}", problemRows)
                .Select(link => oc.GetObject<PatientCP_HealthConcernHistory>(link.PatientCP_HealthConcernHistoryUid))
                .Where(c => c != null && !c.IsDelete)
                .Select(c => HistoryRows.Latest(new PatientCP_HealthConcernHistoryFactory(oc).Find("GroupingUid = {0}", c.GroupingUid)))
                .FirstOrDefault(c => c != null && !c.IsDelete);
            if (concern != null)
            {
                return new FndHealthConcernDto { PatientHealthConcernsHistoryUid = concern.PatientCP_HealthConcernHistoryUid };
            }
            PatientCP_CarePlan carePlan = FindOrCreateFndCarePlan(oc, patientUid, userUid);
            var healthConcern = new HealthConcernDto
            {
                Concern = problem.FullDescription,
                PatientUid = patientUid,
                PatientCarePlanUid = carePlan.PatientCP_CarePlanUid,
                VisitId = visitUid,
                VisitDate = GetVisitDate(GetVisit(oc, visitUid)),
                RelatedPatientProblemDiagnoses = new List<PatientProblemDiagnosisItemDto>
                {
                    new PatientProblemDiagnosisItemDto { GroupingUid = problem.GroupingUid, PatientProblemDiagnosisHistoryUid = problemDxHistoryUid, Name = problem.FullDescription }
                }
            };
            return MapHealthConcernDtoToFndHealthConcernDto(serverCarePlanService.SaveHealthConcern(oc, null, Guid.Empty, healthConcern, userUid));
        }

        public bool UpdateFndDxGoalText(ObjectContext oc, Guid patientUid, Guid problemDxHistoryUid, Guid visitUid, Guid userId, IList<Guid> restrictedVisitUids, FndGoalTextDto goalTextDto)
        {
            FndHealthConcernDto concern = GetFndDxHealthConcern(oc, patientUid, problemDxHistoryUid, visitUid, userId, restrictedVisitUids);
            return concern != null && VisitCarePlan().UpdateHealthConcernGoal(oc, null, patientUid, visitUid, concern.PatientHealthConcernsHistoryUid, goalTextDto, userId, restrictedVisitUids) != null;
        }

        public bool UpdateFndDxIntervention(ObjectContext oc, Guid patientUid, Guid problemDxHistoryUid, Guid visitUid, Guid userId, IList<Guid> restrictedVisitUids, FndInterventionTextDto interventionTextDto)
        {
            FndHealthConcernDto concern = GetFndDxHealthConcern(oc, patientUid, problemDxHistoryUid, visitUid, userId, restrictedVisitUids);
            return concern != null && VisitCarePlan().UpdateHealthConcernIntervention(oc, null, patientUid, visitUid, concern.PatientHealthConcernsHistoryUid, interventionTextDto, userId, restrictedVisitUids) != null;
        }

        public bool UpdateFndDxGoalReview(ObjectContext oc, Guid patientUid, Guid problemDxHistoryUid, Guid visitUid, Guid userId, IList<Guid> restrictedVisitUids, FndGoalReviewTextDto goalReviewTextDto)
        {
            FndHealthConcernDto concern = GetFndDxHealthConcern(oc, patientUid, problemDxHistoryUid, visitUid, userId, restrictedVisitUids);
            return concern != null && VisitCarePlan().UpdateHealthConcernGoalReview(oc, null, patientUid, visitUid, concern.PatientHealthConcernsHistoryUid, goalReviewTextDto, userId, restrictedVisitUids) != null;
        }

        /// <summary>The visit's care plan (FndCarePlanDto carries no entries of its own); null when the patient has none.</summary>
        public FndCarePlanDto GetFndHealthConcernList(ObjectContext oc, Guid patientUid, Guid visitUid, Guid userId, IList<Guid> restrictedVisitUids)
        {
            return GetFndCareplan(oc, patientUid) == null ? null : new FndCarePlanDto();
        }

        /// <summary>The server's visit-level care-plan saves, over the same care-plan service.</summary>
        private IServerFndCarePlanService VisitCarePlan()
        {
            return this as IServerFndCarePlanService ?? new ServerFndCarePlanService(serverCarePlanService);
        }

        protected Visit GetVisit(ObjectContext oc, Guid visitUid)
        {
            return visitUid == Guid.Empty ? null : oc.GetObject<Visit>(visitUid);
        }

        /// <summary>The visit's date; today without a visit.</summary>
        protected DateTime GetVisitDate(Visit visit)
        {
            return visit != null && visit.VisitDate.HasValue ? visit.VisitDate.Value : DateTime.Today;
        }

        /// <summary>The patient's care plan (the first one made that is not deleted); null when there is none.</summary>
        protected PatientCP_CarePlan GetFndCareplan(ObjectContext oc, Guid patientUid)
        {
            return new PatientCP_CarePlanFactory(oc).Find("PatientUid = {0} AND IsDelete = {1}", patientUid, false)
                .OrderBy(c => c.IsDBNullValue("CreatedDate") ? DateTime.MaxValue : c.CreatedDate)
                .FirstOrDefault();
        }

        /// <summary>The patient's care plan, made (unsaved) when there is none.</summary>
        protected PatientCP_CarePlan FindOrCreateFndCarePlan(ObjectContext oc, Guid patientUid, Guid userUid)
        {
            PatientCP_CarePlan carePlan = GetFndCareplan(oc, patientUid);
            if (carePlan == null)
            {
                carePlan = new PatientCP_CarePlanFactory(oc).CreateObject();
                carePlan.PatientUid = patientUid;
                carePlan.Name = "Care Plan";
                carePlan.CreatedDate = DateTime.Now;
                carePlan.LastModifiedByUid = userUid;
            }
            return carePlan;
        }

        protected HealthConcernDto MapFndHealthConcernDtoToHealthConcernDto(FndHealthConcernDto concern)
        {
            return new HealthConcernDto { PatientHealthConcernsHistoryUid = concern.PatientHealthConcernsHistoryUid };
        }

        protected FndHealthConcernDto MapHealthConcernDtoToFndHealthConcernDto(HealthConcernDto concern)
        {
            return concern == null ? null : new FndHealthConcernDto { PatientHealthConcernsHistoryUid = concern.PatientHealthConcernsHistoryUid };
        }
    }
}
