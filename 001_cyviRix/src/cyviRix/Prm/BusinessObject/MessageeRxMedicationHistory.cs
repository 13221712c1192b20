/*
 * A message part holding a body text that is rendered to HTML through MessageContentHtml, with a
 * factory that builds instances over an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageeRxMedicationHistory : EntityObject, IMessageImpl
    {
        /// <summary>The part's text as HTML.</summary>
        public string GetContentAsHtml() { return MessageContentHtml.Of(Body); }

        public Guid MessageeRxMedicationHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Body { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Static and read-only, taken from SystemGuid.ERxMedicationHistoryMessageType and shared
        /// by every instance instead of being stored per row.
        /// </summary>
        public static readonly Guid MessageType = SystemGuid.ERxMedicationHistoryMessageType;
    }

    public class MessageeRxMedicationHistoryFactory : ObjectFactory<MessageeRxMedicationHistory>
    {
        public MessageeRxMedicationHistoryFactory(ObjectContext context) : base(context) { }
    }
}
