/*
 * A Message that reads its XML data as MessageFacilityPortalData and lists the attachment groups
 * related to it through the "MessageUid" key.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Message_Facility_Portal : Message
    {
        public Guid Message_Facility_PortalUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Hides the base DateToBeCompleted with a nullable DateTime, so an empty completion date
        /// reads null instead of a date.
        /// </summary>
        public new DateTime? DateToBeCompleted { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public new MessageFacilityPortalData MessageDataXML { get { return MessageDataXml.Of<MessageFacilityPortalData>(this, GetValue<string>()); } }
        public IEntityObjectList<RelAttachmentGroup> RelAttachmentGroupMessage { get { return GetRelatedObjects<RelAttachmentGroup>("MessageUid"); } }
    }
}
