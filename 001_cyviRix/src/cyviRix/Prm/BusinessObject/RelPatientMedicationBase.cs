/*
 * Base for a patient medication row. It ties a patient to a medication SIG, to the visit it was
 * entered from and to a visit medication, and holds active, inactive and overall start and stop
 * dates, notes and a two-value Status with a message. It also carries electronic prescription
 * fields: message type, prescriber agent, pharmacy clearinghouse and reference numbers. DataXML
 * hands the stored string to MessageDataXml.Of to get a RelPatientMedicationData. Nested classes
 * supply attribute and column name strings for code that builds or queries this data.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// Abstract, so only derived types are ever created.
    /// </summary>
    public abstract class RelPatientMedicationBase : EntityObject
    {
        public string RxReferenceNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// This field and the ones below it through RelatesToMessageID are also listed by name in
        /// DatabaseMetaData.
        /// </summary>
        public Guid eRxOutboundUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid eRxMessageTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AuthorizingPrescriberAgentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string MessageType { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PharmacyClearinghouseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string PharmacyClearinghouse { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PharmacyClearinghouseExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RelatesToMessageID { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime ActiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Read-only through this property because it has no setter. Each get passes this row and
        /// the stored string to MessageDataXml.Of.
        /// </summary>
        public RelPatientMedicationData DataXML { get { return MessageDataXml.Of<RelPatientMedicationData>(this, GetValue<string>()); } }
        public Guid EnteredFromVisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime InactiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public bool IsPatientInput { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid MedicationSIGUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>Attribute names of a patient medication in the prescription XML.</summary>
        public static class MetaData { public const string eRxAppVersion = "eRxAppVersion"; public const string eRxApplicationName = "eRxApplicationName"; public const string eRxVendorName = "eRxVendorName"; public const string OrderDate = "OrderDate"; public const string OrderNumber = "OrderNumber"; }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// OverallStartDate and OverallStopDate are NeoDate values, unlike the DateTime ActiveDate
        /// and InactiveDate.
        /// </summary>
        public NeoDate OverallStartDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public NeoDate OverallStopDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RelPatientMedicationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RelVisitMedicationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Statuss Status { get { return GetValue<Statuss>(); } set { SetValue(value); } }
        public string StatusMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// StatusColumn and StatusMessageColumn hold the names of the Status and StatusMessage
        /// properties as strings, for code that works by column name.
        /// </summary>
        public const string StatusColumn = "Status";
        public const string StatusMessageColumn = "StatusMessage";
        /// <summary>
        /// DbTableName is RelPatientMedication, not the base class name. The other constants repeat
        /// the eRx property names.
        /// </summary>
        public static class DatabaseMetaData { public const string DbTableName = "RelPatientMedication"; public const string RelPatientMedicationUid = "RelPatientMedicationUid"; public const string RxReferenceNumber = "RxReferenceNumber"; public const string eRxOutboundUid = "eRxOutboundUid"; public const string eRxMessageTypeUid = "eRxMessageTypeUid"; public const string AuthorizingPrescriberAgentUid = "AuthorizingPrescriberAgentUid"; public const string MessageType = "MessageType"; public const string PharmacyClearinghouseUid = "PharmacyClearinghouseUid"; public const string PharmacyClearinghouse = "PharmacyClearinghouse"; public const string PharmacyClearinghouseExternalID = "PharmacyClearinghouseExternalID"; public const string RelatesToMessageID = "RelatesToMessageID"; }
        /// <summary>
        /// Each related object here uses the same key name as a Guid property above, for example
        /// RelVisitMedication with RelVisitMedicationUid, so both describe one link.
        /// </summary>
        public Visit EnteredFromVisit { get { return GetRelatedObject<Visit>("EnteredFromVisitUid"); } set { SetRelatedObject("EnteredFromVisitUid", value); } }
        public MedicationSIG MedicationSIG { get { return GetRelatedObject<MedicationSIG>("MedicationSIGUid"); } set { SetRelatedObject("MedicationSIGUid", value); } }
        public Patient Patient { get { return GetRelatedObject<Patient>("PatientUid"); } set { SetRelatedObject("PatientUid", value); } }
        public RelVisitMedication RelVisitMedication { get { return GetRelatedObject<RelVisitMedication>("RelVisitMedicationUid"); } set { SetRelatedObject("RelVisitMedicationUid", value); } }
        /// <summary>
        /// The numbers are set explicitly, so reordering the names does not change Pending (0) or
        /// Savedd (1).
        /// </summary>
        public enum Statuss { Pending = 0, Savedd = 1 }
    }
}
