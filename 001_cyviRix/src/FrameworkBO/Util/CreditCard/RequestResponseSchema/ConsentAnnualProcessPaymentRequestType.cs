/*
 * Mirrors ApplyPaymentToDralanoRequestType, but replaces TxID, IsPartial, PartialAuthAmount and
 * UpdateCreditCardTransactionHistory with ConsentId and MerchantId.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ConsentAnnualProcessPaymentRequestType
    {
        public string ARBatchUid { get; set; }
        public string AccountResponsiblePartyUid { get; set; }
        public int ApplicationSubmittingPayment { get; set; }
        public string AppointmentUid { get; set; }
        public string CardTypeName { get; set; }
        public int ConsentId { get; set; }
        public string DepositMacroUid { get; set; }
        public string FinancialCenterUid { get; set; }
        public int MerchantId { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// PaymentAmount is a decimal and reads as 0 when the element is missing.
        /// </summary>
        public decimal PaymentAmount { get; set; }
        public string PaymentTypeUid { get; set; }
    }
}
