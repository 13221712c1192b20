/*
 * Gives a stored entity row with one integer value, CurrentCarrier, and a factory that finds and
 * makes such rows within an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class SuperbillAggregate : EntityObject
    {
        public int CurrentCarrier { get { return GetValue<int>(); } set { SetValue(value); } }
    }

    public class SuperbillAggregateFactory : ObjectFactory<SuperbillAggregate>
    {
        public SuperbillAggregateFactory(ObjectContext context) : base(context) { }
    }
}
