/*
 * An observation order entity whose properties all read and write through the entity base's value
 * store by property name. Related-object properties resolve through a named Uid column, and list
 * properties return the rows of another entity that point back through ObservationOrderUid. Only
 * UpdateCompleted holds logic. The factory creates and finds orders in a given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ObservationOrder : EntityObject
    {
        public Guid ObservationOrderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public AbnormalFlagEnum AbnormalFlag { get { return GetValue<AbnormalFlagEnum>(); } set { SetValue(value); } }
        public string AbnormalFlagCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string AddendumNotes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// ApproveDate is a plain DateTime; FieldNames.ApproveDate holds its name for code that
        /// refers to the column by string.
        /// </summary>
        public DateTime ApproveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// ApproveProvider resolves through the ApproveProviderUid column named in the call, which
        /// is the same column the next property exposes as a Guid.
        /// </summary>
        public Provider ApproveProvider { get { return GetRelatedObject<Provider>("ApproveProviderUid"); } set { SetRelatedObject("ApproveProviderUid", value); } }
        public Guid ApproveProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListAttachmentType AttachmentType { get { return GetRelatedObject<ListAttachmentType>("AttachmentTypeUid"); } set { SetRelatedObject("AttachmentTypeUid", value); } }
        public Guid AttachmentTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CaseTypePhaseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CreatedBy { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime CreatedDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string CyvirixAccessionNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public NeoDate ExtractDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public NeoDate ExtractDateTime { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDetached { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LabSourceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListLaboratory Laboratory { get { return GetRelatedObject<ListLaboratory>("LaboratoryUid"); } set { SetRelatedObject("LaboratoryUid", value); } }
        public Guid LaboratoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Returns the MessageHL7 rows whose ObservationOrderUid matches this order. It has no
        /// setter, so the list itself cannot be replaced.
        /// </summary>
        public IEntityObjectList<MessageHL7> MessageHL7ObservationOrder { get { return GetRelatedObjects<MessageHL7>("ObservationOrderUid"); } }
        public ListMessageUrgency MessageUrgency { get { return GetRelatedObject<ListMessageUrgency>("MessageUrgencyUid"); } set { SetRelatedObject("MessageUrgencyUid", value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Observation resolves through the ObservationUid column.
        /// </summary>
        public ListObservationItem Observation { get { return GetRelatedObject<ListObservationItem>("ObservationUid"); } set { SetRelatedObject("ObservationUid", value); } }
        public Guid ObservationOrderResultStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ObservationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Returns the ObservationValue rows pointing back through ObservationOrderUid.
        /// </summary>
        public IEntityObjectList<ObservationValue> ObservationValueObservationOrder { get { return GetRelatedObjects<ObservationValue>("ObservationOrderUid"); } }
        public NeoDate OrderDateTime { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public Provider OrderProvider { get { return GetRelatedObject<Provider>("OrderProviderUid"); } set { SetRelatedObject("OrderProviderUid", value); } }
        public Guid OrderProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime PerformDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public NeoDate PerformDateTime { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public Guid PerformProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public NeoDate ReceiveDateTime { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public IEntityObjectList<RelAttachmentGroup> RelAttachmentGroupObservationOrder { get { return GetRelatedObjects<RelAttachmentGroup>("ObservationOrderUid"); } }
        public NeoDate ResultDateTime { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        /// <summary>
        /// ResultStatusID and ResultStatusIDNull share one column. The nullable form names that
        /// column explicitly, so it can read and write a null that the int property cannot express.
        /// </summary>
        public int ResultStatusID { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? ResultStatusIDNull { get { return GetValue<int?>("ResultStatusID"); } set { SetValue(value, "ResultStatusID"); } }
        public Guid ResultingDpnGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ResultingDpnXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ResultingUserDefinedProcedureNoteText { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ResultingUserDefinedProcedureNoteXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
        /// <summary>
        /// VisitProcedure resolves through the VisitProcedureUid column, and Visit through
        /// VisitUid.
        /// </summary>
        public VisitProcedure VisitProcedure { get { return GetRelatedObject<VisitProcedure>("VisitProcedureUid"); } set { SetRelatedObject("VisitProcedureUid", value); } }
        public Guid VisitProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>Marks the order as updated now (the argument some callers pass, null, is not used).</summary>
        public void UpdateCompleted(object unused = null)
        {
            // Stamps the local time of the machine running the code, not UTC. Nothing else on the
            // order changes, and saving is left to the caller.
            LastModifiedDate = DateTime.Now;
        }

        /// <summary>
        /// The numbers are explicit, so each flag's stored integer stays fixed if members are
        /// reordered. 0 is Undefined, the default value of the enum type.
        /// </summary>
        public enum AbnormalFlagEnum { Undefined = 0, None = 1, Normal = 2, Abnormal = 3, Alert = 4, Critical = 5 }
        /// <summary>
        /// Holds column names as constants for code that refers to fields by string; only
        /// ApproveDate is listed.
        /// </summary>
        public static class FieldNames { public const string ApproveDate = "ApproveDate"; }
        public const string CurrentEntityName = "ObservationOrder";
        /// <summary>
        /// A fixed key for the result status named cancelled, for comparison with
        /// ObservationOrderResultStatusUid. As static readonly, it is built once for the type.
        /// </summary>
        public static readonly Guid LIST_OBSERVATION_ORDER_RESULT_STATUS_CANCELLED = new Guid("5d0e6f4c-2b7a-4c1e-9a43-8f1b6c2d7e90");
    }

    /// <summary>
    /// Creates and looks up ObservationOrder entities in the given context. The constructor only
    /// forwards the context to the base.
    /// </summary>
    public class ObservationOrderFactory : ObjectFactory<ObservationOrder>
    {
        public ObservationOrderFactory(ObjectContext context) : base(context) { }
    }
}
