using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelProviderPharmacyClearinghouse : EntityObject
    {
    }

    public class RelProviderPharmacyClearinghouseFactory : ObjectFactory<RelProviderPharmacyClearinghouse>
    {
        public RelProviderPharmacyClearinghouseFactory(ObjectContext context) : base(context) { }
    }
}
