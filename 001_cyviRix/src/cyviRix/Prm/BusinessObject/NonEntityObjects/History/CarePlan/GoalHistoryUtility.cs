using System;
using cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan.Reviews;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan
{
    /// <summary>The goals of a care plan (PatientCP_GoalHistory rows, one group per goal).</summary>
    public class GoalHistoryUtility : HistoryUtility<PatientCP_GoalHistory>
    {
        public GoalHistoryUtility(Guid ownerUid, string ownerColumn, NeoDate asOfDate, ObjectContext objectContext, Guid? userUid = null)
            : base(ownerUid, ownerColumn, Guid.Empty, asOfDate, objectContext, null)
        {
            UserUid = userUid;
        }

        /// <summary>The reviews of one goal (its key as the goal row's PK gives it), on the same date.</summary>
        public GoalReviewHistoryUtility CreateGoalReviewHistoryUtility(string goalPk)
        {
            return new GoalReviewHistoryUtility(new Guid(goalPk), "PatientCP_GoalHistoryUid", asOfDate, objectContext);
        }
    }
}
