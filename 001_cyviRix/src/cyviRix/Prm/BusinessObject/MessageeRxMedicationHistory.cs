using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageeRxMedicationHistory : EntityObject
    {
        public Guid MessageeRxMedicationHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Body { get { return GetValue<string>(); } set { SetValue(value); } }
        public static readonly Guid MessageType = SystemGuid.ERxMedicationHistoryMessageType;
    }

    public class MessageeRxMedicationHistoryFactory : ObjectFactory<MessageeRxMedicationHistory>
    {
        public MessageeRxMedicationHistoryFactory(ObjectContext context) : base(context) { }
    }
}
