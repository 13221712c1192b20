/*
 * Maps a time-base lookup row, its key and Name, through the EntityObject base, and supplies a
 * factory that works within a given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListJobScheduleTimeBase : EntityObject
    {
        public Guid ListJobScheduleTimeBaseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListJobScheduleTimeBaseFactory : ObjectFactory<ListJobScheduleTimeBase>
    {
        public ListJobScheduleTimeBaseFactory(ObjectContext context) : base(context) { }
    }
}
