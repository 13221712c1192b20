/*
 * A message part holding a body text that is rendered to HTML through MessageContentHtml; a
 * factory builds instances over an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageeRxEligibility : EntityObject, IMessageImpl
    {
        /// <summary>The part's text as HTML.</summary>
        public string GetContentAsHtml() { return MessageContentHtml.Of(Body); }

        public Guid MessageeRxEligibilityUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Body { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Shared by all instances and taken from SystemGuid.ERxEligibilityMessageType, so it is
        /// never stored with a row.
        /// </summary>
        public static readonly Guid MessageType = SystemGuid.ERxEligibilityMessageType;
    }

    public class MessageeRxEligibilityFactory : ObjectFactory<MessageeRxEligibility>
    {
        public MessageeRxEligibilityFactory(ObjectContext context) : base(context) { }
    }
}
