/*
 * Response returning a transaction receipt rendered as an HTML string.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetTransactionReceiptResponseType
    {
        public string ReceiptHtml { get; set; }
    }
}
