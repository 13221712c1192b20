using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class EDDTableRequest : EntityObject
    {
    }

    public class EDDTableRequestFactory : ObjectFactory<EDDTableRequest>
    {
        public EDDTableRequestFactory(ObjectContext context) : base(context) { }
    }
}
