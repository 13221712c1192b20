/*
 * Declares the server contract for saving health concerns, goals, interventions and goal reviews;
 * each save takes the caller's ObjectContext and returns a DTO of the type it was given.
 */
using System;
using AppService.Core.Models.CarePlan;
using AppService.Core.Services.Auditing;
using Neo.Core;

namespace FrameworkBO.Server.CarePlan.Interfaces
{
    /// <summary>
    /// Saves the items of a patient's care plan on the server.
    /// </summary>
    public interface IServerCarePlanService
    {
        /// <summary>
        /// The concern, goal and intervention saves share one shape: an audit service, a history
        /// uid, the DTO, the user uid, and addToListTable, which defaults to false.
        /// </summary>
        HealthConcernDto SaveHealthConcern(ObjectContext objectContext, IWebApiAuditService auditService, Guid patientHealthConcernHistoryUid,
            HealthConcernDto healthConcern, Guid userUid, bool addToListTable = false);
        GoalDto SaveGoal(ObjectContext objectContext, IWebApiAuditService auditService, Guid patientGoalHistoryUid,
            GoalDto goal, Guid userUid, bool addToListTable = false);
        InterventionDto SaveIntervention(ObjectContext objectContext, IWebApiAuditService auditService, Guid patientInterventionHistoryUid,
            InterventionDto intervention, Guid userUid, bool addToListTable = false);
        /// <summary>
        /// Takes no audit service or addToListTable flag, but needs both a grouping uid and the
        /// care plan id.
        /// </summary>
        GoalReviewDto SaveGoalReview(ObjectContext objectContext, Guid goalReviewGroupingUid, Guid careplanId, GoalReviewDto review, Guid userUid);
    }
}
