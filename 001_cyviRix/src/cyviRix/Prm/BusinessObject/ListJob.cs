/*
 * Maps a job row and its schedules through the EntityObject base, with a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListJob : EntityObject
    {
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// A read-only list of JobSchedule rows related through the JobUid column; this property
        /// has no setter.
        /// </summary>
        public IEntityObjectList<JobSchedule> JobScheduleJob { get { return GetRelatedObjects<JobSchedule>("JobUid"); } }
        public Guid JobUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListJobFactory : ObjectFactory<ListJob>
    {
        public ListJobFactory(ObjectContext context) : base(context) { }
    }
}
