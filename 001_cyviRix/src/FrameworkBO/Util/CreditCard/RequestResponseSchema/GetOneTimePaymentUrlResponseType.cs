/*
 * Response carrying the single URL produced for a one-time payment.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetOneTimePaymentUrlResponseType
    {
        public string URL { get; set; }
    }
}
