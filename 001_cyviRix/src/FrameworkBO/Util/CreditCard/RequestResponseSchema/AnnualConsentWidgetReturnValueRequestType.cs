/*
 * Carries one string, DelimitedPaymentResponse, as the whole request payload.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class AnnualConsentWidgetReturnValueRequestType
    {
        public string DelimitedPaymentResponse { get; set; }
    }
}
