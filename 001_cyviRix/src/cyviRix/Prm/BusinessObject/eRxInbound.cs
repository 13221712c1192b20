/*
 * Holds one eRxInbound row's medication name and SIG text, with keys for the pharmacy, its
 * clearinghouse and the provider. MasterPharmacy and Provider resolve their Uid keys to related
 * objects, and a factory binds the ObjectFactory base to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class eRxInbound : EntityObject
    {
        public Guid eRxInboundUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public MasterPharmacy MasterPharmacy { get { return GetRelatedObject<MasterPharmacy>("MasterPharmacyUid"); } set { SetRelatedObject("MasterPharmacyUid", value); } }
        public Guid MasterPharmacyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string MedicationName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MedicationSIG { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// PharmacyClearinghouseUid has no related-object property, unlike MasterPharmacyUid and
        /// ProviderUid.
        /// </summary>
        public Guid PharmacyClearinghouseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Provider Provider { get { return GetRelatedObject<Provider>("ProviderUid"); } set { SetRelatedObject("ProviderUid", value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class eRxInboundFactory : ObjectFactory<eRxInbound>
    {
        public eRxInboundFactory(ObjectContext context) : base(context) { }
    }
}
