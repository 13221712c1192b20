/*
 * Abstract base entity for a card transaction record. It holds the requested and authorized
 * amounts, a partial-approval flag, the merchant ID, the time and transaction number, consent
 * type, links to the deposit and the responsible party, and where the payment came from.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class CreditCardTransactionHistoryBase : EntityObject
    {
        /// <summary>
        /// Values are fixed explicitly, so the numbers stay stable if members are reordered; 0 is
        /// Undetermined, which is what an unset source reads as.
        /// </summary>
        public enum SourceOfPayments { Undetermined = 0, BACKOFFICE = 1, PORTAL = 2, HostPayment = 3, EOBSECUREWEBSITE = 4 }
        /// <summary>
        /// Neither TransactionStatus nor TransactionType is used by a property in this class.
        /// </summary>
        public enum TransactionStatus { Open = 0, Settled = 1, Failed = 2, Void = 3, Locked = 4 }
        public enum TransactionType { CcSale = 0, CcAuthOnly = 1, CcCredit = 2, CcForce = 3, CcVoice = 4, CcAdjust = 5 }
        public Guid AccountResponsiblePartyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ConsentType { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid DepositUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsPartialApproval { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string MerchID { get { return GetValue<string>(); } set { SetValue(value); } }
        public decimal PaymentAmount { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public decimal ResponseAuthorizedAmount { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public SourceOfPayments SourceOfPayment { get { return GetValue<SourceOfPayments>(); } set { SetValue(value); } }
        public DateTime TxDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public int TxID { get { return GetValue<int>(); } set { SetValue(value); } }
    }
}
