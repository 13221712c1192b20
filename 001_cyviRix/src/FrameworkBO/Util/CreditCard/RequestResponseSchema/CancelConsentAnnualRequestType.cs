/*
 * Carries a single int ConsentID, which reads as 0 when unset.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class CancelConsentAnnualRequestType
    {
        public int ConsentID { get; set; }
    }
}
