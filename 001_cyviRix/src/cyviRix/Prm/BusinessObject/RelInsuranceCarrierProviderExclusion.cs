/*
 * Marks a provider as excluded for an insurance carrier's corporation, keyed by CorporationUid and
 * ProviderUid. A factory bound to an ObjectContext builds these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelInsuranceCarrierProviderExclusion : EntityObject
    {
        public Guid CorporationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelInsuranceCarrierProviderExclusionFactory : ObjectFactory<RelInsuranceCarrierProviderExclusion>
    {
        public RelInsuranceCarrierProviderExclusionFactory(ObjectContext context) : base(context) { }
    }
}
