/*
 * Holds one procedure of a visit: codes and descriptions, up to four modifiers, billing times,
 * laboratory order data and Dpn data, each stored through the EntityObject base. Uid properties
 * are paired with related-object properties that resolve them by key name. Child lists
 * (immunizations, observation orders, referrals, reimbursement rules and linked diagnoses) are
 * fetched by this row's VisitProcedureUid. SetProcedure copies a chosen procedure in,
 * ProcedureModifierList turns the four modifier keys into objects, and CreateOrder and
 * UpdateCompleted stamp the row. The static OrderInfo_FlagProceduresWithoutBillCode scans a whole
 * visit for laboratory orders that lack an order code.
 */
using System;
using Neo.Core;
using Neo.Framework;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Prm.BusinessObject.Interfaces;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitProcedure : EntityObject
    {
        public string ABNEstimatedFee { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ABNStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AddToHistoryGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string AddendumNotes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// BillStartTime and BillEndTime are nullable, so a procedure can have no billed times.
        /// BillTimeXml and BillOdometerXml are separate strings and are not derived from these
        /// times here.
        /// </summary>
        public DateTime? BillEndTime { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public string BillOdometerXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime? BillStartTime { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public string BillTimeXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Code { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Description { get { return GetValue<string>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// DpnGroup and DpnGroupUid go through the same key name, and setting DpnGroup hands the
        /// object to SetRelatedObject under DpnGroupUid.
        /// </summary>
        public ListDpnGroup DpnGroup { get { return GetRelatedObject<ListDpnGroup>("DpnGroupUid"); } set { SetRelatedObject("DpnGroupUid", value); } }
        public Guid DpnGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool DpnOrderActionCloseFlag { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool DpnOrderActionCompleteFlag { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool DpnOrderActionSaveFlag { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool DpnOrderActionSendFlag { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string DpnXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsAddendum { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsEM { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsPerformed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListMisc NegationReason { get { return GetRelatedObject<ListMisc>("NegationReasonUid"); } set { SetRelatedObject("NegationReasonUid", value); } }
        public Guid NegationReasonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// OrderInfo has no setter. Each get calls MessageDataXml.Of with this entity and the
        /// string that GetValue returns, while the OrderInfo_ values below are stored on their own
        /// beside it.
        /// </summary>
        public VisitProcedureOrderInfo OrderInfo { get { return MessageDataXml.Of<VisitProcedureOrderInfo>(this, GetValue<string>()); } }
        public bool OrderInfo_HasUnsentOrders { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// OrderInfo_FlagProceduresWithoutBillCode treats a row as a laboratory order when this
        /// name is non-empty. It flags the row when OrderInfo_LaboratoryOrderCode is null or empty.
        /// </summary>
        public string OrderInfo_LaboratoryName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string OrderInfo_LaboratoryOrderCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PQRIMeasureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProcedureCategoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListProcedureModifier ProcedureModifier1 { get { return GetRelatedObject<ListProcedureModifier>("ProcedureModifier1Uid"); } set { SetRelatedObject("ProcedureModifier1Uid", value); } }
        public Guid ProcedureModifier1Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListProcedureModifier ProcedureModifier2 { get { return GetRelatedObject<ListProcedureModifier>("ProcedureModifier2Uid"); } set { SetRelatedObject("ProcedureModifier2Uid", value); } }
        public Guid ProcedureModifier2Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListProcedureModifier ProcedureModifier3 { get { return GetRelatedObject<ListProcedureModifier>("ProcedureModifier3Uid"); } set { SetRelatedObject("ProcedureModifier3Uid", value); } }
        public Guid ProcedureModifier3Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListProcedureModifier ProcedureModifier4 { get { return GetRelatedObject<ListProcedureModifier>("ProcedureModifier4Uid"); } set { SetRelatedObject("ProcedureModifier4Uid", value); } }
        public Guid ProcedureModifier4Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProcedurePanelUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool ReimbursementRuleDiagnosis { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool ReimbursementRuleOverride { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid RelAttachmentGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int Unit { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// UnitNull passes the name Unit, so it reads and writes under the same name as Unit but as
        /// int?, which lets the value be set or seen as null.
        /// </summary>
        public int? UnitNull { get { return GetValue<int?>("Unit"); } set { SetValue(value, "Unit"); } }
        public string UserDefinedProcedureNoteText { get { return GetValue<string>(); } set { SetValue(value); } }
        public string UserDefinedProcedureNoteXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid UserDefinedTemplateUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int GlobalPeriodDays { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string CurrentEntityName = "VisitProcedure";
        /// <summary>
        /// These lists are looked up by the name VisitProcedureUid and have no setters, so this
        /// class offers no way to replace them wholesale.
        /// </summary>
        public IEntityObjectList<ImmunizationHistory> ImmunizationHistoryVisitProcedure { get { return GetRelatedObjects<ImmunizationHistory>("VisitProcedureUid"); } }
        public IEntityObjectList<ObservationOrder> ObservationOrderVisitProcedure { get { return GetRelatedObjects<ObservationOrder>("VisitProcedureUid"); } }
        public IEntityObjectList<PatientReferral> PatientReferralVisitProcedure { get { return GetRelatedObjects<PatientReferral>("VisitProcedureUid"); } }
        public ListProcedure Procedure { get { return GetRelatedObject<ListProcedure>("ProcedureUid"); } set { SetRelatedObject("ProcedureUid", value); } }
        public IEntityObjectList<RelReimbursementRuleEnforced> RelReimbursementRuleEnforcedVisitProcedure { get { return GetRelatedObjects<RelReimbursementRuleEnforced>("VisitProcedureUid"); } }
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
        public IEntityObjectList<VisitProcedureDiagnosis> VisitProcedureDiagnosisVisitProcedure { get { return GetRelatedObjects<VisitProcedureDiagnosis>("VisitProcedureUid"); } }

        /// <summary>Takes code, key and names of the procedure.</summary>
        public void SetProcedure(IProcedure procedure)
        {
            // Code is copied first and for any IProcedure. A null procedure throws
            // NullReferenceException here, before anything is changed.
            Code = procedure.Code;
            ListProcedure listProcedure = procedure as ListProcedure;
            // For any other IProcedure, only Code changes; ProcedureUid, Name and Description keep
            // their previous values.
            if (listProcedure == null)
                return;
            ProcedureUid = listProcedure.ProcedureUid;
            Name = listProcedure.ShortDescription;
            // ShortDescription is used only when LongDescription is null; an empty LongDescription
            // is copied as it is. For example, Long null and Short "X-ray" give Name and
            // Description both "X-ray".
            Description = listProcedure.LongDescription ?? listProcedure.ShortDescription;
        }

        /// <summary>The procedure's modifiers 1 to 4 that are set.</summary>
        public List<ListProcedureModifier> ProcedureModifierList
        {
            get
            {
                // A new factory is made on the entity's Context on every get, so each read looks
                // the modifiers up again and returns a fresh list.
                var factory = new ListProcedureModifierFactory(Context);
                // Slots keep their order from 1 to 4, and Guid.Empty slots are skipped. Keys for
                // which FindObject returns null are dropped, and a key used in two slots yields
                // its object twice. For example, slots A, Empty, B, Empty give A's and B's
                // modifiers, or only A's if B is not found.
                return new[] { ProcedureModifier1Uid, ProcedureModifier2Uid, ProcedureModifier3Uid, ProcedureModifier4Uid }
                    .Where(uid => uid != Guid.Empty).Select(uid => factory.FindObject(uid)).Where(m => m != null).ToList();
            }
        }

        /// <summary>Marks the procedure's orders as created (none left unsent).</summary>
        public void CreateOrder()
        {
            // Only the flag and the date change; nothing is sent or saved here.
            OrderInfo_HasUnsentOrders = false;
            // DateTime.Now is local time, as in UpdateCompleted.
            LastModifiedDate = DateTime.Now;
        }

        /// <summary>
        /// Stamps LastModifiedDate with local DateTime.Now and leaves every other value, including
        /// LastModifiedByUid and IsPerformed, as it was.
        /// </summary>
        public void UpdateCompleted()
        {
            LastModifiedDate = DateTime.Now;
        }

        /// <summary>Whether a (not deleted) procedure of the visit is ordered from a laboratory without the laboratory's order code; the refs name the first one.</summary>
        public static bool OrderInfo_FlagProceduresWithoutBillCode(Visit visit, ref string laboratoryName, ref string procedureCode)
        {
            // Takes the first match in VisitProcedureVisit's order and skips deleted rows; a null
            // visit throws NullReferenceException. For example, rows [deleted with lab L1 and no
            // code, lab L2 with code "C1", lab L3 with no code] pick the L3 row.
            VisitProcedure flagged = visit.VisitProcedureVisit.FirstOrDefault(vp => !vp.IsDelete && !string.IsNullOrEmpty(vp.OrderInfo_LaboratoryName) && string.IsNullOrEmpty(vp.OrderInfo_LaboratoryOrderCode));
            // When nothing matches, the ref arguments keep exactly the values the caller passed.
            if (flagged == null)
                return false;
            laboratoryName = flagged.OrderInfo_LaboratoryName;
            // procedureCode gets the row's Code, which may itself be null or empty; only
            // laboratoryName is sure to be non-empty.
            procedureCode = flagged.Code;
            return true;
        }

    }

    public class VisitProcedureFactory : ObjectFactory<VisitProcedure>
    {
        public VisitProcedureFactory(ObjectContext context) : base(context) { }
    }
}
