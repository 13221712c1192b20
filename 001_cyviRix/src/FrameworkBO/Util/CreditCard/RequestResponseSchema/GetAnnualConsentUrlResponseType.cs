/*
 * Returns one URL string and has no other members.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetAnnualConsentUrlResponseType
    {
        public string URL { get; set; }
    }
}
