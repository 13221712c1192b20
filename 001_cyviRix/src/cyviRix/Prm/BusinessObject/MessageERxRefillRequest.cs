/*
 * MessageERxRefillRequest holds an electronic refill request from a pharmacy and the prescriber's
 * answer. It keeps the values read from the incoming XML (the ...FromXML columns and MessageXML
 * itself) and the response (AcceptRefillRequest, RefillQuantity, ResponseComment, deny reason,
 * responding provider). It also links to the message, pharmacy, visit medication and the inbound
 * and outbound eRx records. PatientElement parses MessageXML to reach the Patient element, and
 * getRxOrderInfo uses the stored order number to find the outbound order. GetContentAsHtml renders
 * Body and ResponseComment.
 */
using System;
using System.Xml;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageERxRefillRequest : EntityObject, IMessageImpl
    {
        /// <summary>The part's text as HTML.</summary>
        public string GetContentAsHtml() { return MessageContentHtml.Of(Body, ResponseComment); }

        public Guid MessageERxRefillRequestUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int AcceptRefillRequest { get { return GetValue<int>(); } set { SetValue(value); } }
        public string Body { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool DAW { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string DialogReferenceFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public MasterPharmacy MasterPharmacy { get { return GetRelatedObject<MasterPharmacy>("MasterPharmacyUid"); } set { SetRelatedObject("MasterPharmacyUid", value); } }
        public Guid MasterPharmacyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Message Message { get { return GetRelatedObject<Message>("MessageUid"); } set { SetRelatedObject("MessageUid", value); } }
        public Guid MessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// PatientElement parses this into a new XmlDocument on every read, so callers should keep
        /// the node instead of reading the property repeatedly. Malformed XML makes that read
        /// throw. The XPath matches on local name, so the first Patient element in any namespace is
        /// returned.
        /// </summary>
        public string MessageXML { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>The Patient element of the pharmacy's request (MessageXML); null when it has none.</summary>
        public XmlNode PatientElement { get { if (string.IsNullOrEmpty(MessageXML)) return null; var doc = new XmlDocument(); doc.LoadXml(MessageXML); return doc.SelectSingleNode("//*[local-name()='Patient']"); } }
        /// <summary>
        /// Matched against eRxOutbound.OrderNumber by getRxOrderInfo.
        /// </summary>
        public string PrescriberOrderNumberFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// RefillQuantity and RefillQuantityFromXML are separate columns; nothing here copies one
        /// into the other.
        /// </summary>
        public int RefillQuantity { get { return GetValue<int>(); } set { SetValue(value); } }
        public int RefillQuantityFromXML { get { return GetValue<int>(); } set { SetValue(value); } }
        public RelVisitMedication RelVisitMedication { get { return GetRelatedObject<RelVisitMedication>("RelVisitMedicationUid"); } set { SetRelatedObject("RelVisitMedicationUid", value); } }
        public Guid RelVisitMedicationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RespondingProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ResponseComment { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RxReferenceNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public eRxInbound eRxInbound { get { return GetRelatedObject<eRxInbound>("eRxInboundUid"); } set { SetRelatedObject("eRxInboundUid", value); } }
        public Guid eRxInboundUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListeRxMessageDenyReason eRxMessageDenyReason { get { return GetRelatedObject<ListeRxMessageDenyReason>("eRxMessageDenyReasonUid"); } set { SetRelatedObject("eRxMessageDenyReasonUid", value); } }
        public Guid eRxMessageDenyReasonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public eRxOutbound eRxOutbound { get { return GetRelatedObject<eRxOutbound>("eRxOutboundUid"); } set { SetRelatedObject("eRxOutboundUid", value); } }
        public Guid eRxOutboundUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public static readonly Guid MessageType = SystemGuid.ERxRefillMessageType;

        /// <summary>The original outbound order the request refers to: the one whose order number the pharmacy sent back (PrescriberOrderNumber); null when none.</summary>
        public eRxOutbound getRxOrderInfo()
        {
            // A null or empty order number skips the query and gives null. Otherwise FindFirst
            // returns a single outbound order whose OrderNumber matches, even when several match.
            string orderNumber = PrescriberOrderNumberFromXML;
            return string.IsNullOrEmpty(orderNumber) ? null : new eRxOutboundFactory(Context).FindFirst("OrderNumber = {0}", orderNumber);
        }
    }

    public class MessageERxRefillRequestFactory : ObjectFactory<MessageERxRefillRequest>
    {
        public MessageERxRefillRequestFactory(ObjectContext context) : base(context) { }
    }
}
