using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelFindTableMRU : EntityObject
    {
    }

    public class RelFindTableMRUFactory : ObjectFactory<RelFindTableMRU>
    {
        public RelFindTableMRUFactory(ObjectContext context) : base(context) { }
    }
}
