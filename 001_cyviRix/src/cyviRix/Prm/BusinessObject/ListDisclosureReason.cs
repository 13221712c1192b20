/*
 * Disclosure reason list entry with a Guid key and a Name. Each property reads and writes through
 * the inherited GetValue and SetValue, and the factory binds new instances to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListDisclosureReason : EntityObject
    {
        public Guid ListDisclosureReasonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListDisclosureReasonFactory : ObjectFactory<ListDisclosureReason>
    {
        public ListDisclosureReasonFactory(ObjectContext context) : base(context) { }
    }
}
