using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class eRxOutbound : eRxOutboundBase
    {
    }

    public class eRxOutboundFactory : ObjectFactory<eRxOutbound>
    {
        public eRxOutboundFactory(ObjectContext context) : base(context) { }
    }
}
