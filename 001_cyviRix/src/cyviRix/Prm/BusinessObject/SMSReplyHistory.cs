using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class SMSReplyHistory : EntityObject
    {
    }

    public class SMSReplyHistoryFactory : ObjectFactory<SMSReplyHistory>
    {
        public SMSReplyHistoryFactory(ObjectContext context) : base(context) { }
    }
}
