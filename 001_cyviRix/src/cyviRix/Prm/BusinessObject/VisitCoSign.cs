using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitCoSign : EntityObject
    {
    }

    public class VisitCoSignFactory : ObjectFactory<VisitCoSign>
    {
        public VisitCoSignFactory(ObjectContext context) : base(context) { }
    }
}
