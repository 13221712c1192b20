/*
 * Saves care plan edits that arrive as FND DTOs by mapping each one into the general care plan DTO
 * and handing it to the server care plan service. Every update method first resolves the patient's
 * care plan. The observation goal and health concern paths find or create that plan. The goal,
 * goal review and intervention paths only look it up and return null when there is none. The
 * health concern, goal, goal review and intervention paths then run the LoadCurrentCarePlan query
 * for the plan and visit before reading history entities from the context. Goals, reviews and
 * interventions are reached through the concern → goal → review/intervention relations, and each
 * save returns only the saved text to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Services.Auditing;
using Neo.Core;
using Neo.Core.Qualifiers;
using AppService.Core.Models.FND.FndPatientCarePlan;
using cyviRix.FrameworkBO.FND;
using FrameworkBO.Server.CarePlan.Interfaces;
using AppService.Core.Models.CarePlan;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan;
using cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan.Reviews;

namespace FrameworkBO.Server.FND.DST
{
    public class ServerFndCarePlanService : FndCarePlanService, IServerFndCarePlanService
    {
        /// <summary>
        /// Holds the same instance given to the base constructor, typed as the server interface so
        /// the SaveGoal, SaveHealthConcern, SaveGoalReview and SaveIntervention calls below are
        /// available.
        /// </summary>
        protected IServerCarePlanService _carePlanService;

        public ServerFndCarePlanService(IServerCarePlanService serverCarePlanService): base(serverCarePlanService)
        {
            _carePlanService = serverCarePlanService;
        }

    /// <summary>
    /// Creates or updates the goal tied to one observation item. A PatientGoalHistoryUid on the DTO
    /// identifies the goal to update.
    /// </summary>
    public FndObservationGoalDto UpdateFndObservationGoal(ObjectContext oc, IWebApiAuditService auditService, Guid patientUid, Guid visitUid, Guid userUid,
    IList<Guid> restrictedVisitUids, FndObservationGoalDto observationGoalDto)
    {
        // The plan is found or created, so a first observation goal also creates the FND care
        // plan.
        var patientCarePlan = FindOrCreateFndCarePlan(oc, patientUid, userUid);
        var fetchObservationListItem = new FetchSpecification(typeof(ListObservationItem));
        var qualifier = new DynamicQualifier();
        qualifier.AppendCondition("ObservationItemUid", observationGoalDto.ObservationItemUid);
        fetchObservationListItem.Qualifier = qualifier.Qualifer;
        // Only the first ListObservationItem matching the observation item uid is used, and only
        // for its Name.
        var observationListItem = oc.GetObjects<ListObservationItem>(fetchObservationListItem).FirstOrDefault();
        // For example, an item named "Weight" gives "Goal for: Weight"; an unknown item gives an
        // empty name.
        var goalName = observationListItem != null ? "Goal for: " + observationListItem.Name : String.Empty;
        
        var goalDto = new GoalDto
        {
            PatientGoalHistoryUid = observationGoalDto.PatientGoalHistoryUid,
            PatientUid = patientUid,
            Name = goalName,
            VisitId = visitUid,
            PatientCarePlanUid = patientCarePlan.PatientCP_CarePlanUid,
            Observation = new SearchResultObservationDto{ObservationItemUid = observationGoalDto.ObservationItemUid},
            Values = observationGoalDto.GoalObservationValue,
            RelatedHealthConcernGroupingUids = new List<Guid>()
        };
        
        goalDto = _carePlanService.SaveGoal(oc, auditService, observationGoalDto.PatientGoalHistoryUid, goalDto, userUid, false);
        // Copies the uid returned by the save back onto the caller's DTO, so a newly created
        // goal's history uid reaches the caller.
        observationGoalDto.PatientGoalHistoryUid = goalDto.PatientGoalHistoryUid;
        return observationGoalDto;
    }

        /// <summary>
        /// Saves one health concern and returns it mapped back to the FND shape. The concern's
        /// current goal links are carried over from its stored history.
        /// </summary>
        public FndHealthConcernDto UpdateHealthConcern(ObjectContext oc, IWebApiAuditService auditService, Guid patientUid, Guid visitUid, Guid concernUid,
       FndHealthConcernDto concern, Guid userId, IList<Guid> restrictedVisitUid)
        {
            var patientCarePlan = FindOrCreateFndCarePlan(oc, patientUid, userId);
            if (patientCarePlan == null)
            {
                return null;
            }
            // The result is not assigned, so this call acts only through the context oc, and it
            // runs before the GetLocalObject lookups below.
            oc.FetchEntityList("LoadCurrentCarePlan",
                     "@patientCarePlanUid", patientCarePlan.PatientCP_CarePlanUid,
                     "@visitUid", visitUid);

            var visit = GetVisit(oc, visitUid);
            var visitDate = GetVisitDate(visit);
            // The lookup uses the uid on the DTO; the concernUid parameter is not used in this
            // method.
            var concernHistory = oc.GetLocalObject<PatientCP_HealthConcernHistory>(concern.PatientHealthConcernsHistoryUid);

            var healthConcernDto = MapFndHealthConcernDtoToHealthConcernDto(concern);
            healthConcernDto.VisitId = visitUid;
            healthConcernDto.VisitDate = visitDate;
            healthConcernDto.PatientUid = patientUid;
            healthConcernDto.PatientCarePlanUid = patientCarePlan.PatientCP_CarePlanUid;
            // Collects the grouping uid of each goal linked to the stored concern so the save
            // keeps those links. When there is no stored history, the ?. and ?? give an empty
            // list.
            healthConcernDto.RelatedGoalGroupingUids = concernHistory?.RelPatientCP_Goal_PatientCP_HealthConcernPatientCP_HealthConcernHistory
                .ToList().Select(x => x.PatientCP_GoalHistory.GroupingUid).ToList()??new List<Guid>();

            var savedHealthConcern = _carePlanService.SaveHealthConcern(oc, auditService, concern.PatientHealthConcernsHistoryUid, healthConcernDto, userId);
            return MapHealthConcernDtoToFndHealthConcernDto(savedHealthConcern);
        }

        /// <summary>
        /// Creates or updates the single goal shown for a concern, using the first goal linked to
        /// that concern.
        /// </summary>
        public FndGoalTextDto UpdateHealthConcernGoal(ObjectContext oc, IWebApiAuditService auditService, Guid patientUid, Guid visitUid, Guid concernUid, FndGoalTextDto goal, Guid userId, IList<Guid> restrictedVisitUid)
        {
            // Unlike the concern and observation paths, this does not create a plan; a patient
            // without one gets null.
            var patientCarePlan = GetFndCareplan(oc, patientUid);
            if (patientCarePlan == null)
            {
                return null;
            }
            oc.FetchEntityList("LoadCurrentCarePlan",
                     "@patientCarePlanUid", patientCarePlan.PatientCP_CarePlanUid,
                     "@visitUid", visitUid);

            var visit = GetVisit(oc, visitUid);
            var visitDate = GetVisitDate(visit);
            var concernHistory = oc.GetLocalObject<PatientCP_HealthConcernHistory>(concernUid);
            // A goal cannot be attached to a missing concern, so an unknown concernUid ends in an
            // exception rather than a null result.
            if(concernHistory == null)
                throw new Exception("Invalid ConcernUid");
            // When the concern has no linked goal, the lookup is made with Guid.Empty. A
            // goalHistory of null then leads to a new goal being saved with empty uids.
            var goalHistory = oc.GetLocalObject<PatientCP_GoalHistory>(concernHistory?.RelPatientCP_Goal_PatientCP_HealthConcernPatientCP_HealthConcernHistory.FirstOrDefault()?.PatientCP_GoalHistoryUid ?? Guid.Empty);
            if (goalHistory != null)
            {
                // Replaces the linked history row with the one that GetCurrentFromList picks, for
                // the visit date, from all rows sharing its GroupingUid. The save then targets
                // that row instead of whichever version the relation returned first.
                var utility = new GoalHistoryUtility(patientCarePlan.PatientCP_CarePlanUid, "PatientCP_CarePlanUid", visitDate, oc);
                var cp = utility.GetGroupHistoryList(goalHistory.GroupingUid, visitDate);
                goalHistory = utility.GetCurrentFromList(cp, visitDate);
            }

            var goalDto = new GoalDto
            {
                PatientGoalHistoryUid = goalHistory?.PatientCP_GoalHistoryUid??Guid.Empty,
                GroupingUid = goalHistory?.GroupingUid??Guid.Empty,
                Name = StringConverts.ConvertHtmlToText(goal.goalText)?.Trim(),
                VisitId = visitUid,
                VisitDate = visitDate,
                PatientUid = patientUid,
                PatientCarePlanUid = patientCarePlan.PatientCP_CarePlanUid,
                RelatedHealthConcernGroupingUids = new List<Guid>{concernHistory.GroupingUid}
            };
            var savedGoal = _carePlanService.SaveGoal(oc, auditService, goalHistory?.PatientCP_GoalHistoryUid ?? Guid.Empty, goalDto, userId);
            return new FndGoalTextDto { goalText = savedGoal.Name };

           
        }

        /// <summary>
        /// Creates or updates the single review of the concern's first linked goal.
        /// </summary>
        public FndGoalReviewTextDto UpdateHealthConcernGoalReview(ObjectContext oc, IWebApiAuditService auditService, Guid patientUid, Guid visitUid, Guid concernUid, FndGoalReviewTextDto goalReview, Guid userId, IList<Guid> restrictedVisitUid)
        {
            var patientCarePlan = GetFndCareplan(oc, patientUid);
            if (patientCarePlan == null)
            {
                return null;
            }
            oc.FetchEntityList("LoadCurrentCarePlan",
                     "@patientCarePlanUid", patientCarePlan.PatientCP_CarePlanUid,
                     "@visitUid", visitUid);

            var visit = GetVisit(oc, visitUid);
            var visitDate = GetVisitDate(visit);
            var concernHistory = oc.GetLocalObject<PatientCP_HealthConcernHistory>(concernUid);
            if (concernHistory == null)
                throw new Exception("Invalid ConcernUid");
            var goalHistory = oc.GetLocalObject<PatientCP_GoalHistory>(concernHistory?.RelPatientCP_Goal_PatientCP_HealthConcernPatientCP_HealthConcernHistory.FirstOrDefault()?.PatientCP_GoalHistoryUid);
            // A review needs an existing goal, so a concern with no linked goal throws here.
            if (goalHistory == null)
                throw new Exception("Should not be able to add goal review without goal");
            // Takes the goal's first review; with none, the lookup uses Guid.Empty and a null
            // result means a new review.
            var goalReviewHistory = oc.GetLocalObject<PatientCP_GoalReviewHistory>(goalHistory?.PatientCP_GoalReviewHistoryPatientCP_GoalHistory.FirstOrDefault()?.PatientCP_GoalReviewHistoryUid??Guid.Empty);
            if (goalReviewHistory != null)
            {
                // The review utility is built from the goal history utility for this plan and
                // scoped to the goal's PK, then used the same way as for goals to find the row
                // current at the visit date.
                var utility = new GoalHistoryUtility(patientCarePlan.PatientCP_CarePlanUid, "PatientCP_CarePlanUid", visitDate, oc).CreateGoalReviewHistoryUtility(goalHistory.PK);
                var cp = utility.GetGroupHistoryList(goalReviewHistory.GroupingUid, visitDate);
                goalReviewHistory = utility.GetCurrentFromList(cp, visitDate);
            }

            var goalReviewDto = new GoalReviewDto
            {
                ReviewUid = goalReviewHistory?.PatientCP_GoalReviewHistoryUid ?? Guid.Empty,
                GroupingUid = goalReviewHistory?.GroupingUid ?? Guid.Empty,
                GoalGroupingUid = goalHistory.GroupingUid,
                Comments = StringConverts.ConvertHtmlToText(goalReview.goalReviewText)?.Trim(),
                VisitId = visitUid
            };

            // This save takes the plan uid instead of the audit service.
            var savedGoalReview = _carePlanService.SaveGoalReview(oc, goalReviewHistory?.PatientCP_GoalReviewHistoryUid??Guid.Empty, patientCarePlan.PatientCP_CarePlanUid, goalReviewDto, userId);

            return new FndGoalReviewTextDto { goalReviewText = savedGoalReview.Comments };
        }

        /// <summary>
        /// Creates or updates the single intervention of the concern's first linked goal.
        /// </summary>
        public FndInterventionTextDto UpdateHealthConcernIntervention(ObjectContext oc, IWebApiAuditService auditService, Guid patientUid, Guid visitUid, Guid concernUid, FndInterventionTextDto intervention, Guid userId, IList<Guid> restrictedVisitUid)
        {
            var patientCarePlan = GetFndCareplan(oc, patientUid);
            if (patientCarePlan == null)
            {
                return null;
            }
            oc.FetchEntityList("LoadCurrentCarePlan",
                     "@patientCarePlanUid", patientCarePlan.PatientCP_CarePlanUid,
                     "@visitUid", visitUid);

            var visit = GetVisit(oc, visitUid);
            var visitDate = GetVisitDate(visit);
            var concernHistory = oc.GetLocalObject<PatientCP_HealthConcernHistory>(concernUid);
            if (concernHistory == null)
                throw new Exception("Invalid ConcernUid");
            var goalHistory = oc.GetLocalObject<PatientCP_GoalHistory>(concernHistory?.RelPatientCP_Goal_PatientCP_HealthConcernPatientCP_HealthConcernHistory.FirstOrDefault()?.PatientCP_GoalHistoryUid);
            // An intervention also needs an existing goal, so a concern without one throws.
            if (goalHistory == null)
                throw new Exception("Should not be able to add an intervention without goal");
            // Follows the goal's first intervention link to its intervention history; with no
            // link, Guid.Empty is used and a null result means a new intervention.
            var interventionHistory = oc.GetLocalObject<PatientCP_InterventionHistory>(goalHistory?.RelPatientCP_Goal_PatientCP_InterventionPatientCP_GoalHistory.FirstOrDefault()?.PatientCP_InterventionHistory.PatientCP_InterventionHistoryUid ?? Guid.Empty);
            if (interventionHistory != null)
            {
                var utility = new InterventionHistoryUtility(patientCarePlan.PatientCP_CarePlanUid, "PatientCP_CarePlanUid", visitDate, oc);
                var cp = utility.GetGroupHistoryList(interventionHistory.GroupingUid, visitDate);
                // As with goals, the edited row is the one GetCurrentFromList picks for the visit
                // date from the intervention's grouping history.
                interventionHistory = utility.GetCurrentFromList(cp, visitDate);
            }

            var interventionDto = new InterventionDto
            {
                PatientInterventionHistoryUid = interventionHistory?.PatientCP_InterventionHistoryUid ?? Guid.Empty,
                GroupingUid = interventionHistory?.GroupingUid ?? Guid.Empty,
                Description = StringConverts.ConvertHtmlToText(intervention.interventionText)?.Trim(),
                VisitId = visitUid,
                VisitDate = visitDate,
                PatientUid = patientUid,
                PatientCarePlanUid = patientCarePlan.PatientCP_CarePlanUid,
                RelatedGoalGroupingUids = new List<Guid> { goalHistory.GroupingUid }
            };

            var savedIntervention = _carePlanService.SaveIntervention(oc, auditService, interventionHistory?.PatientCP_InterventionHistoryUid ?? Guid.Empty, interventionDto, userId);

            return new FndInterventionTextDto { interventionText = savedIntervention.Description };
        }
        
    }

}
