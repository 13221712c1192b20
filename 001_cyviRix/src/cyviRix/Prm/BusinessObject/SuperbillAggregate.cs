using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class SuperbillAggregate : EntityObject
    {
        public string CurrentCarrier { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class SuperbillAggregateFactory : ObjectFactory<SuperbillAggregate>
    {
        public SuperbillAggregateFactory(ObjectContext context) : base(context) { }
    }
}
