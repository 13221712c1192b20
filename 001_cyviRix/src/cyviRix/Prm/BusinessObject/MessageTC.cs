using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageTC : EntityObject
    {
        public Guid MessageTCUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListMessageType MessageType { get { return GetRelatedObject<ListMessageType>("MessageTypeUid"); } set { SetRelatedObject("MessageTypeUid", value); } }
        public Phone Phone { get { return GetRelatedObject<Phone>("PhoneUid"); } set { SetRelatedObject("PhoneUid", value); } }
        public string Reason { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class MessageTCFactory : ObjectFactory<MessageTC>
    {
        public MessageTCFactory(ObjectContext context) : base(context) { }
    }
}
