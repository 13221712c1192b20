/*
 * Request carrying the recurring-consent widget's delimited response string.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class RecurringConsentWidgetReturnValueRequestType
    {
        public string DelimitedPaymentResponse { get; set; }
    }
}
