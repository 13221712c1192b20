/*
 * Holds one HL7 message for a partner message, kept both raw and as XML with its status, plus a
 * factory bound to an object context.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class HL7Message : EntityObject
    {
        public Guid HL7PartnerMessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// RawMessage and XmlMessage are stored apart, and nothing in this class derives one from
        /// the other.
        /// </summary>
        public string RawMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public HL7MessageStatus Status { get { return GetValue<HL7MessageStatus>(); } set { SetValue(value); } }
        public string XmlMessage { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class HL7MessageFactory : ObjectFactory<HL7Message>
    {
        public HL7MessageFactory(ObjectContext context) : base(context) { }
    }
}
