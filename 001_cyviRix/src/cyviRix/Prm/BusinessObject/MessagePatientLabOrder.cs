using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessagePatientLabOrder : EntityObject
    {
        public Guid MessagePatientLabOrderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListMessageType MessageType { get { return GetRelatedObject<ListMessageType>("MessageTypeUid"); } set { SetRelatedObject("MessageTypeUid", value); } }
        public string Note { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class MessagePatientLabOrderFactory : ObjectFactory<MessagePatientLabOrder>
    {
        public MessagePatientLabOrderFactory(ObjectContext context) : base(context) { }
    }
}
