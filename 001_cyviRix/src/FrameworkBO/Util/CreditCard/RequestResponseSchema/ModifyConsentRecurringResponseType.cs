/*
 * Response carrying a single integer ID after a recurring-consent change.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ModifyConsentRecurringResponseType
    {
        public int ID { get; set; }
    }
}
