/*
 * MessageInstantMessage links a message to an InstantMessage through InstantMessageUid and carries
 * the SystemGuid.InstantMessageMessageType guid. Rendering its content never touches the linked
 * InstantMessage, so rendering triggers no lookup.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageInstantMessage : EntityObject, IMessageImpl
    {
        /// <summary>The conversation is the message's hidden content; this part adds no text of its own.</summary>
        public string GetContentAsHtml() { return string.Empty; }

        public Guid MessageInstantMessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public InstantMessage InstantMessage { get { return GetRelatedObject<InstantMessage>("InstantMessageUid"); } set { SetRelatedObject("InstantMessageUid", value); } }
        public Guid InstantMessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public static readonly Guid MessageType = SystemGuid.InstantMessageMessageType;
    }

    public class MessageInstantMessageFactory : ObjectFactory<MessageInstantMessage>
    {
        public MessageInstantMessageFactory(ObjectContext context) : base(context) { }
    }
}
