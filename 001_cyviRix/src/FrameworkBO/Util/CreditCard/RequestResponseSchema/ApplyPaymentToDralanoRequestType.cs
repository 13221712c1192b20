/*
 * Payment request holding batch, responsible party, appointment, deposit macro, financial center
 * and payment type identifiers as strings, with decimal amounts and an int TxID.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ApplyPaymentToDralanoRequestType
    {
        public string ARBatchUid { get; set; }
        public string AccountResponsiblePartyUid { get; set; }
        public int ApplicationSubmittingPayment { get; set; }
        public string AppointmentUid { get; set; }
        public string CardTypeName { get; set; }
        public string DepositMacroUid { get; set; }
        public string FinancialCenterUid { get; set; }
        /// <summary>
        /// IsPartial and PartialAuthAmount are value types, so when they are unset they read as
        /// false and 0.
        /// </summary>
        public bool IsPartial { get; set; }
        public string Notes { get; set; }
        public decimal PartialAuthAmount { get; set; }
        public decimal PaymentAmount { get; set; }
        public string PaymentTypeUid { get; set; }
        public int TxID { get; set; }
        public bool UpdateCreditCardTransactionHistory { get; set; }
    }
}
