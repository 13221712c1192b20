/*
 * Answer to a void request, giving the deposit and its transaction id, TxID.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class TransactionVoidResponseType
    {
        public string DepositUid { get; set; }
        public int TxID { get; set; }
    }
}
