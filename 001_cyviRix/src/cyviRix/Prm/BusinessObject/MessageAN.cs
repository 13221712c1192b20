/*
 * MessageAN holds one message kind's free-text Note and a visit uid, and GetContentAsHtml renders
 * that note alone. The static MessageType ties the kind to SystemGuid.ANMessageType, and
 * MessageANFactory works with these objects in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageAN : EntityObject, IMessageImpl
    {
        /// <summary>The part's text as HTML.</summary>
        public string GetContentAsHtml() { return MessageContentHtml.Of(Note); }

        public Guid MessageANUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Note { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public static readonly Guid MessageType = SystemGuid.ANMessageType;
    }

    public class MessageANFactory : ObjectFactory<MessageAN>
    {
        public MessageANFactory(ObjectContext context) : base(context) { }
    }
}
