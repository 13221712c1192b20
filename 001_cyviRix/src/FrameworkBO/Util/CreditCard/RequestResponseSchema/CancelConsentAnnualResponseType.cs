/*
 * Returns a CancelledConsentID and a CancelSuccess flag that defaults to false.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class CancelConsentAnnualResponseType
    {
        public int CancelledConsentID { get; set; }
        public bool CancelSuccess { get; set; }
    }
}
