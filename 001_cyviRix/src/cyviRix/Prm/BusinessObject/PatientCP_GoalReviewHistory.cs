/*
 * Stores one review of a goal history row: whether the goal was achieved, comments, the active
 * date, the visit and the last modifier. GroupingUid and IsCurrentHistoryRow place the review
 * among related rows. PatientCP_GoalReviewHistoryFactory creates and finds reviews.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientCP_GoalReviewHistory : EntityObject
    {
        public Guid PatientCP_GoalReviewHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The key that PatientCP_GoalHistoryBase reads its review list by; there is no
        /// related-object property for it here.
        /// </summary>
        public Guid PatientCP_GoalHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Achieved { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime ActiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Comments { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid GroupingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsCurrentHistoryRow { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class PatientCP_GoalReviewHistoryFactory : ObjectFactory<PatientCP_GoalReviewHistory>
    {
        public PatientCP_GoalReviewHistoryFactory(ObjectContext context) : base(context) { }
    }
}
