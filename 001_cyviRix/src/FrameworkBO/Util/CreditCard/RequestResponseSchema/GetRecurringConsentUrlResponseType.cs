/*
 * Response carrying the URL produced for a recurring consent.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetRecurringConsentUrlResponseType
    {
        public string URL { get; set; }
    }
}
