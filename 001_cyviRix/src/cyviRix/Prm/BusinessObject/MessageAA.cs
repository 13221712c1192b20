/*
 * MessageAA is the detail entity of one message kind. It is linked to its Message through
 * MessageUid and marked by the MessageType guid from SystemGuid. It carries approval and rejection
 * flags, notes, a phone stored as XML, an attachment group and a voice attachment uid.
 * GetContentAsHtml renders only Notes. SetApproved is the only method that changes state; it
 * updates the approval flag and the modifying provider together.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageAA : EntityObject, IMessageImpl
    {
        /// <summary>The part's text as HTML.</summary>
        public string GetContentAsHtml() { return MessageContentHtml.Of(Notes); }

        public Guid MessageAAUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Approved { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool HasClinicalDocument { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Message Message { get { return GetRelatedObject<Message>("MessageUid"); } set { SetRelatedObject("MessageUid", value); } }
        public Guid MessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// The phone is kept as an XML string. Phone.XmlOf serialises it on set, and Phone.Of
        /// rebuilds it from that string on get, with this entity passed in.
        /// </summary>
        public Phone Phone { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        /// <summary>
        /// Approved and Rejected are separate flags. SetApproved changes only Approved, so Rejected
        /// keeps whatever value it had.
        /// </summary>
        public bool Rejected { get { return GetValue<bool>(); } set { SetValue(value); } }
        public RelAttachmentGroup RelAttachmentGroup { get { return GetRelatedObject<RelAttachmentGroup>("RelAttachmentGroupUid"); } set { SetRelatedObject("RelAttachmentGroupUid", value); } }
        public Guid RelAttachmentGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VoiceAttachmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public static readonly Guid MessageType = SystemGuid.AAMessageType;

        /// <summary>Approves the attachment (or withdraws the approval), recording the provider who did it.</summary>
        public void SetApproved(bool approved, Guid providerUid) { Approved = approved; LastModifiedByUid = providerUid; }
    }

    public class MessageAAFactory : ObjectFactory<MessageAA>
    {
        public MessageAAFactory(ObjectContext context) : base(context) { }
    }
}
