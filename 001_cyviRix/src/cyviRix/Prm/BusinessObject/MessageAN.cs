using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageAN : EntityObject
    {
        public Guid MessageANUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListMessageType MessageType { get { return GetRelatedObject<ListMessageType>("MessageTypeUid"); } set { SetRelatedObject("MessageTypeUid", value); } }
        public string Note { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class MessageANFactory : ObjectFactory<MessageAN>
    {
        public MessageANFactory(ObjectContext context) : base(context) { }
    }
}
