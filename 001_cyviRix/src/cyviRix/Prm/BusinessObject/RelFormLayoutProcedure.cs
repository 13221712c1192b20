using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelFormLayoutProcedure : EntityObject
    {
    }

    public class RelFormLayoutProcedureFactory : ObjectFactory<RelFormLayoutProcedure>
    {
        public RelFormLayoutProcedureFactory(ObjectContext context) : base(context) { }
    }
}
