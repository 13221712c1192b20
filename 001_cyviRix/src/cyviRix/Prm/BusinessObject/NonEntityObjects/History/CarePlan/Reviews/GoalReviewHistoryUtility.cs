using System;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan.Reviews
{
    /// <summary>The reviews of a goal (PatientCP_GoalReviewHistory rows, one group per review).</summary>
    public class GoalReviewHistoryUtility : HistoryUtility<PatientCP_GoalReviewHistory>
    {
        public GoalReviewHistoryUtility(Guid ownerUid, string ownerColumn, NeoDate asOfDate, ObjectContext objectContext)
            : base(ownerUid, ownerColumn, Guid.Empty, asOfDate, objectContext, null)
        {
        }
    }
}
