/*
 * Request naming the transaction to test as a possible duplicate payment.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class IsDuplicatePaymentRequestType
    {
        public int TxID { get; set; }
    }
}
