using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitProcedure : EntityObject
    {
    }

    public class VisitProcedureFactory : ObjectFactory<VisitProcedure>
    {
        public VisitProcedureFactory(ObjectContext context) : base(context) { }
    }
}
