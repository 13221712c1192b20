/*
 * Declares, as an abstract entity, the columns that outbound message records share: the message
 * XML, three digital-signature parts, order number and time, send response and success flags, and
 * links to a pharmacy, provider and visit medication. No property has a backing field in this
 * class; each getter and setter goes through the inherited GetValue and SetValue, so the base
 * entity holds the values. Because the class is abstract, a subclass has to supply the concrete
 * entity.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class eRxOutboundBase : EntityObject
    {
        public string DigitalSignatureDigestValue { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DigitalSignatureSignatureValue { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DigitalSignatureX509Data { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid eRxMessageTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid eRxOutboundUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime OrderDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string OrderNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Reads and writes the related pharmacy through the key "PharmacyUid", the same text as
        /// the name of the Guid property declared below; Provider and RelVisitMedication follow the
        /// same pattern with their own Uid names.
        /// </summary>
        public ListPharmacy Pharmacy { get { return GetRelatedObject<ListPharmacy>("PharmacyUid"); } set { SetRelatedObject("PharmacyUid", value); } }
        public Guid PharmacyClearinghouseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PharmacyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Processed { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Nested enum whose only member is set explicitly to 1, not the default 0.
        /// </summary>
        public enum ProcessedRxMessage { MessageSuccessfullyTransmitted = 1 }
        public Provider Provider { get { return GetRelatedObject<Provider>("ProviderUid"); } set { SetRelatedObject("ProviderUid", value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string RelatesToMessageID { get { return GetValue<string>(); } set { SetValue(value); } }
        public RelVisitMedication RelVisitMedication { get { return GetRelatedObject<RelVisitMedication>("RelVisitMedicationUid"); } set { SetRelatedObject("RelVisitMedicationUid", value); } }
        public Guid RelVisitMedicationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string SendResponse { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid SIGDetailUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SubmitByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Successful { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid TransmissionConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Holds the same text as the key that the RelVisitMedication property passes to
        /// GetRelatedObject and SetRelatedObject.
        /// </summary>
        public const string RelVisitMedicationUidColumn = "RelVisitMedicationUid";
        public string MessageXML { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
