using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelFindTableMFU : EntityObject
    {
    }

    public class RelFindTableMFUFactory : ObjectFactory<RelFindTableMFU>
    {
        public RelFindTableMFUFactory(ObjectContext context) : base(context) { }
    }
}
