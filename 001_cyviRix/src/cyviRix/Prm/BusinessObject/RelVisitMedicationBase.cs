/*
 * An abstract base for the visit medication row, whose entity name is given by CurrentEntityName.
 * It links one medication line to its visit, visit procedure and SIG, and carries its prescribing,
 * signature, SPO and ePA state. Four XML columns are read as typed objects through
 * MessageDataXml.Of on the stored string. Of these, only RxWorkflowXML can also be written back
 * here. Visit, VisitProcedure and MedicationSIG resolve through their Uid columns. The two
 * collections list rows whose RelVisitMedicationUid points back at this one.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class RelVisitMedicationBase : EntityObject
    {
        public string AddendumNotes { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CustomerNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DigitalSignatureDigestValue { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DigitalSignatureSignatureValue { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DigitalSignatureX509Data { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// The formulary column is parsed into RelVisitMedicationFormularyData on every read. There
        /// is no setter, so this class gives no way to write it through the typed object.
        /// </summary>
        public RelVisitMedicationFormularyData FormularyXML { get { return MessageDataXml.Of<RelVisitMedicationFormularyData>(this, GetValue<string>()); } }
        public DateTime FulfillmentDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public FulfillmentMethods FulfillmentMethod { get { return GetValue<FulfillmentMethods>(); } set { SetValue(value); } }
        public bool HasSignature { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsAddendum { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsNotesFreeEnabled { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsNotesMoveEnabled { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsePrescribingTypeFax { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid MedicationSIGUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Prescribed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public RelVisitMedicationPreviousData PreviousData { get { return MessageDataXml.Of<RelVisitMedicationPreviousData>(this, GetValue<string>()); } }
        public bool ReadyToPrescribe { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid RelVisitMedicationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// This reads and writes the RxWorkflowQueuedDateTime column by explicit name, as a
        /// nullable DateTime, so an unqueued row can hold no time at all.
        /// </summary>
        public DateTime? RxWorkflowQueuedDateTimeNull { get { return GetValue<DateTime?>("RxWorkflowQueuedDateTime"); } set { SetValue(value, "RxWorkflowQueuedDateTime"); } }
        public Guid RxWorkflowStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The setter names the RxWorkflowXML column explicitly for MessageDataXml.Set. Renaming
        /// the property alone would not move the stored column.
        /// </summary>
        public RelVisitMedicationWorkflowData RxWorkflowXML { get { return MessageDataXml.Of<RelVisitMedicationWorkflowData>(this, GetValue<string>()); } set { MessageDataXml.Set(this, value, "RxWorkflowXML"); } }
        public bool ScriptSave { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string ScriptSaveText { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SignerUserName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SigningInstance { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SpoRequest { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SpoResponse { get { return GetValue<string>(); } set { SetValue(value); } }
        public SpoStatuss SpoStatus { get { return GetValue<SpoStatuss>(); } set { SetValue(value); } }
        public Statuss Status { get { return GetValue<Statuss>(); } set { SetValue(value); } }
        public string StatusMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid VisitProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ePAMessageID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ePAResults { get { return GetValue<string>(); } set { SetValue(value); } }
        public ePAStatuss ePAStatus { get { return GetValue<ePAStatuss>(); } set { SetValue(value); } }
        /// <summary>
        /// The eRx request column is parsed into RelVisitMedicationRequestData on every read, and
        /// it is read-only here, like FormularyXML and PreviousData.
        /// </summary>
        public RelVisitMedicationRequestData eRxRequest { get { return MessageDataXml.Of<RelVisitMedicationRequestData>(this, GetValue<string>()); } }
        public Guid eRxStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The column name as a constant, matching the eRxStatusUid property, for code that must
        /// name the column in a query.
        /// </summary>
        public const string eRxStatusUidColumn = "eRxStatusUid";
        public const string CurrentEntityName = "RelVisitMedication";
        /// <summary>
        /// The numbers are the stored values, so reorder or renumber none of them; Fax is 1 and
        /// Electronic is 2.
        /// </summary>
        public enum FulfillmentMethods { NewPrescription = 0, Fax = 1, Electronic = 2, SentElectronically = 3, ElectronicPrescription = 4 }
        public MedicationSIG MedicationSIG { get { return GetRelatedObject<MedicationSIG>("MedicationSIGUid"); } set { SetRelatedObject("MedicationSIGUid", value); } }
        /// <summary>
        /// Lists the refill request rows whose RelVisitMedicationUid equals this row's key.
        /// RelPatientMedicationRelVisitMedication below works the same way.
        /// </summary>
        public IEntityObjectList<MessageERxRefillRequest> MessageERxRefillRequestRelVisitMedication { get { return GetRelatedObjects<MessageERxRefillRequest>("RelVisitMedicationUid"); } }
        /// <summary>The pharmacy the prescription goes to: its SIG's (the callers choose the pharmacy on the SIG).</summary>
        public ListPharmacy Pharmacy { get { return MedicationSIG?.Pharmacy; } }
        public IEntityObjectList<RelPatientMedication> RelPatientMedicationRelVisitMedication { get { return GetRelatedObjects<RelPatientMedication>("RelVisitMedicationUid"); } }
        /// <summary>
        /// NULL = 6 is an ordinary stored value, not a C# null. The column always holds one of
        /// these seven numbers.
        /// </summary>
        public enum SpoStatuss { Pending = 0, Failed = 1, Requested = 2, Acknowledged = 3, YES = 4, PendingTransmit = 5, NULL = 6 }
        /// <summary>
        /// These stored numbers run from 0 to 11. Code that compares statuses must use the names,
        /// since the numeric order does not follow any workflow order.
        /// </summary>
        public enum Statuss { ePrescribeQueued = 0, ePrescribeSendingError = 1, ePrescribeTransmit = 2, QueuedForTransmission = 3, SPOTransmissionFailed = 4, SPOTransmissionSent = 5, NotPrescribed = 6, Transmitted = 7, Posted = 8, ePARequestQueued = 9, ePARequestError = 10, Administered = 11 }
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
        public VisitProcedure VisitProcedure { get { return GetRelatedObject<VisitProcedure>("VisitProcedureUid"); } set { SetRelatedObject("VisitProcedureUid", value); } }
        /// <summary>
        /// Like SpoStatuss, NULL here is a stored value (8), and YES and PendingTransmit have their
        /// own numbers in this enum.
        /// </summary>
        public enum ePAStatuss { SendingRequest = 0, SentFailed = 1, Initial = 2, Queued = 3, Error = 4, None = 5, YES = 6, PendingTransmit = 7, NULL = 8 }
    }
}
