/*
 * A message part that holds a reason text and a phone. Its HTML content comes from Reason through
 * MessageContentHtml, and its type key is fixed from SystemGuid rather than stored per row.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageTC : EntityObject, IMessageImpl
    {
        /// <summary>The part's text as HTML.</summary>
        public string GetContentAsHtml() { return MessageContentHtml.Of(Reason); }

        public Guid MessageTCUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The phone is kept as a string: the setter stores Phone.XmlOf(value), and the getter
        /// rebuilds a Phone with Phone.Of(this, stored string).
        /// </summary>
        public Phone Phone { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public string Reason { get { return GetValue<string>(); } set { SetValue(value); } }
        public static readonly Guid MessageType = SystemGuid.TCMessageType;
    }

    public class MessageTCFactory : ObjectFactory<MessageTC>
    {
        public MessageTCFactory(ObjectContext context) : base(context) { }
    }
}
