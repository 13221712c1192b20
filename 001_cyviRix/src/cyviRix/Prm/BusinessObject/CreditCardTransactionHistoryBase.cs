using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class CreditCardTransactionHistoryBase : EntityObject
    {
        public enum SourceOfPayments { Undetermined = 0, BACKOFFICE = 1, PORTAL = 2, HostPayment = 3, EOBSECUREWEBSITE = 4 }
        public enum TransactionStatus { Open = 0, Settled = 1, Failed = 2, Void = 3, Locked = 4 }
        public string TransactionStatus { get { return GetValue<string>(); } set { SetValue(value); } }
        public string TransactionType { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
