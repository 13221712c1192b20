/*
 * Holds one HL7 partner message setup: message type, send function, field mapping table and its
 * start position, and links to a partner and a preferred partner. HL7Partner is looked up through
 * the HL7PartnerUid key, the same column the HL7PartnerUid property holds. A factory makes these
 * rows within an object context.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class HL7PartnerMessage : EntityObject
    {
        public string FieldMappingTable { get { return GetValue<string>(); } set { SetValue(value); } }
        public int? ElementStartPosNull { get { return GetValue<int?>("ElementStartPos"); } set { SetValue(value, "ElementStartPos"); } }
        /// <summary>
        /// These ...HL7PartnerMessage members are read as plain strings, not as lists of related
        /// rows like the lists in HL7Partner.
        /// </summary>
        public string HL7ActionTypeObjectHL7PartnerMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public string HL7MessageHL7PartnerMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public HL7Partner HL7Partner { get { return GetRelatedObject<HL7Partner>("HL7PartnerUid"); } set { SetRelatedObject("HL7PartnerUid", value); } }
        public Guid HL7PartnerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// HL7PartnerPreferred goes through its own HL7PartnerPreferredUid key, which has no plain
        /// Guid property in this class.
        /// </summary>
        public HL7Partner HL7PartnerPreferred { get { return GetRelatedObject<HL7Partner>("HL7PartnerPreferredUid"); } set { SetRelatedObject("HL7PartnerPreferredUid", value); } }
        public string InterfaceMessageStructureHL7PartnerMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MessageBackfillQueueHL7PartnerMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RelDpnGroupOrderActionHL7PartnerMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string MessageType { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid HL7PartnerMessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string SendFunction { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class HL7PartnerMessageFactory : ObjectFactory<HL7PartnerMessage>
    {
        public HL7PartnerMessageFactory(ObjectContext context) : base(context) { }
    }
}
