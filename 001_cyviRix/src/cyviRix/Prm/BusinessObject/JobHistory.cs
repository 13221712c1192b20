/*
 * Maps one history row of a job schedule. Each property reads and writes its column through the
 * EntityObject GetValue and SetValue helpers. JobScheduleUid is the column that
 * JobSchedule.JobHistoryJobSchedule matches on to list these rows. The factory binds the type to
 * an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class JobHistory : EntityObject
    {
        public DateTime? DateEnded { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public DateTime? DateStarted { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public Guid JobHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string JobInfo { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid JobScheduleUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime? LastModifiedDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public int Status { get { return GetValue<int>(); } set { SetValue(value); } }
    }

    public class JobHistoryFactory : ObjectFactory<JobHistory>
    {
        public JobHistoryFactory(ObjectContext context) : base(context) { }
    }
}
