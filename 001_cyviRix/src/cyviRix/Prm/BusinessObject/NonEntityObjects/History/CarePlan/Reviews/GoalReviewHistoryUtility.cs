/*
 * Manages the review rows of one goal through the shared history base. AddReview creates a row
 * with its comments, and the two Update methods return the row that now holds the value, which may
 * be a new version.
 */
using System;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan.Reviews
{
    /// <summary>The reviews of a goal (PatientCP_GoalReviewHistory rows, one group per review).</summary>
    public class GoalReviewHistoryUtility : HistoryUtility<PatientCP_GoalReviewHistory>
    {
        /// <summary>
        /// Passes no visit and no restricted visits. GoalHistoryUtility builds one of these with
        /// the goal's key as the owner.
        /// </summary>
        public GoalReviewHistoryUtility(Guid ownerUid, string ownerColumn, NeoDate asOfDate, ObjectContext objectContext, Guid? userUid = null)
            : base(ownerUid, ownerColumn, Guid.Empty, asOfDate, objectContext, null)
        {
            UserUid = userUid;
        }

        public PatientCP_GoalReviewHistory AddReview(string comments)
        {
            PatientCP_GoalReviewHistory review = CreateRow();
            review.Comments = comments;
            return review;
        }

        public PatientCP_GoalReviewHistory UpdateComment(PatientCP_GoalReviewHistory item, string comments) { return Update(item, r => r.Comments, (r, v) => r.Comments = v, comments); }
        public PatientCP_GoalReviewHistory UpdateAchieved(PatientCP_GoalReviewHistory item, bool achieved) { return Update(item, r => r.Achieved, (r, v) => r.Achieved = v, achieved); }
    }
}
