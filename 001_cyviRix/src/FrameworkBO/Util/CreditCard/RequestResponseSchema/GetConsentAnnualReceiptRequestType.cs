/*
 * Pairs an int ConsentID with RecipientEnumText, which is a string, not an enum.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetConsentAnnualReceiptRequestType
    {
        public int ConsentID { get; set; }
        public string RecipientEnumText { get; set; }
    }
}
