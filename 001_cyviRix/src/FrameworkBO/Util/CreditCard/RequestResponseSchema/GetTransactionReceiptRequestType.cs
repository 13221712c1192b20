/*
 * Request for a transaction receipt, naming a deposit, a transaction id and the recipient as text.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetTransactionReceiptRequestType
    {
        public string DepositUid { get; set; }
        public string RecipientEnumText { get; set; }
        public int TxID { get; set; }
    }
}
