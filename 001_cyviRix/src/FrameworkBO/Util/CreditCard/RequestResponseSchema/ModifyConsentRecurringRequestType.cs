/*
 * Changes to a recurring consent picked by ConsentId: email, zip code, notes and card expiry month
 * and year. Unlike the annual form, it has no limit or day count.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ModifyConsentRecurringRequestType
    {
        public int ConsentId { get; set; }
        public string Email { get; set; }
        public int ExpMonth { get; set; }
        public int ExpYear { get; set; }
        public string Notes { get; set; }
        public string ZipCode { get; set; }
    }
}
