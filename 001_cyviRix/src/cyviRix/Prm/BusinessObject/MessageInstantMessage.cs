using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageInstantMessage : EntityObject
    {
        public Guid MessageInstantMessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string InstantMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListMessageType MessageType { get { return GetRelatedObject<ListMessageType>("MessageTypeUid"); } set { SetRelatedObject("MessageTypeUid", value); } }
    }

    public class MessageInstantMessageFactory : ObjectFactory<MessageInstantMessage>
    {
        public MessageInstantMessageFactory(ObjectContext context) : base(context) { }
    }
}
