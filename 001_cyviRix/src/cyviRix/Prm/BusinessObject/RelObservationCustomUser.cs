using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelObservationCustomUser : EntityObject
    {
    }

    public class RelObservationCustomUserFactory : ObjectFactory<RelObservationCustomUser>
    {
        public RelObservationCustomUserFactory(ObjectContext context) : base(context) { }
    }
}
