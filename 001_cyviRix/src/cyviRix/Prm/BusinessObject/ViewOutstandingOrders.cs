using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewOutstandingOrders : EntityObject
    {
    }

    public class ViewOutstandingOrdersFactory : ObjectFactory<ViewOutstandingOrders>
    {
        public ViewOutstandingOrdersFactory(ObjectContext context) : base(context) { }
    }
}
