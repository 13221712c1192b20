/*
 * Response describing one transaction's status: its code and message, explanation, type, consent
 * id and timestamp. The ids are ints, while the code is kept as text.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetTransactionStatusResponseType
    {
        public string CodeMessage { get; set; }
        public int ConsentID { get; set; }
        public string Explaination { get; set; }
        public int TxID { get; set; }
        public string TXN_CODE { get; set; }
        public DateTime TXN_DATETIME { get; set; }
        public string TxType { get; set; }
    }
}
