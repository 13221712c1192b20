/*
 * Returns the receipt as a single ReceiptHtml string.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetConsentAnnualReceiptResponseType
    {
        public string ReceiptHtml { get; set; }
    }
}
