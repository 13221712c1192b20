using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageCollection : EntityObject
    {
        public Guid MessageCollectionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListMessageType MessageType { get { return GetRelatedObject<ListMessageType>("MessageTypeUid"); } set { SetRelatedObject("MessageTypeUid", value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class MessageCollectionFactory : ObjectFactory<MessageCollection>
    {
        public MessageCollectionFactory(ObjectContext context) : base(context) { }
    }
}
