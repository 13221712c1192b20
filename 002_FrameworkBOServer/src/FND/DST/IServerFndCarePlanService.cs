/*
 * Declares the server contract for care plan edits made on a visit. Every method takes the
 * ObjectContext, an audit service, the patient and visit uids, the user and a list of restricted
 * visit uids, and returns the DTO type it was given.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.FND.FndPatientCarePlan;
using AppService.Core.Services.Auditing;
using Neo.Core;

namespace FrameworkBO.Server.FND.DST
{
    /// <summary>Saves the care-plan entries entered on a visit (observation goals, a concern and its goal, review and intervention texts).</summary>
    public interface IServerFndCarePlanService
    {
        /// <summary>
        /// The parameter order differs from the concern methods below: here the user uid comes
        /// before the restricted visits, and the DTO comes last.
        /// </summary>
        FndObservationGoalDto UpdateFndObservationGoal(ObjectContext oc, IWebApiAuditService auditService, Guid patientUid, Guid visitUid, Guid userUid,
            IList<Guid> restrictedVisitUids, FndObservationGoalDto observationGoalDto);
        /// <summary>
        /// Patient, visit and concern uids are adjacent Guid parameters, so the compiler cannot
        /// catch them being passed in the wrong order.
        /// </summary>
        FndHealthConcernDto UpdateHealthConcern(ObjectContext oc, IWebApiAuditService auditService, Guid patientUid, Guid visitUid, Guid concernUid,
            FndHealthConcernDto concern, Guid userId, IList<Guid> restrictedVisitUid);
        FndGoalTextDto UpdateHealthConcernGoal(ObjectContext oc, IWebApiAuditService auditService, Guid patientUid, Guid visitUid, Guid concernUid, FndGoalTextDto goal, Guid userId, IList<Guid> restrictedVisitUid);
        FndGoalReviewTextDto UpdateHealthConcernGoalReview(ObjectContext oc, IWebApiAuditService auditService, Guid patientUid, Guid visitUid, Guid concernUid, FndGoalReviewTextDto goalReview, Guid userId, IList<Guid> restrictedVisitUid);
        FndInterventionTextDto UpdateHealthConcernIntervention(ObjectContext oc, IWebApiAuditService auditService, Guid patientUid, Guid visitUid, Guid concernUid, FndInterventionTextDto intervention, Guid userId, IList<Guid> restrictedVisitUid);
    }
}
