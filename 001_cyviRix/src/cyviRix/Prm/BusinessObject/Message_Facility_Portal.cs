using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Message_Facility_Portal : EntityObject
    {
        public Guid Message_Facility_PortalUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CreatedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime CreatedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime CreatedDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime? DateToBeCompleted { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public string Header { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid LastReadByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public MessageFacilityPortalData MessageDataXML { get { return MessageDataXml.Of<MessageFacilityPortalData>(this, GetValue<string>()); } }
        public ListMessageSubType MessageSubType { get { return GetRelatedObject<ListMessageSubType>("MessageSubTypeUid"); } set { SetRelatedObject("MessageSubTypeUid", value); } }
        public Guid MessageSubTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid MessageTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid MessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid MessageUrgencyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Person Person { get { return GetRelatedObject<Person>("PersonUid"); } set { SetRelatedObject("PersonUid", value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public IEntityObjectList<RelAttachmentGroup> RelAttachmentGroupMessage { get { return GetRelatedObjects<RelAttachmentGroup>("MessageUid"); } }
    }
}
