using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageInstantMessage : EntityObject
    {
        public Guid MessageInstantMessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string InstantMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public static readonly Guid MessageType = SystemGuid.InstantMessageMessageType;
    }

    public class MessageInstantMessageFactory : ObjectFactory<MessageInstantMessage>
    {
        public MessageInstantMessageFactory(ObjectContext context) : base(context) { }
    }
}
