/*
 * Exposes a balance row per account responsible party and financial center, with both names and a
 * decimal Balance. Because Balance is decimal, amounts keep their fractional part, unlike the int
 * payment amounts in the pending payments view.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewStatementBalanceAll : EntityObject
    {
        public string AccountResponsiblePartyFullName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid AccountResponsiblePartyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public decimal Balance { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public string FinancialCenterName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid FinancialCenterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
