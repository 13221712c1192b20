/*
 * Returns the recurring consent receipt as one ReceiptHtml string.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetConsentRecurringReceiptResponseType
    {
        public string ReceiptHtml { get; set; }
    }
}
