/*
 * Response carrying a single integer ID after an annual-consent change.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ModifyConsentAnnualResponseType
    {
        public int ID { get; set; }
    }
}
