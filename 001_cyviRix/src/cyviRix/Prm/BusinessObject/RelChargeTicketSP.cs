using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelChargeTicketSP : EntityObject
    {
    }

    public class RelChargeTicketSPFactory : ObjectFactory<RelChargeTicketSP>
    {
        public RelChargeTicketSPFactory(ObjectContext context) : base(context) { }
    }
}
