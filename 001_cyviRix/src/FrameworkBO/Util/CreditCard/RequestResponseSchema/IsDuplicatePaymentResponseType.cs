/*
 * Response carrying the duplicate-payment test result as one boolean.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class IsDuplicatePaymentResponseType
    {
        public bool Result { get; set; }
    }
}
