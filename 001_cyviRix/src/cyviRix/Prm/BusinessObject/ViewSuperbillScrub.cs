/*
 * Exposes a superbill scrub row that carries only the superbill Uid, with a factory that runs
 * lookups within a given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewSuperbillScrub : EntityObject
    {
        public Guid SuperbillUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ViewSuperbillScrubFactory : ObjectFactory<ViewSuperbillScrub>
    {
        public ViewSuperbillScrubFactory(ObjectContext context) : base(context) { }
    }
}
