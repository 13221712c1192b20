using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitAccess : EntityObject
    {
    }

    public class VisitAccessFactory : ObjectFactory<VisitAccess>
    {
        public VisitAccessFactory(ObjectContext context) : base(context) { }
    }
}
