using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelProcedureDpn : EntityObject
    {
    }

    public class RelProcedureDpnFactory : ObjectFactory<RelProcedureDpn>
    {
        public RelProcedureDpnFactory(ObjectContext context) : base(context) { }
    }
}
