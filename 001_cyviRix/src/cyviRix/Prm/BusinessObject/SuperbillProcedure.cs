using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class SuperbillProcedure : EntityObject
    {
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
    }

    public class SuperbillProcedureFactory : ObjectFactory<SuperbillProcedure>
    {
        public SuperbillProcedureFactory(ObjectContext context) : base(context) { }
    }
}
