using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelCacheMachineUserPRM : EntityObject
    {
    }

    public class RelCacheMachineUserPRMFactory : ObjectFactory<RelCacheMachineUserPRM>
    {
        public RelCacheMachineUserPRMFactory(ObjectContext context) : base(context) { }
    }
}
