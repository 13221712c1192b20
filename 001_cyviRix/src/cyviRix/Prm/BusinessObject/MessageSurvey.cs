using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageSurvey : EntityObject
    {
        public Guid MessageSurveyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int CompleteRequest { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool GetMessageDto { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid MessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string MessageXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public string UpdateMessageXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public static readonly Guid MessageType = SystemGuid.SurveyMessageType;
    }

    public class MessageSurveyFactory : ObjectFactory<MessageSurvey>
    {
        public MessageSurveyFactory(ObjectContext context) : base(context) { }
    }
}
