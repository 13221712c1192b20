using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AR_Transaction : EntityObject
    {
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid TransactionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public decimal DistributionAmount { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public string ReferenceNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid SuperbillUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
