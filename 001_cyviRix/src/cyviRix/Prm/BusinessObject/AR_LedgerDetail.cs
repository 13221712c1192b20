/*
 * Maps one detail line of a ledger: an amount with a credit flag, tied to its ledger, a deposit,
 * an insurance plan and a superbill procedure. A factory finds and creates such lines in a
 * context.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AR_LedgerDetail : EntityObject
    {
        public Guid InsurancePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        public Guid LedgerDetailUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid LedgerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DepositUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SuperbillProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsCredit { get { return GetValue<bool>(); } set { SetValue(value); } }
        public decimal Amount { get { return GetValue<decimal>(); } set { SetValue(value); } }
        /// <summary>
        /// Reads and writes the related ledger through the LedgerUid key mapped above.
        /// </summary>
        public AR_Ledger Ledger { get { return GetRelatedObject<AR_Ledger>("LedgerUid"); } set { SetRelatedObject("LedgerUid", value); } }
    }

    public class AR_LedgerDetailFactory : ObjectFactory<AR_LedgerDetail>
    {
        public AR_LedgerDetailFactory(ObjectContext context) : base(context) { }
    }
}
