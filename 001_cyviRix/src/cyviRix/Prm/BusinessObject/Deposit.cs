/*
 * Entity for a received deposit that can spread its money over outstanding charges.
 * UnallocatedAmount is derived from the deposit's ledger details. AutoAllocate starts from that
 * amount, walks superbills by service date and books credits through AR_Ledger.SyncDistribution,
 * using one AR_Transaction per superbill. WriteToWorkflowLog reports the deposit and its current
 * unallocated amount.
 */
using System;
using Neo.Core;
using Neo.Framework;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Framework.Reporting;

namespace cyviRix.Prm.BusinessObject
{
    public class Deposit : EntityObject
    {
        public decimal Amount { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public Guid AppointmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public IEntityObjectList<AR_LedgerDetail> AR_LedgerDetailDeposit { get { return GetRelatedObjects<AR_LedgerDetail>("DepositUid"); } }
        public ARBatch ARBatch { get { return GetRelatedObject<ARBatch>("ARBatchUid"); } set { SetRelatedObject("ARBatchUid", value); } }
        public Guid ARBatchUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Comment { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime DepositDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public ListDepositMacro DepositMacro { get { return GetRelatedObject<ListDepositMacro>("DepositMacroUid"); } set { SetRelatedObject("DepositMacroUid", value); } }
        public Guid DepositMacroUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DepositUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PaymentTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ReferenceNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ReplicationAppointmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ResponsiblePartyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid TargetFinancialCenterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid WhoPaidInsuranceCarrierUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid WhoPaidPersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>The part of the deposit not yet distributed onto charges.</summary>
        public decimal UnallocatedAmount
        {
            // Credits carrying a SuperbillProcedureUid are the parts already applied to
            // procedures; the credit with an empty one is the payment itself and is excluded.
            // Example: Amount 100 with applied credits of 30 and 25 gives 45. The value is
            // recomputed from the related list on every read.
            get { return Amount - AR_LedgerDetailDeposit.Where(d => d.IsCredit && d.SuperbillProcedureUid != Guid.Empty).Sum(d => d.Amount); }
        }

        /// <summary>
        /// Distributes the unallocated amount onto the unassigned liability of the superbills given (else of the
        /// responsible party's accounts), oldest service date first, procedure by procedure. True when something was
        /// distributed; the caller saves unless <paramref name="saveChanges"/>.
        /// </summary>
        public bool AutoAllocate(bool saveChanges, WorkflowLog workflowLog, List<Guid> superbillUids)
        {
            // The payment credit that is not tied to a procedure is the source every distribution
            // draws from; without it, or with nothing left, the method returns false.
            AR_LedgerDetail payment = AR_LedgerDetailDeposit.FirstOrDefault(d => d.IsCredit && d.SuperbillProcedureUid == Guid.Empty);
            decimal available = UnallocatedAmount;
            if (payment == null || available <= 0)
                return false;
            // With superbillUids given, each uid is looked up and unknown ones are dropped; with
            // null, every superbill on every account of ResponsiblePartyUid is used. An empty list
            // yields nothing and returns false.
            IEnumerable<Superbill> superbills = superbillUids != null
                ? superbillUids.Select(uid => new SuperbillFactory(Context).FindObject(uid)).Where(sb => sb != null)
                : new AccountFactory(Context).Find("AccountResponsiblePartyUid = {0}", ResponsiblePartyUid)
                    .SelectMany(a => new SuperbillFactory(Context).Find("AccountUid = {0}", a.AccountUid));
            bool allocated = false;
            // ToList runs the lookups once, up front; superbills with the earliest
            // ServiceDateStart are paid first.
            foreach (Superbill superbill in superbills.OrderBy(sb => sb.ServiceDateStart).ToList())
            {
                // The liability comes from the first aggregate row. A missing row or a null
                // balance counts as 0, and such superbills are skipped.
                decimal liability = superbill.AR_ViewSuperbillAggregateSuperbill.Select(a => a.UnAssignedLiabilityBalanceNull ?? 0m).FirstOrDefault();
                if (liability <= 0)
                    continue;
                AR_Transaction transaction = AR_Transaction.Create(Context, superbill.SuperbillUid, DepositUid);
                foreach (SuperbillProcedure procedure in superbill.SuperbillProcedureSuperbill)
                {
                    AR_LedgerDetail charge = procedure.GetChargeDetail(this);
                    // Each step is capped by what is left of the deposit, of this superbill's
                    // liability and of the charge. Example: available 50, liability 80, charges 30
                    // then 40 gives 30, then min(20, 50, 40) = 20, leaving 0. Later procedures get
                    // 0 and are skipped.
                    decimal amount = Math.Min(Math.Min(available, liability), charge == null ? 0m : charge.Amount);
                    if (amount <= 0)
                        continue;
                    AR_Ledger.SyncDistribution(charge, payment, SystemGuid.ListCreditType_PatientPaymentType, NeoDate.Today, amount, transaction, ARBatch, true);
                    available -= amount;
                    liability -= amount;
                    allocated = true;
                    workflowLog?.Add(string.Format("Allocated {0:0.00} of deposit {1} to superbill {2}", amount, ReferenceNumber, superbill.SuperbillUid));
                }
                // If none of the superbill's procedures took anything, the transaction created for
                // it is removed.
                if (transaction.DistributionAmount == 0)
                    transaction.Delete();
                // Stops walking superbills once the deposit is used up.
                if (available <= 0)
                    break;
            }
            if (allocated && saveChanges)
                Context.SaveChanges();
            return allocated;
        }

        /// <summary>Writes the deposit's particulars to the workflow log.</summary>
        public void WriteToWorkflowLog(WorkflowLog workflowLog)
        {
            // A missing ARBatch prints as an empty name, and UnallocatedAmount is evaluated again
            // here.
            workflowLog.Add(string.Format("Deposit {0}: reference {1}, amount {2:0.00}, date {3:d}, batch {4}, unallocated {5:0.00}",
                DepositUid, ReferenceNumber, Amount, DepositDate, ARBatch != null ? ARBatch.Name : "", UnallocatedAmount), true);
        }
    }

    public class DepositFactory : ObjectFactory<Deposit>
    {
        public DepositFactory(ObjectContext context) : base(context) { }
    }
}
