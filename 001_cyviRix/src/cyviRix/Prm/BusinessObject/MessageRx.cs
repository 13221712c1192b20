/*
 * MessageRx is the detail entity of an Rx message. It has a Body, which GetContentAsHtml renders,
 * and a link to the eRxOutbound record it concerns.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageRx : EntityObject, IMessageImpl
    {
        /// <summary>The part's text as HTML.</summary>
        public string GetContentAsHtml() { return MessageContentHtml.Of(Body); }

        public Guid MessageRxUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Body { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Resolves the outbound record through the eRxOutboundUid key. This class has no Guid
        /// property for that key.
        /// </summary>
        public eRxOutbound eRxOutbound { get { return GetRelatedObject<eRxOutbound>("eRxOutboundUid"); } set { SetRelatedObject("eRxOutboundUid", value); } }
        public static readonly Guid MessageType = SystemGuid.RxMessageType;
    }

    public class MessageRxFactory : ObjectFactory<MessageRx>
    {
        public MessageRxFactory(ObjectContext context) : base(context) { }
    }
}
