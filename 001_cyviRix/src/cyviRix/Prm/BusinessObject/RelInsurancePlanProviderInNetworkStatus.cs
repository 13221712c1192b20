/*
 * Pairs an insurance plan with a provider for in-network status. The row holds only the two Guid
 * keys and no status value of its own, and a factory bound to an ObjectContext builds these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelInsurancePlanProviderInNetworkStatus : EntityObject
    {
        public Guid InsurancePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelInsurancePlanProviderInNetworkStatusFactory : ObjectFactory<RelInsurancePlanProviderInNetworkStatus>
    {
        public RelInsurancePlanProviderInNetworkStatusFactory(ObjectContext context) : base(context) { }
    }
}
