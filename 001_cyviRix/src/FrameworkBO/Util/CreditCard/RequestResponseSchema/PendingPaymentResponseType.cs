/*
 * One pending payment and who owes it: party, person and names. The requested Amount sits beside
 * ResponseAuthorizedAmount, with an IsPartialApproval flag, a numeric source code and the
 * transaction id. The transaction date is kept as a string.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class PendingPaymentResponseType
    {
        public string AccountResponsiblePartyUid { get; set; }
        public decimal Amount { get; set; }
        public string FirstName { get; set; }
        public bool IsPartialApproval { get; set; }
        public string LastName { get; set; }
        public string PersonUid { get; set; }
        public decimal ResponseAuthorizedAmount { get; set; }
        public string ResponsiblePartyUid { get; set; }
        public int SourceOfPayment { get; set; }
        public string TxDate { get; set; }
        public int TxID { get; set; }
    }
}
