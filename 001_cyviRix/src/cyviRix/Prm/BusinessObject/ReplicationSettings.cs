using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ReplicationSettings : EntityObject
    {
    }

    public class ReplicationSettingsFactory : ObjectFactory<ReplicationSettings>
    {
        public ReplicationSettingsFactory(ObjectContext context) : base(context) { }
    }
}
