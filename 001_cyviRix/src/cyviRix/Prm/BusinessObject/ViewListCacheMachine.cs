using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewListCacheMachine : EntityObject
    {
    }

    public class ViewListCacheMachineFactory : ObjectFactory<ViewListCacheMachine>
    {
        public ViewListCacheMachineFactory(ObjectContext context) : base(context) { }
    }
}
