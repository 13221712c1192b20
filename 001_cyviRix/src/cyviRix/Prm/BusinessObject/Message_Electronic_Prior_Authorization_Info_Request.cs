using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Message_Electronic_Prior_Authorization_Info_Request : EntityObject
    {
        public Guid Message_Electronic_Prior_Authorization_Info_RequestUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool AddAssignedToUserOrGroup { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid Complete { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CreatedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime CreatedDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime? DateCompletedNull { get { return GetValue<DateTime?>("DateCompleted"); } set { SetValue(value, "DateCompleted"); } }
        public string Header { get { return GetValue<string>(); } set { SetValue(value); } }
        public MessageChangeRxData MessageDataXML { get { return MessageDataXml.Of<MessageChangeRxData>(this, GetValue<string>()); } }
        public Guid MessageSubTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid MessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid MessageUrgencyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ParentMessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
