using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageeRxMedicationHistory : EntityObject
    {
        public Guid MessageeRxMedicationHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Body { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListMessageType MessageType { get { return GetRelatedObject<ListMessageType>("MessageTypeUid"); } set { SetRelatedObject("MessageTypeUid", value); } }
    }

    public class MessageeRxMedicationHistoryFactory : ObjectFactory<MessageeRxMedicationHistory>
    {
        public MessageeRxMedicationHistoryFactory(ObjectContext context) : base(context) { }
    }
}
