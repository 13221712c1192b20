/*
 * Same shape as CancelConsentAnnualResponseType: an int id plus a bool success flag.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class CancelConsentRecurringResponseType
    {
        public int CancelledConsentID { get; set; }
        public bool CancelSuccess { get; set; }
    }
}
