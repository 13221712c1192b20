/*
 * Care plan reads and updates for a patient and visit: observation goals, a diagnosis health
 * concern, the health concern list, and updates of goal text, intervention and goal review. Every
 * method takes a list of restricted visit Guids alongside the patient and visit Guids.
 */
using AppService.Core.Models.FND.FndPatientCarePlan;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndCarePlanService
    {
        IList<FndObservationGoalDto> GetFndObservationGoals(ObjectContext oc, Guid patientUid, Guid visitUid, IList<Guid> restrictedVisitUids);
        FndHealthConcernDto GetFndDxHealthConcern(ObjectContext oc, Guid patientUid, Guid problemDxHistoryUid, Guid visitUid, Guid userUid, IList<Guid> restrictedVisitUids);
        /// <summary>
        /// The three update methods share one parameter order, differ only in their text DTO and
        /// each return bool.
        /// </summary>
        bool UpdateFndDxGoalText(ObjectContext oc, Guid patientUid, Guid problemDxHistoryUid, Guid visitUid, Guid userId, IList<Guid> restrictedVisitUids, FndGoalTextDto goalTextDto);
        bool UpdateFndDxIntervention(ObjectContext oc, Guid patientUid, Guid problemDxHistoryUid, Guid visitUid, Guid userId, IList<Guid> restrictedVisitUids, FndInterventionTextDto interventionTextDto);
        bool UpdateFndDxGoalReview(ObjectContext oc, Guid patientUid, Guid problemDxHistoryUid, Guid visitUid, Guid userId, IList<Guid> restrictedVisitUids, FndGoalReviewTextDto goalReviewTextDto);
        FndCarePlanDto GetFndHealthConcernList(ObjectContext oc, Guid patientUid, Guid visitUid, Guid userId, IList<Guid> restrictedVisitUids);
    }
}
