/*
 * Carries one int ConsentID, which reads as 0 when unset.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetConsentAnnualFullDetailRequestType
    {
        public int ConsentID { get; set; }
    }
}
