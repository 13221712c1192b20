/*
 * MessageHL7 is the detail entity of the HL7 message kind, marked by SystemGuid.HL7MessageType.
 * Its only content is ReviewNotes, which GetContentAsHtml renders.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageHL7 : EntityObject, IMessageImpl
    {
        /// <summary>The part's text as HTML.</summary>
        public string GetContentAsHtml() { return MessageContentHtml.Of(ReviewNotes); }

        public Guid MessageHL7Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public static readonly Guid MessageType = SystemGuid.HL7MessageType;
        public string ReviewNotes { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class MessageHL7Factory : ObjectFactory<MessageHL7>
    {
        public MessageHL7Factory(ObjectContext context) : base(context) { }
    }
}
