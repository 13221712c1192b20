/*
 * MessageRxRefill holds a refill request message: pharmacy, provider, phone, visit, medication
 * text and request body. It also holds the answer (AcceptRefillRequest, DAW, ResponseComment).
 * Answers for each medication live in MessageRxRefillMedication rows. GetContentAsHtml passes the
 * medication, the body and the response comment to MessageContentHtml.Of together.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageRxRefill : EntityObject, IMessageImpl
    {
        /// <summary>The part's text as HTML.</summary>
        public string GetContentAsHtml() { return MessageContentHtml.Of(Medication, Body, ResponseComment); }

        public Guid MessageRxRefillUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int AcceptRefillRequest { get { return GetValue<int>(); } set { SetValue(value); } }
        public string Body { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool DAW { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Medication { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Lists every MessageRxRefillMedication whose MessageRxRefillUid equals this row's key, so
        /// one request can carry several medications.
        /// </summary>
        public IEntityObjectList<MessageRxRefillMedication> MessageRxRefillMedicationMessageRxRefill { get { return GetRelatedObjects<MessageRxRefillMedication>("MessageRxRefillUid"); } }
        public Guid MessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListPharmacy Pharmacy { get { return GetRelatedObject<ListPharmacy>("PharmacyUid"); } set { SetRelatedObject("PharmacyUid", value); } }
        public Guid PharmacyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The phone is kept as XML text: Phone.XmlOf converts it on set and Phone.Of on get.
        /// </summary>
        public Phone Phone { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Provider Provider { get { return GetRelatedObject<Provider>("ProviderUid"); } set { SetRelatedObject("ProviderUid", value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Only the object property exists for this key; there is no RelVisitMedicationUid property
        /// in this class.
        /// </summary>
        public RelVisitMedication RelVisitMedication { get { return GetRelatedObject<RelVisitMedication>("RelVisitMedicationUid"); } set { SetRelatedObject("RelVisitMedicationUid", value); } }
        public string ResponseComment { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public static readonly Guid MessageType = SystemGuid.RxRefillMessageType;
    }

    public class MessageRxRefillFactory : ObjectFactory<MessageRxRefill>
    {
        public MessageRxRefillFactory(ObjectContext context) : base(context) { }
    }
}
