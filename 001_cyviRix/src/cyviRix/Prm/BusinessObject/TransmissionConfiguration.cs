using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class TransmissionConfiguration : EntityObject
    {
        public string TestDralanoVaultSyncURL { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListIntegrationPartner IntegrationPartner { get { return GetRelatedObject<ListIntegrationPartner>("IntegrationPartnerUid"); } set { SetRelatedObject("IntegrationPartnerUid", value); } }
    }

    public class TransmissionConfigurationFactory : ObjectFactory<TransmissionConfiguration>
    {
        public TransmissionConfigurationFactory(ObjectContext context) : base(context) { }
    }
}
