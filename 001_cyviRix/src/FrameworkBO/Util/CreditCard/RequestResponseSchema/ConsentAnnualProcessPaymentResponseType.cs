/*
 * Result of one charge: AVS and CVV result codes, the processed, approved, authorized and balance
 * amounts, a message, the transaction code and TransactionID.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ConsentAnnualProcessPaymentResponseType
    {
        public string AVSresult { get; set; }
        public string CVVresult { get; set; }
        public string DepositUid { get; set; }
        /// <summary>
        /// IsPartialApproval and RequiresVoiceAuth are separate flags, and both default to false.
        /// </summary>
        public bool IsPartialApproval { get; set; }
        public decimal ProcessedPaymentAmount { get; set; }
        public bool RequiresVoiceAuth { get; set; }
        public decimal ResponseApprovedAmount { get; set; }
        public decimal ResponseAuthorizedAmount { get; set; }
        public decimal ResponseBalanceAmount { get; set; }
        public string ResponseMessage { get; set; }
        public string TransactionCode { get; set; }
        public int TransactionID { get; set; }
    }
}
