/*
 * Response listing pending payments in Results, with a separate NumRecords count.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetPendingPaymentsResponseType
    {
        public int NumRecords { get; set; }
        public PendingPaymentResponseType[] Results { get; set; }
    }
}
