/*
 * Same shape as the annual receipt request: a ConsentID plus a RecipientEnumText string.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetConsentRecurringReceiptRequestType
    {
        public int ConsentID { get; set; }
        public string RecipientEnumText { get; set; }
    }
}
