using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class BatchProcessPermissions : EntityObject
    {
    }

    public class BatchProcessPermissionsFactory : ObjectFactory<BatchProcessPermissions>
    {
        public BatchProcessPermissionsFactory(ObjectContext context) : base(context) { }
    }
}
