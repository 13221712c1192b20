using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AR_LedgerDetail : EntityObject
    {
        public Guid InsurancePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class AR_LedgerDetailFactory : ObjectFactory<AR_LedgerDetail>
    {
        public AR_LedgerDetailFactory(ObjectContext context) : base(context) { }
    }
}
