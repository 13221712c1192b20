/*
 * Same shape as CancelConsentAnnualRequestType: one int ConsentID, 0 when unset.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class CancelConsentRecurringRequestType
    {
        public int ConsentID { get; set; }
    }
}
