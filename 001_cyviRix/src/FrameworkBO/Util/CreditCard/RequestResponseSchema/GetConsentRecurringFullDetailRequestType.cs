/*
 * Carries one int ConsentID as its only member, 0 when unset.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetConsentRecurringFullDetailRequestType
    {
        public int ConsentID { get; set; }
    }
}
