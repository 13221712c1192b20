using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitCC : EntityObject
    {
    }

    public class VisitCCFactory : ObjectFactory<VisitCC>
    {
        public VisitCCFactory(ObjectContext context) : base(context) { }
    }
}
