using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Visit : VisitBase
    {
    }

    public class VisitFactory : ObjectFactory<Visit>
    {
        public VisitFactory(ObjectContext context) : base(context) { }
    }
}
