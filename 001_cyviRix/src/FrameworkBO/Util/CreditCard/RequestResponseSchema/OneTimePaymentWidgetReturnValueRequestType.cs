/*
 * Request carrying the one-time payment widget's delimited response string.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class OneTimePaymentWidgetReturnValueRequestType
    {
        public string DelimitedPaymentResponse { get; set; }
    }
}
