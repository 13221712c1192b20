using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ReceivedMessage : EntityObject
    {
    }

    public class ReceivedMessageFactory : ObjectFactory<ReceivedMessage>
    {
        public ReceivedMessageFactory(ObjectContext context) : base(context) { }
    }
}
