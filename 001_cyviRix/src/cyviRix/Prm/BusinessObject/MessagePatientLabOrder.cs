/*
 * MessagePatientLabOrder holds a lab-order message's Note, which GetContentAsHtml renders, and the
 * visit uid it belongs to. The kind is marked by SystemGuid.PatientLabOrderMessageType.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessagePatientLabOrder : EntityObject, IMessageImpl
    {
        /// <summary>The part's text as HTML.</summary>
        public string GetContentAsHtml() { return MessageContentHtml.Of(Note); }

        public Guid MessagePatientLabOrderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Note { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// A bare uid; no Visit object property resolves it in this class.
        /// </summary>
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public static readonly Guid MessageType = SystemGuid.PatientLabOrderMessageType;
    }

    public class MessagePatientLabOrderFactory : ObjectFactory<MessagePatientLabOrder>
    {
        public MessagePatientLabOrderFactory(ObjectContext context) : base(context) { }
    }
}
