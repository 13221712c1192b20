/*
 * Changes to an annual consent picked by ConsentId: email and zip code, card expiry month and year
 * as ints, a lifetime limit, a day count and notes.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ModifyConsentAnnualRequestType
    {
        public int ConsentId { get; set; }
        public string Email { get; set; }
        public int ExpMonth { get; set; }
        public int ExpYear { get; set; }
        public decimal LimitLifeTime { get; set; }
        public string Notes { get; set; }
        public int NumDays { get; set; }
        public string ZipCode { get; set; }
    }
}
