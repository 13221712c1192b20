/*
 * Request asking for the status of one transaction, given its id.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetTransactionStatusRequestType
    {
        public int TxID { get; set; }
    }
}
