using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelProcedureDpn : EntityObject
    {
        public string DpnGroup { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class RelProcedureDpnFactory : ObjectFactory<RelProcedureDpn>
    {
        public RelProcedureDpnFactory(ObjectContext context) : base(context) { }
    }
}
