/*
 * One transaction log row. It holds account-holder and responsible-party names, card and payment
 * type, and amounts: amount, cashback, tax, surcharge, tip, authorized amount and prepaid balance.
 * It also holds batch, merchant and user links, deposit references, void and lock flags, and
 * change stamps. Member names keep their upper-case and mixed forms as they stand.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class TransactionLogResponseType
    {
        public string ACCT_FIRST_NAME { get; set; }
        public string ACCT_LAST_NAME { get; set; }
        /// <summary>
        /// ACCT_NO and EXP_DATE are strings here, while RecurringSchedLineResponseType carries
        /// AcctNo as an int.
        /// </summary>
        public string ACCT_NO { get; set; }
        public int AcctHolderID { get; set; }
        public decimal AMOUNT { get; set; }
        public string AVSr { get; set; }
        public int BatchLogID { get; set; }
        public int BatchNO { get; set; }
        public int BatchStatus { get; set; }
        public string CARD_NAME { get; set; }
        public string CARD_TYPE { get; set; }
        public bool CardPresent { get; set; }
        public decimal CASHBACK { get; set; }
        public string CCTH_APP_SUBMITTING_PAYMENT { get; set; }
        public bool CCTH_ISVOID { get; set; }
        public int ConsentID { get; set; }
        public DateTime CreatedOn { get; set; }
        public string CVVr { get; set; }
        public string DEPOSIT_REFERENCE_NUMBER { get; set; }
        public string DEPOSIT_UID { get; set; }
        public bool DEPOSIT_VOID { get; set; }
        public int EndCustID { get; set; }
        public string EXP_DATE { get; set; }
        public int Flags { get; set; }
        /// <summary>
        /// HAuthorizedAmount sits beside AMOUNT. IsPartialApproval and PartialAuthApproved are two
        /// separate flags.
        /// </summary>
        public decimal HAuthorizedAmount { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// IsLocked is a bool, while TxLOCK is a separate string.
        /// </summary>
        public bool IsLocked { get; set; }
        public bool IsPartialApproval { get; set; }
        public string LAST_CHANGED_BY { get; set; }
        public DateTime LastChangedOn { get; set; }
        public int MerchID { get; set; }
        public int Origin { get; set; }
        public bool PartialAuthApproved { get; set; }
        public string PAYMENT_TYPE { get; set; }
        public int PreAuthID { get; set; }
        public decimal PrepaidBalance { get; set; }
        public string REF_ID { get; set; }
        public int RefTxID { get; set; }
        public string RESP_PARTY_FIRST_NAME { get; set; }
        public string RESP_PARTY_LAST_NAME { get; set; }
        public string RP_UID { get; set; }
        public decimal SALE_TAX { get; set; }
        public int SEQ_NO { get; set; }
        public string SERVER { get; set; }
        public decimal SURCHARGE { get; set; }
        public decimal TIP { get; set; }
        public string TxLOCK { get; set; }
        public string TXN_CODE { get; set; }
        /// <summary>
        /// Date, time and combined date-time come as three separate DateTime members; any left
        /// unset read as DateTime.MinValue.
        /// </summary>
        public DateTime TXN_DATE { get; set; }
        public DateTime TXN_DATETIME { get; set; }
        public DateTime TXN_TIME { get; set; }
        public string TxSTATUS { get; set; }
        public string TxType { get; set; }
        public int UserID { get; set; }
    }
}
