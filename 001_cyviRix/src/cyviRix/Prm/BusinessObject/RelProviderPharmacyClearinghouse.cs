/*
 * An entity whose only exposed column is ProviderUid, with a factory for creating and querying it
 * in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelProviderPharmacyClearinghouse : EntityObject
    {
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelProviderPharmacyClearinghouseFactory : ObjectFactory<RelProviderPharmacyClearinghouse>
    {
        public RelProviderPharmacyClearinghouseFactory(ObjectContext context) : base(context) { }
    }
}
