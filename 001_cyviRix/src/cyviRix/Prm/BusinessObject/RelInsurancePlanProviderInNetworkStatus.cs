using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelInsurancePlanProviderInNetworkStatus : EntityObject
    {
    }

    public class RelInsurancePlanProviderInNetworkStatusFactory : ObjectFactory<RelInsurancePlanProviderInNetworkStatus>
    {
        public RelInsurancePlanProviderInNetworkStatusFactory(ObjectContext context) : base(context) { }
    }
}
