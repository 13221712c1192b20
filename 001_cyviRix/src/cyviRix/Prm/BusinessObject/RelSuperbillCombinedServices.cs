using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelSuperbillCombinedServices : EntityObject
    {
    }

    public class RelSuperbillCombinedServicesFactory : ObjectFactory<RelSuperbillCombinedServices>
    {
        public RelSuperbillCombinedServicesFactory(ObjectContext context) : base(context) { }
    }
}
