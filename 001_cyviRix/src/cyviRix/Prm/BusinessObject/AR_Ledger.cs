using System;
using System.Linq;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>One ledger entry; its AR_LedgerDetail rows are the credit and debit lines.</summary>
    public class AR_Ledger : EntityObject
    {
        public Guid LedgerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LedgerDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid ARBatchUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid TransactionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CreditTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsAutoAllocated { get { return GetValue<bool>(); } set { SetValue(value); } }
        public IEntityObjectList<AR_LedgerDetail> AR_LedgerDetailLedger { get { return GetRelatedObjects<AR_LedgerDetail>("LedgerUid"); } }

        /// <summary>
        /// Brings the deposit's payment entry in line with the deposit: its credit line carries the deposit amount
        /// (created on the first sync); with <paramref name="removePayment"/> the entry is removed instead (then null).
        /// </summary>
        public static AR_Ledger SyncPayment(Deposit deposit, bool removePayment)
        {
            AR_LedgerDetail credit = deposit.AR_LedgerDetailDeposit.FirstOrDefault(d => d.IsCredit && d.SuperbillProcedureUid == Guid.Empty);
            AR_Ledger ledger = credit?.Ledger;
            if (removePayment)
            {
                credit?.Delete();
                ledger?.Delete();
                return null;
            }
            if (ledger == null)
            {
                ledger = deposit.Context.CreateObject<AR_Ledger>();
                credit = deposit.Context.CreateObject<AR_LedgerDetail>();
                credit.LedgerUid = ledger.LedgerUid;
                credit.DepositUid = deposit.DepositUid;
                credit.IsCredit = true;
            }
            ledger.LedgerDate = deposit.DepositDate;
            ledger.ARBatchUid = deposit.ARBatchUid;
            credit.Amount = deposit.Amount;
            return ledger;
        }

        /// <summary>
        /// Moves <paramref name="amount"/> of a payment onto a charge: one entry with a debit line on the payment and a
        /// credit line (of the credit type) on the charged procedure, in the batch and transaction given.
        /// </summary>
        public static AR_Ledger SyncDistribution(AR_LedgerDetail chargeDetail, AR_LedgerDetail paymentDetail, Guid creditTypeUid, NeoDate date, decimal amount, AR_Transaction transaction, ARBatch batch, bool autoAllocated)
        {
            ObjectContext context = paymentDetail.Context;
            AR_Ledger ledger = context.CreateObject<AR_Ledger>();
            ledger.LedgerDate = date.HasValue ? date.DateTime : DateTime.Today;
            ledger.ARBatchUid = batch != null ? batch.ARBatchUid : Guid.Empty;
            ledger.TransactionUid = transaction != null ? transaction.TransactionUid : Guid.Empty;
            ledger.CreditTypeUid = creditTypeUid;
            ledger.IsAutoAllocated = autoAllocated;
            AR_LedgerDetail debit = context.CreateObject<AR_LedgerDetail>();
            debit.LedgerUid = ledger.LedgerUid;
            debit.DepositUid = paymentDetail.DepositUid;
            debit.Amount = amount;
            AR_LedgerDetail credit = context.CreateObject<AR_LedgerDetail>();
            credit.LedgerUid = ledger.LedgerUid;
            credit.DepositUid = paymentDetail.DepositUid;
            credit.SuperbillProcedureUid = chargeDetail.SuperbillProcedureUid;
            credit.InsurancePlanUid = chargeDetail.InsurancePlanUid;
            credit.IsCredit = true;
            credit.Amount = amount;
            if (transaction != null)
                transaction.DistributionAmount += amount;
            return ledger;
        }
    }

    public class AR_LedgerFactory : ObjectFactory<AR_Ledger>
    {
        public AR_LedgerFactory(ObjectContext context) : base(context) { }
    }
}
