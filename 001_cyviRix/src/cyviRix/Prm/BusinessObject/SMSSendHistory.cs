using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class SMSSendHistory : EntityObject
    {
    }

    public class SMSSendHistoryFactory : ObjectFactory<SMSSendHistory>
    {
        public SMSSendHistoryFactory(ObjectContext context) : base(context) { }
    }
}
