using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class eRxInbound : EntityObject
    {
        public Guid eRxInboundUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid MasterPharmacyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PharmacyClearinghouseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class eRxInboundFactory : ObjectFactory<eRxInbound>
    {
        public eRxInboundFactory(ObjectContext context) : base(context) { }
    }
}
