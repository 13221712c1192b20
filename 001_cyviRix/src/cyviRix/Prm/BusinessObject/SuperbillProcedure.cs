/*
 * Maps one procedure line of a superbill: its service dates, charges, allowed amounts, units,
 * twenty-four diagnosis pointers and flags, plus relations to its procedure, superbill, modifiers
 * and combined-service links. Several amounts are exposed twice over one column, once as a plain
 * value and once as a nullable Null-suffixed value. GetChargeDetail looks up the debit ledger line
 * for this row by its SuperbillProcedureUid. The two static batch methods pick the batch a new
 * charge is posted to, and the shorter overload always routes through the longer one with no
 * proposed batch and creation allowed.
 */
using System;
using Neo.Core;
using Neo.Framework;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.Prm.BusinessObject
{
    public class SuperbillProcedure : EntityObject
    {
        /// <summary>
        /// DiagnosisPointer1 to DiagnosisPointer24 are twenty-four separate int columns, declared
        /// in text order (1, 10, 11 … 19, 2, 20 …) rather than numeric order; each reads and writes
        /// the column of its own name.
        /// </summary>
        public int DiagnosisPointer1 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer10 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer11 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer12 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer13 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer14 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer15 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer16 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer17 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer18 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer19 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer2 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer20 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer21 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer22 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer23 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer24 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer3 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer4 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer5 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer6 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer7 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer8 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DiagnosisPointer9 { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool DontClaim { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// A Null-suffixed property names its column explicitly, so FixedCopayAmountNull and
        /// FeeNull read FixedCopayAmount and Fee as decimal? and can carry or write a missing
        /// value.
        /// </summary>
        public decimal? FixedCopayAmountNull { get { return GetValue<decimal?>("FixedCopayAmount"); } set { SetValue(value, "FixedCopayAmount"); } }
        public decimal? FeeNull { get { return GetValue<decimal?>("Fee"); } set { SetValue(value, "Fee"); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsVoid { get { return GetValue<bool>(); } set { SetValue(value); } }
        public decimal PatientBalance { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public decimal ProcedureAllowed { get { return GetValue<decimal>(); } set { SetValue(value); } }
        /// <summary>
        /// ProcedureAllowed takes its column from its own name and ProcedureAllowedNull names the
        /// same column explicitly, so both read one stored value, the plain form as decimal and the
        /// other as decimal?.
        /// </summary>
        public decimal? ProcedureAllowedNull { get { return GetValue<decimal?>("ProcedureAllowed"); } set { SetValue(value, "ProcedureAllowed"); } }
        public int ProcedureCharge { get { return GetValue<int>(); } set { SetValue(value); } }
        public DateTime ProcedureServiceDateEnd { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime ProcedureServiceDateStart { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SuperbillProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SuperbillUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// TotalAllowedNull has no plain counterpart here, so TotalAllowed is reached only as a
        /// nullable value.
        /// </summary>
        public decimal? TotalAllowedNull { get { return GetValue<decimal?>("TotalAllowed"); } set { SetValue(value, "TotalAllowed"); } }
        public int TotalCharge { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// TotalChargeNull names the TotalCharge column explicitly, the same column the int
        /// TotalCharge property above reads.
        /// </summary>
        public decimal? TotalChargeNull { get { return GetValue<decimal?>("TotalCharge"); } set { SetValue(value, "TotalCharge"); } }
        public string Units { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListProcedure Procedure { get { return GetRelatedObject<ListProcedure>("ProcedureUid"); } set { SetRelatedObject("ProcedureUid", value); } }
        /// <summary>
        /// Rows of RelSuperbillCombinedServices whose SourceSuperbillProcedureUid points at this
        /// procedure; like the modifier list below, it is gathered by foreign key and has no
        /// setter.
        /// </summary>
        public IEntityObjectList<RelSuperbillCombinedServices> RelSuperbillCombinedServicesSourceSuperbillProcedure { get { return GetRelatedObjects<RelSuperbillCombinedServices>("SourceSuperbillProcedureUid"); } }
        public Superbill Superbill { get { return GetRelatedObject<Superbill>("SuperbillUid"); } set { SetRelatedObject("SuperbillUid", value); } }
        public IEntityObjectList<SuperbillProcedureModifier> SuperbillProcedureModifierSuperbillProcedure { get { return GetRelatedObjects<SuperbillProcedureModifier>("SuperbillProcedureUid"); } }

        /// <summary>A new procedure row in the context with this row's values (but its key), then the values given.</summary>
        public SuperbillProcedure Clone(ObjectContext context, Dictionary<string, object> values)
        {
            return EntityCopy.Clone(this, context, values);
        }

        /// <summary>The ledger line charging this procedure (its debit line), or null.</summary>
        public AR_LedgerDetail GetChargeDetail(Deposit deposit)
        {
            // Only the deposit's Context is used: ledger rows whose SuperbillProcedureUid equals
            // this row's key are fetched, and the first with IsCredit false is returned, or null
            // when there is none. A null deposit throws before any query runs.
            return new AR_LedgerDetailFactory(deposit.Context).Find("SuperbillProcedureUid = {0}", SuperbillProcedureUid).FirstOrDefault(d => !d.IsCredit);
        }

        /// <summary>
        /// The batch a new charge goes to: the proposed batch while it takes entries, else the user's first batch that
        /// does; with <paramref name="createIfNone"/> a new batch of the user when there is none.
        /// </summary>
        public static ARBatch GetAutoAssignedBatchForNewSuperbillProcedure(ObjectContext context, Guid userUid, Guid proposedARBatchUid, FinancialCenter financialCenter, ref bool didCreateBatch, bool createIfNone)
        {
            // An empty proposed key skips the lookup; a key with no matching batch also leaves
            // batch null.
            ARBatch batch = proposedARBatchUid == Guid.Empty ? null : new ARBatchFactory(context).FindObject(proposedARBatchUid);
            // The proposed batch wins only when it exists and IsAvailable is true; otherwise
            // control falls through to the user's batches and didCreateBatch is rewritten.
            if (batch != null && batch.IsAvailable)
                return batch;
            bool created;
            // GetValidARBatch receives the user key and createIfNone, and its out flag tells
            // whether it made a new batch.
            batch = ARBatch.GetValidARBatch(userUid, context, null, out created, createIfNone, null);
            // didCreateBatch is written only on this path, so when the proposed batch is returned
            // the caller's value is kept as it was.
            didCreateBatch = created;
            return batch;
        }

        /// <summary>The user's batch for new charges (created when there is none); a batch never counts as full here.</summary>
        public static ARBatch GetAutoAssignedBatchForNewSuperbillProcedure(ObjectContext context, Guid userUid, Guid personUid, FinancialCenter financialCenter, out bool batchIsFull)
        {
            // Passes Guid.Empty as the proposed batch and true for createIfNone, so the lookup
            // always goes to the user's batches and may create one; the creation flag is discarded
            // and batchIsFull is always false.
            bool created = false;
            batchIsFull = false;
            return GetAutoAssignedBatchForNewSuperbillProcedure(context, userUid, Guid.Empty, financialCenter, ref created, true);
        }
    }

    public class SuperbillProcedureFactory : ObjectFactory<SuperbillProcedure>
    {
        public SuperbillProcedureFactory(ObjectContext context) : base(context) { }
    }
}
