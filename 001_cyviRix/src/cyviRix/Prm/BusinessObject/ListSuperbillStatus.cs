/*
 * Names a superbill status by its Guid key, SuperbillStatusUid, with a factory that builds status
 * rows inside a given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListSuperbillStatus : EntityObject
    {
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid SuperbillStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListSuperbillStatusFactory : ObjectFactory<ListSuperbillStatus>
    {
        public ListSuperbillStatusFactory(ObjectContext context) : base(context) { }
    }
}
