using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindDispensable : EntityObject
    {
    }

    public class ViewFindDispensableFactory : ObjectFactory<ViewFindDispensable>
    {
        public ViewFindDispensableFactory(ObjectContext context) : base(context) { }
    }
}
