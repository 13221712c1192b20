using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitRos : EntityObject
    {
    }

    public class VisitRosFactory : ObjectFactory<VisitRos>
    {
        public VisitRosFactory(ObjectContext context) : base(context) { }
    }
}
