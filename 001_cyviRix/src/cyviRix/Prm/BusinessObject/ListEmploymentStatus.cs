/*
 * Employment status list entry with a Guid key and a Name. The factory creates instances bound to
 * a given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListEmploymentStatus : EntityObject
    {
        public Guid EmploymentStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListEmploymentStatusFactory : ObjectFactory<ListEmploymentStatus>
    {
        public ListEmploymentStatusFactory(ObjectContext context) : base(context) { }
    }
}
