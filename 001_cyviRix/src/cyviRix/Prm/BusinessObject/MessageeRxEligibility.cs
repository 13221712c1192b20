using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageeRxEligibility : EntityObject
    {
        public Guid MessageeRxEligibilityUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Body { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListMessageType MessageType { get { return GetRelatedObject<ListMessageType>("MessageTypeUid"); } set { SetRelatedObject("MessageTypeUid", value); } }
    }

    public class MessageeRxEligibilityFactory : ObjectFactory<MessageeRxEligibility>
    {
        public MessageeRxEligibilityFactory(ObjectContext context) : base(context) { }
    }
}
